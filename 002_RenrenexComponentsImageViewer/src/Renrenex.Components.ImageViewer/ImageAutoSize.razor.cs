/*
 * Shows one image shrunk to fit its container, with a spinner while it is being sized. When the
 * img fires onload, OnImageLoaded measures the image once and the container each time through
 * getComputedSize, then calls translateImage with the new width and height. Browser resize events
 * restart a one-shot 50 ms timer, so AdjustImageSize runs once per burst of resizing. The handlers
 * are attached after the first render and detached in Dispose.
 */
using Renrenex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Renrenex.Components.ImageViewer
{
    [Authorize(Policy = "authenticated")]
    public class ImageAutoSize : ComponentBase, IDisposable
    {
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;

        [Parameter] public string AdditionAttributes { get; set; } = "";
        [Parameter] public string ImageSource { get; set; } = default!;
        [Parameter] public QuestionAttachment Attachment { get; set; } = default!;
        [Parameter] public int Page { get; set; }
        [Parameter] public EventCallback OnClicked { get; set; }
        [Parameter] public EventCallback ImageLoaded { get; set; }

        /// <summary>
        /// One-shot debounce timer: with AutoReset false, Elapsed fires once per Start, 50 ms after
        /// the last restart.
        /// </summary>
        private System.Timers.Timer m_Resize = new System.Timers.Timer() { AutoReset = false, Enabled = false, Interval = 50 };

        private ElementReference m_Container;
        private ElementReference m_Image;

        /// <summary>
        /// True while OnImageLoaded is measuring; it shows the spinner and fades the image, and a
        /// second onload during that time returns at once.
        /// </summary>
        private bool m_IsLoadingImage = false;
        private bool m_IsImageSizeDetermined = false;
        private (double Width, double Height) m_ImageSize;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "image-autosize-container w-100 h-100");
            builder.AddEventStopPropagationAttribute(2, "onmouseover", true);
            builder.AddEventStopPropagationAttribute(3, "onmouseout", true);
            builder.AddElementReferenceCapture(4, (value) => m_Container = value);
            builder.OpenComponent<Spinner>(5);
            builder.AddComponentParameter(6, "AdditionalAttributes", m_IsLoadingImage ? "" : "collapse");
            builder.CloseComponent();
            builder.OpenElement(7, "img");
            builder.AddAttribute(8, "loading", "eager");
            builder.AddAttribute(9, "class", "image-autosize-img my-auto border" + (m_IsLoadingImage ? " fade" : "") + " " + AdditionAttributes);
            builder.AddAttribute(10, "src", ImageSource);
            builder.AddAttribute(11, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, OnImageLoaded));
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClicked));
            builder.AddElementReferenceCapture(13, (value) => m_Image = value);
            builder.CloseElement();
            builder.CloseElement();
        }

        private async void OnResize(object sender, System.Timers.ElapsedEventArgs args)
        {
            await AdjustImageSize();
        }

        private void OnBrowserResize(object a, EventArgs b)
        {
            // Stopping before starting resets the countdown, so a run of resize events within 50
            // ms of each other ends in a single Elapsed.
            m_Resize.Stop();
            m_Resize.Start();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        protected override async Task OnAfterRenderAsync(bool _firstRender)
        {
            if (_firstRender)
            {
                // Subscribed after the first render so the element references used by
                // AdjustImageSize have been captured.
                m_Resize.Elapsed += OnResize;
                BrowserResizeClientService.OnResize += OnBrowserResize;
            }

            await base.OnAfterRenderAsync(_firstRender);
        }

        private async void OnImageLoaded()
        {
            if (m_IsLoadingImage)
            {
                return;
            }

            m_IsLoadingImage = true;
            await AdjustImageSize();
            m_IsLoadingImage = false;

            StateHasChanged();

            await Task.Delay(50);
            await ImageLoaded.InvokeAsync();
        }

        private async Task AdjustImageSize()
        {
            if(!m_IsImageSizeDetermined)
            {
                // Set before the await, so a resize that arrives while the first measurement is
                // running does not measure the image again.
                m_IsImageSizeDetermined = true;
                m_ImageSize = await GetElementSize(m_Image);
            }

            var l_Size = await GetElementSize(m_Container);

            //TEMPORARILY NARROWING IMAGE WIDTH
            if (l_Size.Width > 744)
            {
                l_Size.Width = 744;
            }

            // Only an image wider or taller than the capped container is resized, and both sides
            // use the width ratio, so the width becomes the container width. E.g. an image of
            // 1000x500 in a 600x400 container gives a ratio of 0.6, so 600px by 300px.
            if (m_ImageSize.Width > l_Size.Width || m_ImageSize.Height > l_Size.Height)
            {
                double l_Width = m_ImageSize.Width * (l_Size.Width / m_ImageSize.Width);
                double l_Height = m_ImageSize.Height * (l_Size.Width / m_ImageSize.Width);
                
                // The invariant culture keeps a period as the decimal separator in the px strings.
                await JSRuntime.InvokeVoidAsync("translateImage", m_Image, l_Width.ToString(CultureInfo.InvariantCulture) + "px", l_Height.ToString(CultureInfo.InvariantCulture) + "px", 0 + "px", 0 + "px", 0 + "px", 0 + "px");
            }
        }

        private async Task<(double Width, double Height)> GetElementSize(ElementReference element)
        {
            try
            {
                // The JS side returns a comma-separated pair such as "640px,480px". It is stripped
                // of px and parsed as (640, 480).
                var l_Size = (await JSRuntime.InvokeAsync<string>("getComputedSize", element)).Split(',');
                return (double.Parse(l_Size[0].Replace("px", ""), CultureInfo.InvariantCulture), double.Parse(l_Size[1].Replace("px", ""), CultureInfo.InvariantCulture));
            }
            catch
            {
                return (0, 0);
            }
        }
        
        public void Dispose() {
            // Detaching both handlers keeps the resize event and the timer from calling this
            // component after disposal.
            m_Resize.Elapsed -= OnResize;
            BrowserResizeClientService.OnResize -= OnBrowserResize;
        }
    }
}
