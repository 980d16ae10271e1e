/*
 * Renders one icon tag as a square clickable tile showing the tag's image, loaded from the
 * storage-blob download endpoint by the tag's FileId. A click passes the tag to the scoped
 * ScanMapViewerClientService to start inserting that icon on the map. Apart from the IconTag
 * parameter, the component keeps no state, and the service decides what insertion does.
 */
using System.ComponentModel;
using Renrenex.Components.ScanMapViewer.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SolleNex.AccuView.Shared.Shared;

namespace Renrenex.Components.ScanMapViewer.Client.Shared
{
    [Authorize(Policy = "authenticated")]
    public class IconTagButton : ComponentBase
    {
        [Inject] private ScanMapViewerClientService ScanMapViewerSrv { get; set; } = default!;

        [Parameter] public IconTag IconTag { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "no-select  border border-1 rounded overflow-hidden");
            builder.AddAttribute(2, "role", "button");
            builder.AddAttribute(3, "style", "width: 3rem; height: 3rem; background-color: var(--bs-light);");
            builder.AddAttribute(4, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => ScanMapViewerSrv.StartInsertingIconTags(IconTag)));
            // Keys the outer div by the IconTag object, so in a list of buttons the diff pairs
            // each tile with its tag rather than with its position.
            builder.SetKey(IconTag);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex fw-bold text-light align-items-center overflow-hidden");
            builder.AddAttribute(7, "style", "width: 3rem; height: 3rem;");

            builder.OpenElement(8, "img");
            builder.AddAttribute(9, "class", "h-100 w-100");
            // The tag's FileId is concatenated in its string form into the query of a relative
            // URL.
            builder.AddAttribute(10, "src", "api/storageblob/download?fileId=" + IconTag.FileId);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
        }


        private void OnScannerPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            StateHasChanged();
        }
    }
}
