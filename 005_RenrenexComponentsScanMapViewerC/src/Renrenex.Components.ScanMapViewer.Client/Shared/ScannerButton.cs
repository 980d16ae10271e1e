/*
 * Renders a round button filled with a scanner's color that shows the scanner's next index.
 * Clicking it asks the client service to start inserting scan tags for that scanner. After the
 * first render, the component subscribes to the scanner's PropertyChanged event, so any property
 * change redraws the number. Dispose removes that handler again.
 */
using Renrenex.Components.ScanMapViewer.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SolleNex.AccuView.Shared.Shared;
using SolleNex.AccuView.Shared.Shared.Graphics;
using SolleNex.AccuView.Shared.Shared.Helpers;

namespace Renrenex.Components.ScanMapViewer.Client.Shared
{
    [Authorize("authenticated")]
    public class ScannerButton : ComponentBase, System.IDisposable
    {
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "no-select  border border-1 rounded-circle");
            builder.AddAttribute(2, "role", "button");
            // Scanner.ColorString is placed directly into the inline style as the background
            // color, so it must be valid CSS color text.
            builder.AddAttribute(3, "style", $"width: 3rem; height: 3rem; background-color: {Scanner.ColorString};");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ScanMapViewerSrv.StartInsertingScanTags(Scanner)));
            // Keys the element by the Scanner instance, so a different scanner object gets a new
            // element rather than having this one patched.
            builder.SetKey(Scanner);
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex fw-bold text-light align-items-center");
            builder.AddAttribute(7, "style", "width: 3rem; height: 3rem;");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "mx-auto ");
            // Shows the number the next inserted tag is expected to take; it refreshes when the
            // scanner raises PropertyChanged.
            builder.AddContent(10, Scanner.NextIndex);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
        [Parameter]
        public Scanner Scanner { get; set; }
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
        protected override void OnAfterRender(bool firstRender)
        {
            // Subscribing only on the first render adds the handler once, instead of adding a
            // duplicate on every re-render.
            if (firstRender)
            {
                // start listening to scanner	
                Scanner.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnScannerPropertyChanged);
            }
            base.OnAfterRender(firstRender);
        }
        /// <summary>
        /// Every property change re-renders the button, not only changes to NextIndex; the event
        /// args are not inspected.
        /// </summary>
        private void OnScannerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // index may have changed										
            StateHasChanged();
        }
        /// <summary>
        /// Removing a newly created delegate works because delegates with the same target and
        /// method compare equal. The null check covers a component disposed without a Scanner ever
        /// being supplied.
        /// </summary>
        public void Dispose()
        {
            // stop listening to scanner	
            if (Scanner != null)
                Scanner.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnScannerPropertyChanged);
        }
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
        [Inject]
        private ScanMapViewerClientService ScanMapViewerSrv { get; set; }
        //###################################################################################	
        //###################################################################################	
        //###################################################################################	
    }
}
