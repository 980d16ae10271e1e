/*
 * A Blazor dropdown that searches projects as the user types and passes the chosen project out
 * through the two-way bound SelectedProject parameter. Each search awaits a turn from
 * SemaphoreNextInLine keyed by this instance's m_Id. Results are cached under the text from
 * TakeFirst(8), so keystrokes that leave that key unchanged reuse the cache. After the first
 * render, the filters or InitialValue are pushed into the inner InputDropDown through SetValue,
 * and IsValid checks the selection against ClientCodeFilter.
 */
using Renrenex.Components.Projects.Services;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using System.Threading;

namespace Renrenex.Components.Projects
{
    [Authorize(Policy = "authenticated")]
    public partial class ProjectDropDown : ComponentBase
    {
        [Inject]
        private ProjectClientService ProjectSrv { get; set; }

        /// <summary>
        /// Results of the last search, returned unchanged when the new truncated query equals
        /// m_LastSearch.
        /// </summary>
        Project[] m_LastSearchResults = new Project[0];
        private InputDropDown<Project> m_DropDown;
        /// <summary>
        /// Starts as null, so the first search never matches the cache, even for empty input.
        /// </summary>
        string m_LastSearch;
        /// <summary>
        /// Key passed to SemaphoreNextInLine, so that this instance's searches take turns.
        /// </summary>
        Guid m_Id = Guid.NewGuid(); // Our unique id.

        [Parameter]
        public string AdditionalClasses { get; set; }

        [Parameter]
        public bool AllowInactive { get; set; }

        [Parameter]
        public bool AllowBD { get; set; }

        [Parameter]
        public bool IncludeInlineName { get; set; } = true;

        [Parameter]
        public string InitialValue { get; set; }

        Project m_SelectedProject;
        [Parameter]
        public Project SelectedProject
        {
            get { return m_SelectedProject; }
            set
            {
                // Comparing by ProjectNumber means that a parent echoing back an equal project
                // raises no second SelectedProjectChanged.
                if (m_SelectedProject?.ProjectNumber != value?.ProjectNumber)
                {
                    // A null project, or one with a blank number, clears the selection, but only
                    // raises a change if something was selected.
                    if (!string.IsNullOrWhiteSpace(value?.ProjectNumber))
                    {
                        m_SelectedProject = value;
                        _ = SelectedProjectChanged.InvokeAsync(value);
                        StateHasChanged();
                    }
                    else if (m_SelectedProject != null)
                    {
                        m_SelectedProject = null;
                        _ = SelectedProjectChanged.InvokeAsync(value);
                        StateHasChanged();
                    }
                }
            }
        }
        [Parameter]
        public EventCallback<Project> SelectedProjectChanged { get; set; }

        string m_SelectedProjectNumber;

        [Parameter]
        public bool Condenced { get; set; } = true;

        [Parameter]
        public bool IsReadingView { get; set; } = true;

        bool m_IsExisingCode;
        bool? m_HasValidation;
        [Parameter]
        public bool? HasValidation
        {
            get => m_HasValidation;
            set
            {
                if (m_HasValidation != value)
                {
                    m_HasValidation = value;
                    StateHasChanged();
                }
            }
        }

        [Parameter]
        public bool Disabled { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }

        [Parameter]
        public bool FocusOnLoad { get; set; }

        [Parameter]
        public string ClientCodeFilter { get; set; }

        [Parameter]
        public string ConceptCodeFilter { get; set; }

        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                if (!string.IsNullOrWhiteSpace(ClientCodeFilter))
                {
                    // For example, ClientCodeFilter "ABC" and ConceptCodeFilter "12" prefill
                    // "ABC12"; a non-blank InitialValue is set afterwards and so wins.
                    SetValue(ClientCodeFilter + ConceptCodeFilter);
                }
                if (!string.IsNullOrWhiteSpace(InitialValue))
                {
                    SetValue(InitialValue);
                }
            }
            base.OnAfterRender(firstRender);
        }

        public void SetValue(string value, bool isValid = false)
        {
            m_DropDown.SetValue(value);
            StateHasChanged();
        }

        public bool IsValid
        {
            get
            {
                bool l_OK = SelectedProject != null;

                // A selection is rejected when a client filter is set and the selection's
                // ClientCode differs.
                if (l_OK && !string.IsNullOrWhiteSpace(ClientCodeFilter) && ClientCodeFilter != SelectedProject.ClientCode)
                {
                    l_OK = false;
                }
                else if (!l_OK && !string.IsNullOrWhiteSpace(InitialValue) && InitialValue.Length == 9)
                {
                    l_OK = true;
                }

                return l_OK;
            }
        }

        private async void LoadProject(string projectNumber)
        {
            // The selection only changes when the service returns a non-null project.
            if (await ProjectSrv.GetProjectAsync(projectNumber) is { } l_FullProject)
            {
                SelectedProject = l_FullProject;
            }
        }

        private async Task<Project[]> OnSearchItems(string search)
        {
            if (search == null)
            {
                search = "";
            }

            SemaphoreSlim l_MyTurn = await SemaphoreNextInLine.WaitMyTurn(m_Id, 1);
            try
            {

            Project[] l_Results = m_LastSearchResults;

            var l_FirstEight = search.TakeFirst(8);
            if (m_LastSearch == l_FirstEight)
            {
                // The lock is released by hand on each exit path, since there is no finally block.
                l_MyTurn.Release();
                return l_Results;
            }
            else if (!string.IsNullOrWhiteSpace(m_LastSearch = l_FirstEight))
            {
                l_Results = await ProjectSrv.SearchCondensed(l_FirstEight.ToUpper(), true);
            }
            else
            {
                // An empty or blank query clears the selection and fetches the unfiltered list.
                SelectedProject = null;
                m_IsExisingCode = false;
                l_Results = await ProjectSrv.SearchCondensed("", true);
            }

            StateHasChanged();

            // The cache is only replaced after a search completes.
            m_LastSearchResults = l_Results;
            l_MyTurn.Release();

            return l_Results;
            }
            catch
            {
                // Releasing here keeps a failed search from blocking later searches, and the
                // exception still reaches the caller.
                l_MyTurn.Release();
                throw;
            }
        }
    }
}
