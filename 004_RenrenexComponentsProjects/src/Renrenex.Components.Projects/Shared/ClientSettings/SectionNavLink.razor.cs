/*
 * Draws one entry in the client-settings side menu for a given section type. It shows the
 * section's icon and name and forwards clicks to the page through OnClick. To read the name and
 * icon, it makes its own instance of the section type when it is initialised, and every render
 * reads from that instance.
 */
using Renrenex.Components.Projects.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using Renrenex.Shared;

namespace Renrenex.Components.Projects.Shared.ClientSettings
{
    [Authorize("authenticated")]
    public class SectionNavLink : ComponentBase
    {
        /// <summary>
        /// This is set in OnInitialized, which Blazor runs before the first BuildRenderTree, so the
        /// null-forgiving use below relies on that order.
        /// </summary>
        private ClientSettingsSectionBase? m_Section = null;


        [Parameter]
        public Type ClientSettingsSection { get; set; }
        [Parameter]
        public bool IsActive { get; set; }
        
        [Parameter]
        public EventCallback OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "li");
            __builder.AddAttribute(1, "class", "nav-item d-flex flex-row");
            __builder.AddAttribute(2, "title", m_Section!.Name);

            __builder.OpenElement(4, "a");
            __builder.AddAttribute(5, "class", "nav-link py-1 d-flex flex-row align-items-center" + (IsActive ? " active" : ""));
            // The click's default browser action is suppressed, so the page's OnClick callback
            // alone changes the selection.
            __builder.AddEventPreventDefaultAttribute(6, "onclick", true);
            __builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs args) =>
            {
                await OnClick.InvokeAsync();
            }));

            // IconPath takes precedence over IconType. It is written as text content, so markup
            // inside it is shown as text and not rendered.
            if (m_Section.IconPath is not null)
            {
                __builder.OpenElement(9, "div");
                __builder.AddAttribute(10, "class", "nav-link-icon");
                __builder.AddContent(12, m_Section.IconPath);
                __builder.CloseElement();
            }
            else if (m_Section.IconType is not null)
            {
                __builder.OpenElement(13, "div");
                __builder.AddAttribute(14, "class", "nav-link-icon");
                // A complex icon is drawn as a component of the type the section supplies, with no
                // parameters.
                __builder.OpenComponent<DynamicComponent>(16);
                __builder.AddComponentParameter(17, nameof(DynamicComponent.Type), m_Section.IconType);
                __builder.CloseComponent();
                __builder.CloseElement();
            }

            __builder.OpenElement(18, "div");
            __builder.AddAttribute(19, "class", "nav-link-name col text-nowrap");
            __builder.AddContent(21, m_Section.Name);
            __builder.CloseElement();

            __builder.CloseElement();
            __builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // The instance is built once, so if ClientSettingsSection later changes, this link
            // keeps the first type's name and icon. The type needs a public parameterless
            // constructor, or GetConstructor returns null and this line throws.
            m_Section = this.ClientSettingsSection.GetConstructor([])!
                .Invoke(null) as ClientSettingsSectionBase;
            base.OnInitialized();
        }
    }
}
