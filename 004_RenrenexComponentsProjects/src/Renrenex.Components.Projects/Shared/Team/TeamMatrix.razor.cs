/*
 * Renders a titled table with one column per discipline from DisciplineClientService.Disciplines,
 * and three rows labelled primary, alt #1 and alt #2 whose cells each hold a stacked, standalone
 * associate name plate. The first header cell is captured as an element reference. After the first
 * render its width is measured through JavaScript, and each discipline header's inner div is
 * offset from the left by that width. Name supplies the sticky header's title.
 */
using Renrenex.Components.Associates;
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;

namespace Renrenex.Components.Projects.Shared.Team
{
    [Authorize("authenticated")]
    public class TeamMatrix : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "role-group");
            __builder.AddAttribute(2, "b-lqajlvey6x");
            __builder.OpenComponent<StickyHeader>(3);
            __builder.AddComponentParameter(4, "Title", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Name));
            __builder.CloseComponent();
            __builder.AddMarkupContent(5, "\r\n    ");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "matrix-container d-flex flex-column overflow-auto h-100");
            __builder.AddAttribute(8, "b-lqajlvey6x");
            __builder.OpenElement(9, "table");
            __builder.AddAttribute(10, "class", "table table-hover table-striped wd-document-list");
            __builder.AddAttribute(11, "b-lqajlvey6x");
            __builder.OpenElement(12, "thead");
            __builder.AddAttribute(13, "id", "team-group-matrix");
            __builder.AddAttribute(14, "class", "sticky-top");
            __builder.AddAttribute(15, "b-lqajlvey6x");
            __builder.OpenElement(16, "tr");
            __builder.AddAttribute(17, "b-lqajlvey6x");
            __builder.OpenElement(18, "th");
            __builder.AddAttribute(19, "class", "sticky-header");
            __builder.AddAttribute(20, "b-lqajlvey6x");
            // The reference is valid only after this cell has been rendered, which is why it is
            // measured in OnAfterRenderAsync and not during rendering.
            __builder.AddElementReferenceCapture(21, (l_Element) => this.m_MeasureElement = l_Element);
            __builder.CloseElement();
            // The header row and the three body rows each loop over the same Disciplines
            // collection, one cell per discipline, so the header and body columns correspond by
            // position.
            foreach (Discipline discipline in DisciplineClientService.Disciplines)
            {
                __builder.OpenElement(22, "th");
                __builder.AddAttribute(23, "class", "sticky-group-header group-break-border");
                __builder.AddAttribute(24, "b-lqajlvey6x");
                __builder.OpenElement(25, "div");
                __builder.AddAttribute(26, "class", "text-center text-middle");
                // The offset comes from m_LockedColumnsWidth, so the default gives "left: 144px",
                // and a measured 150 px cell gives "left: 156px" after the second render.
                __builder.AddAttribute(27, "style", "left: " + this.m_LockedColumnsWidth.ToString() + "px");
                __builder.AddAttribute(28, "b-lqajlvey6x");
                __builder.OpenElement(29, "div");
                __builder.AddAttribute(30, "b-lqajlvey6x");
                __builder.AddContent(31, discipline.Name);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(32, "\r\n            ");
            __builder.OpenElement(33, "tbody");
            __builder.AddAttribute(34, "b-lqajlvey6x");

            __builder.OpenElement(35, "tr");
            __builder.AddAttribute(36, "b-lqajlvey6x");
            // The first cell labels the row, and the loop then adds one name-plate cell per
            // discipline; the next two rows repeat this pattern.
            __builder.AddMarkupContent(37, "<td b-lqajlvey6x>primary</td>");
            foreach (Discipline discipline in DisciplineClientService.Disciplines)
            {
                __builder.OpenElement(38, "td");
                __builder.AddAttribute(39, "class", "text-center text-middle");
                __builder.AddAttribute(40, "b-lqajlvey6x");
                __builder.OpenComponent<AssociateNamePlate>(41);
                __builder.AddComponentParameter(42, "IsStacked", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder.AddComponentParameter(43, "Standalone", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder.AddComponentParameter(44, "UserID", (object)"associate@company.example");
                __builder.CloseComponent();
                __builder.CloseElement();
            }
            __builder.CloseElement();

            __builder.AddMarkupContent(45, "\r\n                ");

            __builder.OpenElement(46, "tr");
            __builder.AddAttribute(47, "b-lqajlvey6x");
            __builder.AddMarkupContent(48, "<td b-lqajlvey6x>alt #1</td>");
            foreach (Discipline discipline in DisciplineClientService.Disciplines)
            {
                __builder.OpenElement(49, "td");
                __builder.AddAttribute(50, "class", "text-center text-middle");
                __builder.AddAttribute(51, "b-lqajlvey6x");
                __builder.OpenComponent<AssociateNamePlate>(52);
                __builder.AddComponentParameter(53, "IsStacked", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder.AddComponentParameter(54, "Standalone", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder.AddComponentParameter(55, "UserID", (object)"associate@company.example");
                __builder.CloseComponent();
                __builder.CloseElement();
            }
            __builder.CloseElement();

            __builder.AddMarkupContent(56, "\r\n                ");

            __builder.OpenElement(57, "tr");
            __builder.AddAttribute(58, "b-lqajlvey6x");
            __builder.AddMarkupContent(59, "<td b-lqajlvey6x>alt #2</td>");
            foreach (Discipline discipline in DisciplineClientService.Disciplines)
            {
                __builder.OpenElement(60, "td");
                __builder.AddAttribute(61, "class", "text-center text-middle");
                __builder.AddAttribute(62, "b-lqajlvey6x");
                __builder.OpenComponent<AssociateNamePlate>(63);
                __builder.AddComponentParameter(64, "IsStacked", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder.AddComponentParameter(65, "Standalone", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder.AddComponentParameter(66, "UserID", (object)"associate@company.example");
                __builder.CloseComponent();
                __builder.CloseElement();
            }
            __builder.CloseElement();

            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }

        [Parameter]
        public string Name { get; set; }

        [Parameter]
        public IEnumerable<ClientSetting> Members { get; set; }

        /// <summary>
        /// Runs only on the first render, once m_MeasureElement refers to a real element. The
        /// measured width plus 6 becomes the offset, so a 138 px cell yields 144. StateHasChanged
        /// then redraws the headers with that offset.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                var size = await jsRuntime.InvokeAsync<double>("getOffsetWidth", this.m_MeasureElement);
                this.m_LockedColumnsWidth = size + 6d;
                StateHasChanged();
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        [Inject]
        private IJSRuntime jsRuntime { get; set; }

        private ElementReference m_MeasureElement;
        /// <summary>
        /// Used for the header offsets on the first render, before any measurement exists.
        /// </summary>
        private double m_LockedColumnsWidth = 144d;
    }
}
