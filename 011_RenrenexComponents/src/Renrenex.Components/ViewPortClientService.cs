/*
 * Imports a JavaScript module on first use and forwards viewport translate and reset calls to it
 * for a given element. Each public method awaits Initialize first, so the import is lazy and runs
 * once per service instance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Renrenex.Components
{
    public class ViewPortClientService
    {
        IJSRuntime m_JSRuntime;

        public IJSObjectReference JSRuntime { get; private set; }

        public ViewPortClientService(Microsoft.JSInterop.IJSRuntime jsRuntime)
        {
            m_JSRuntime = jsRuntime;
        }

        bool m_Initialized = false;
        private async Task Initialize()
        {
            if (m_Initialized) return;
            // The flag is set before the import is awaited, so an overlapping call returns at once
            // instead of starting a second import.
            m_Initialized = true;

            //load the module
            var module = await m_JSRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components/ViewPort.js");
            JSRuntime = module;
        }

        //translates the contents of the viewport element by the provided amounts
        public async Task Translate(ElementReference element, double scale, double left, double top, double offsetX, double offsetY)
        {
            await Initialize();

            // Offsets are formatted with the invariant culture and a px suffix. For example, 12.5
            // becomes "12.5px", never "12,5px" under a comma-decimal culture; scale is passed as a
            // plain number.
            await JSRuntime.InvokeVoidAsync("translateViewPort", element, scale, FormattableString.Invariant($"{left}px"), FormattableString.Invariant($"{top}px"), FormattableString.Invariant($"{offsetX}px"), FormattableString.Invariant($"{offsetY}px"));
        }

        public async Task ClearTranslation(ElementReference element)
        {
            await Initialize();

            await JSRuntime.InvokeVoidAsync("clearViewPortTranslation", element);
        }
    }
}
