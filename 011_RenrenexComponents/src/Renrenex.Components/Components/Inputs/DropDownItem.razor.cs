/*
 * Renders one row of the drop-down list and reports its lifecycle and pointer activity to the
 * parent. It registers itself through OnLoaded after its first render and unregisters through
 * OnUnLoaded on disposal. Pointer over and out events record screen coordinates before notifying
 * the parent, and a click is forwarded as the item value. The parent sets IsHighlighted directly
 * on the instance to move the highlight.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;

using Microsoft.JSInterop;

namespace Renrenex.Components
{
    [Authorize("authenticated")]
    public partial class InputDropDownItem<TItem> : ComponentBase, IAsyncDisposable, IDisposable
    {
        private bool m_IsHighlighted = false;
        private bool m_IsSelected = false;
        private ElementReference m_Div;
        
        
        public string Id = Guid.NewGuid().ToString();

        /// <summary>
        /// Screen coordinates of the latest pointer event, read by the parent to ignore repeated
        /// events at the same position.
        /// </summary>
        public double PointerX { get; private set; } = 0.0;
        public double PointerY { get; private set; } = 0.0;

        [Parameter]
        public bool IsHighlighted {
            get => m_IsHighlighted;
            set
            {
                if(m_IsHighlighted != value)
                {
                    m_IsHighlighted = value;
                    StateHasChanged();
                }                
            }
        }

        [Parameter]
        public bool IsSelected
        {
            get => m_IsSelected;
            set
            {
                if (m_IsSelected != value)
                {
                    m_IsSelected = value;
                    StateHasChanged();
                }
            }
        }

        [Parameter]
        public TItem Item { get; set; }

        [Parameter]
        public RenderFragment<TItem>? ItemBody { get; set; }

        [Parameter]
        public EventCallback<InputDropDownItem<TItem>?> OnLoaded { get; set; }

        [Parameter]
        public EventCallback<InputDropDownItem<TItem>?> OnUnLoaded { get; set; }

        [Parameter]
        public EventCallback<TItem> OnClicked { get; set; }

        [Parameter]
        public EventCallback<InputDropDownItem<TItem>?> OnPointerEnter { get; set; }

        [Parameter]
        public EventCallback<InputDropDownItem<TItem>?> OnPointerLeave { get; set; }

        private void OnPointerOver(PointerEventArgs args)
        {
            PointerX = args.ScreenX;
            PointerY = args.ScreenY;
            OnPointerEnter.InvokeAsync(this);
            StateHasChanged();
        }

        private void OnPointerOut(PointerEventArgs args)
        {
            PointerX = args.ScreenX;
            PointerY = args.ScreenY;
            OnPointerLeave.InvokeAsync(this);
            StateHasChanged();
        }

        private async Task OnClick()
        {
            await OnClicked.InvokeAsync(Item);
        }

        /// <summary>
        /// Registering after the first render means the parent learns of the item once, after the
        /// item has rendered.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if(firstRender)
            {
                OnLoaded.InvokeAsync(this);
            }
        }

        /// <summary>
        /// Both disposal paths raise OnUnLoaded, so the parent drops the item from its list and
        /// stops matching or highlighting it.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            await DisposeAsyncCore().ConfigureAwait(false);

            GC.SuppressFinalize(this);
        }

        public void Dispose()
        {
            OnUnLoaded.InvokeAsync(this);
        }

        protected async virtual ValueTask DisposeAsyncCore()
        {
            await OnUnLoaded.InvokeAsync(this);
        }
    }
}
