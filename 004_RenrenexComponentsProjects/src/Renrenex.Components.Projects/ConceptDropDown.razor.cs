/*
 * Lets the user pick or type a two-character concept code within a three-character client code,
 * looking codes up through ConceptClientService. Each bindable parameter setter acts only when the
 * value changes, and then raises its matching Changed callback without awaiting it. The search
 * handler resolves the typed code, updates ConceptCode and the existing-code flag, notifies
 * ConceptSelected, and returns the client's concept list, cached per search string. IsValid
 * combines the code and name length rules, the reserved pair and the existing-code flag, depending
 * on IsRequired and AllowNew.
 */
using Renrenex.Components.Projects.Services;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;

namespace Renrenex.Components.Projects
{
    [Authorize(Policy = "authenticated")]
    public partial class ConceptDropDown : ComponentBase
    {
        /// <summary>
        /// True when the current code matches a stored concept; IsValid uses it to reject such
        /// codes when AllowNew is set.
        /// </summary>
        private bool m_IsExisingCode;

        [Inject]
        private ConceptClientService ConceptSrv { get; set; }

        private InputDropDown<Concept> m_DropDown;
        private string m_LastSearch;
        private Concept[] m_LastSearchResults;

        [Parameter]
        public bool IsRequired { get; set; }

        [Parameter]
        public bool AllowNew { get; set; }

        [Parameter]
        public bool AllowInactive { get; set; }

        /// <summary>
        /// Determines whether or not to display the concept name next to the dropdown.
        /// </summary>
        [Parameter]
        public bool IncludeInlineName { get; set; } = true;

        private Concept m_SelectedConcept;
        [Parameter]
        public Concept SelectedConcept
        {
            get => m_SelectedConcept;
            set
            {
                // A non-null concept copies its upper-cased code and name into the bound
                // parameters, but setting null leaves ConceptCode and ConceptName unchanged.
                if (m_SelectedConcept != value)
                {
                    m_SelectedConcept = value;
                    if (value != null)
                    {
                        ConceptCode = value.Code.ToUpper();
                        ConceptName = value.Name;
                        m_IsExisingCode = true;
                    }

                    // The callback task is discarded, so the setter returns before any handler
                    // finishes.
                    _ = SelectedConceptChanged.InvokeAsync(value);

                    StateHasChanged();
                }
            }
        }

        [Parameter]
        public EventCallback<Concept> SelectedConceptChanged { get; set; }

        [Parameter]
        public EventCallback<Concept> ConceptSelected { get; set; }

        private string m_ClientCode;
        [Parameter]
        public string ClientCode
        {
            get => m_ClientCode;
            set
            {
                if (m_ClientCode != value)
                {
                    // Without AllowNew a code typed for the old client would not carry over, so
                    // the dropdown text and name are cleared; m_DropDown can still be null here
                    // before the first render.
                    if (m_DropDown != null && !AllowNew)
                    {
                        m_DropDown.Value = "";
                        ConceptName = "";
                    }
                    m_ClientCode = value;
                    // Resetting the cache forces the next search to fetch the new client's
                    // concepts.
                    m_LastSearch = null;
                    m_LastSearchResults = new Concept[0];
                    _ = ClientCodeChanged.InvokeAsync(m_ClientCode);

                    StateHasChanged();
                }
            }
        }
        [Parameter]
        public EventCallback<string> ClientCodeChanged { get; set; }

        private string m_ConceptCode;
        [Parameter]
        public string ConceptCode
        {
            get { return m_ConceptCode; }
            set
            {
                if (m_ConceptCode != value)
                {
                    m_ConceptCode = value;
                    _ = ConceptCodeChanged.InvokeAsync(m_ConceptCode);
                }
            }
        }
        [Parameter]
        public EventCallback<string> ConceptCodeChanged { get; set; }


        private string m_ConceptName;
        [Parameter]
        public string ConceptName
        {
            get => m_ConceptName;
            set
            {
                if (m_ConceptName != value)
                {
                    m_ConceptName = value;
                    _ = ConceptNameChanged.InvokeAsync(m_ConceptName);
                }
            }
        }
        [Parameter]
        public EventCallback<string> ConceptNameChanged { get; set; }


        /// <summary>
        /// Client codes must be exactly three characters, concept codes exactly two, and names at
        /// least five.
        /// </summary>
        private bool IsClientCodeValid => !string.IsNullOrWhiteSpace(ClientCode) && ClientCode.Length == 3;
        public bool IsConceptCodeValid => !string.IsNullOrWhiteSpace(ConceptCode) && ConceptCode.Length == 2;
        public bool IsConceptNameCodeValid => !string.IsNullOrWhiteSpace(ConceptName) && ConceptName.Length >= 5;

        /// <summary>
        /// For example, ClientCode "HUB" with ConceptCode "QC" is reserved; a null ConceptCode
        /// concatenates as empty, giving "HUB".
        /// </summary>
        public bool IsReserved => ClientCode + ConceptCode == "HUBQC";

        public bool? IsValid
        {
            get
            {
                // Null means the component imposes no validation.
                if (!IsRequired && !AllowNew)
                {
                    return null;
                }
                else if ((AllowNew && IsReserved) || (AllowNew && m_IsExisingCode) || (IsRequired && !IsConceptCodeValid) || !IsConceptCodeValid || !IsConceptNameCodeValid)
                {
                    // Fails when a new code is reserved or already exists, or when the code or
                    // name breaks the length rules, whether or not IsRequired is set.
                    return false;
                }

                return true;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Only on the first render is the bound ConceptCode pushed into the dropdown's
                // displayed value.
                m_DropDown.SetValue(ConceptCode);
                StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        private async Task<bool> IsExistingConcept(string code)
        {
            // Invalid client or concept codes short-circuit to false without calling the service.
            if (!IsClientCodeValid || string.IsNullOrWhiteSpace(code) || code.Length != 2)
            {
                return false;
            }
            var l_Concept = await ConceptSrv.GetConceptAsync(ClientCode, code);
            return l_Concept != null;
        }

        private async Task<Concept[]> OnSearchItems(string search)
        {
            // A repeated non-null search returns the cached list; a null search always refetches.
            if (m_LastSearch == search && search != null)
            {
                return m_LastSearchResults;
            }

            // The key is stored before upper-casing, so "ab" and "AB" are cached separately.
            m_LastSearch = search;
            if (search != null)
            {
                search = search.ToUpper();
            }
            bool l_ValidClientCode = !string.IsNullOrWhiteSpace(ClientCode) && ClientCode.Length == 3;
            // Only a full two-character code with a valid client triggers a lookup; shorter or
            // longer text counts as still searching.
            if (search != null && search.Length == 2 && l_ValidClientCode)
            {
                var l_Concept = await ConceptSrv.GetConceptAsync(ClientCode, search);
                if (AllowNew)
                {
                    if (l_Concept == null)
                    {
                        m_IsExisingCode = false;
                        // With AllowNew an unknown code becomes a fresh concept carrying the
                        // current name, and ConceptCode is set to the upper-cased search.
                        l_Concept = new Concept() { Code = ConceptCode = search, Name = ConceptName };
                    }
                    else
                    {
                        m_IsExisingCode = true;
                        ConceptCode = l_Concept.Code;
                    }
                    await ConceptSelected.InvokeAsync(l_Concept);
                }
                else if (l_Concept != null)
                {
                    ConceptCode = l_Concept.Code;
                    m_IsExisingCode = true;
                    await ConceptSelected.InvokeAsync(l_Concept);
                }
                else
                {
                    // Without AllowNew an unknown code is cleared and listeners receive null.
                    ConceptCode = "";
                    m_IsExisingCode = false;
                    await ConceptSelected.InvokeAsync(null);
                }
            }
            else
            {
                // If we get here we are searching, hence the ID is no longer valid.
                ConceptCode = "";
                m_IsExisingCode = false;
            }

            StateHasChanged();
            
            // The list depends only on the client code, not on the search text.
            if (l_ValidClientCode)
            {
                var l_Concepts = await ConceptSrv.GetConcepts(ClientCode);
                // Only status "A" concepts are kept unless AllowInactive is set; the result also
                // becomes the cached list.
                return m_LastSearchResults = l_Concepts.Where(fun => AllowInactive || fun.Status == "A").ToArray();
            }
            else
            {
                return m_LastSearchResults = new Concept[0];
            }
        }
    }
}
