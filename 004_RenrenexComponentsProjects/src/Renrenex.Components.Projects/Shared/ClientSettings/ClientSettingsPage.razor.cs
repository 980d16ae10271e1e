/*
 * Renders the client settings screen: a side menu listing every settings section found by
 * reflection, and a panel that shows the selected section. The section types are found once and
 * kept in a static field that all page instances share. The route's client, concept and project
 * codes are handed to the selected section through a parameter dictionary, which is rebuilt
 * whenever those codes change. A spinner shows until the first render has finished and the
 * sections are loaded.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Reflection;
using Renrenex.Components.Projects.Services;
using Renrenex.Shared;
using System.Text.Json;
using Renrenex.Components.Help;

namespace Renrenex.Components.Projects.Shared.ClientSettings
{
    [Authorize("authenticated")]
    public class ClientSettingsPage : ComponentBase
    {
        // route parameters
        [Parameter] public string? ClientCode { get; set; }
        [Parameter] public string? ConceptCode { get; set; }
        [Parameter] public string? ProjectCode { get; set; }

        /// <summary>
        /// This is static, so the scan of the assemblies runs once per app and later page instances
        /// reuse its result.
        /// </summary>
        private static IEnumerable<Type>? m_ClientSettingsSections = null;
        /// <summary>
        /// This is also static, so every instance of the page reads and rebuilds the same
        /// dictionary.
        /// </summary>
        private static IDictionary<string, object> m_Parameters = new Dictionary<string, object>();
        private string? m_LastClientCode;
        private string? m_LastConceptCode;
        private string? m_LastProjectCode;

        /// <summary>
        /// This stays false until OnAfterRenderAsync has run once, so the very first render always
        /// shows the spinner.
        /// </summary>
        private bool m_FirstRendered = false;

        private Type? m_SelectedSection = null;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // displays spinner if first render is not finished and sections are not loaded.
            if (!m_FirstRendered || m_ClientSettingsSections is null)
            {
                __builder.OpenComponent<Spinner>(0);
                __builder.AddComponentParameter(1, nameof(Spinner.Title), "loading setting sections ...");
                __builder.CloseComponent();
                return;
            }

            // load default page
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "client-settings-page d-flex flex-row");

            __builder.OpenComponent<VerticalNavigationMenu>(5);
            __builder.AddComponentParameter(6, "AdditionalClasses", "client-settings-nav");
            __builder.AddComponentParameter(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(8, "NavMenuContent");
                foreach (Type l_ClientSettingSection in m_ClientSettingsSections)
                {
                    __builder2.OpenComponent<SectionNavLink>(10);
                    __builder2.AddComponentParameter(11, nameof(SectionNavLink.IsActive), this.m_SelectedSection == l_ClientSettingSection);
                    __builder2.AddComponentParameter(12, nameof(SectionNavLink.ClientSettingsSection), l_ClientSettingSection);
                    // Clicking a link makes its section type the selected one and re-renders the
                    // page, which swaps the component shown in the content panel.
                    __builder2.AddComponentParameter(13, nameof(SectionNavLink.OnClick), EventCallback.Factory.Create(this, () =>
                    {
                        this.m_SelectedSection = l_ClientSettingSection;
                        StateHasChanged();
                    }));
                    __builder2.CloseComponent();
                }
                __builder2.CloseElement();
            }));

            __builder.CloseComponent();

            __builder.AddMarkupContent(14, "\r\n        ");

            // content
            __builder.OpenElement(15, "div");
            __builder.AddAttribute(16, "class", "client-settings-section ms-2 d-flex flex-column h-100 w-100");
            if (m_SelectedSection is not null)
            {
                // DynamicComponent creates the selected section and passes it every entry in
                // m_Parameters. Each section must therefore accept ClientCode, ConceptCode and
                // ProjectCode parameters, which ClientSettingsSectionBase declares.
                __builder.OpenComponent<DynamicComponent>(18);
                __builder.AddComponentParameter(19, nameof(DynamicComponent.Type), this.m_SelectedSection);
                __builder.AddComponentParameter(20, nameof(DynamicComponent.Parameters), m_Parameters);
                __builder.CloseComponent();
            }
            __builder.CloseElement();

            __builder.CloseElement();
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (m_ClientSettingsSections is null)
            {
                // load the client settings sections
                await Task.Run(() =>
                {
                    // Every concrete class that derives from ClientSettingsSectionBase counts as a
                    // section. To sort the sections, a temporary instance of each is made with its
                    // parameterless constructor and its Name is read. A section without a public
                    // parameterless constructor makes GetConstructor return null, and the sort
                    // then throws.
                    m_ClientSettingsSections = AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(asm =>
                            asm.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.IsAssignableTo(typeof(ClientSettingsSectionBase))))
                        .OrderBy(fun => (fun.GetConstructor([])!.Invoke(null) as ClientSettingsSectionBase)!.Name);

                    // The first section in Name order is selected by default.
                    this.m_SelectedSection = m_ClientSettingsSections.FirstOrDefault();

                    StateHasChanged();
                });
            }
            else if (firstRender)
            {
                // Later page instances reuse the cached section list and just select the first
                // section on their first render.
                this.m_SelectedSection = m_ClientSettingsSections.FirstOrDefault();

                StateHasChanged();
            }

            // Comparing against the last codes sent rebuilds the dictionary only when the route
            // actually changes. Each rebuild makes DynamicComponent pass the new codes to the
            // section.
            if (this.m_LastClientCode != ClientCode ||
                this.m_LastConceptCode != ConceptCode ||
                this.m_LastProjectCode != ProjectCode)
            {
                m_Parameters.Clear();
                // Each assignment inside Add also records the code as the last one sent, ready for
                // the next comparison.
                m_Parameters.Add(nameof(ClientCode), m_LastClientCode = ClientCode!);
                m_Parameters.Add(nameof(ConceptCode), m_LastConceptCode = ConceptCode!);
                m_Parameters.Add(nameof(ProjectCode), m_LastProjectCode = ProjectCode!);
                StateHasChanged();
            }

            if (firstRender)
            {
                m_FirstRendered = true;
                // This second render replaces the spinner with the menu and content, now that
                // m_FirstRendered is true.
                StateHasChanged();
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        [Inject]
        private ClientSettingsClientService ClientSettingsSrv { get; set; }
    }
}
