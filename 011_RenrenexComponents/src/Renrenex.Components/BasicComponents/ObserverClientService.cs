using Microsoft.JSInterop;

namespace Renrenex.Components
{
    /// <summary>
    /// Bridges a JS intersection observer to C# callbacks. The JS module calls the static
    /// JSInvokable methods, so registrations live in a static dictionary shared by every instance
    /// of this service.
    /// </summary>
    public class ObserverClientService
    {
        private IJSRuntime m_jsRuntime;
        private IJSObjectReference m_JSObjRef;

        public ObserverClientService(IJSRuntime jsRuntime)
        {
            m_jsRuntime = jsRuntime;
        }

        [JSInvokable]
        public static void OnObservedEntered(string elementId, double intersectionRatio, double left, double top, double right, double bottom)
        {
            int l_IdHash = elementId.GetHashCode();
            //try to find the element callback list, if found call every callback
            if (m_RegisteredElements.TryGetValue(l_IdHash, out var onPinchZoomCallback))
            {
                foreach (var callback in onPinchZoomCallback)
                {
                    callback(intersectionRatio, left, top, right, bottom);
                }
            }
            else
            {
                // An id with no registration throws, and the error goes back to the JS caller.
                throw new Exception("Observable Element Id isn't in the dictionary");
            }
        }

        [JSInvokable]
        public static void OnObservedLeave(string elementId, double intersectionRatio)
        {
            int l_IdHash = elementId.GetHashCode();
            //try to find the element callback list, if found call every callback
            if (m_RegisteredElements.TryGetValue(l_IdHash, out var onPinchZoomCallback))
            {
                foreach (var callback in onPinchZoomCallback)
                {
                    // Leaving reports only the ratio; the four bounds are always passed as 0.
                    callback(intersectionRatio, 0, 0, 0, 0);
                }
            }
            else
            {
                throw new Exception("Observable Element Id isn't in the dictionary");
            }
        }

        public async Task ObserveElement(string elementId, Action<double, double, double, double, double> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("whats the point of monitoring the event without a callback to know it happened?");
            }

            //set up JS module
            if (m_JSObjRef == null)
                m_JSObjRef = await m_jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components/Observer.js");

            // The module import sits outside the try, so its failures reach the caller; a failing
            // "observe" call is swallowed and the callback is not added.
            try
            {
                //insert a call to the JS observer with some details we need
                int l_IdHash = elementId.GetHashCode();
                string id = await m_JSObjRef.InvokeAsync<string>("observe", elementId);

                //if the element id isn't in the dictionary yet, add one
                if (!m_RegisteredElements.TryGetValue(l_IdHash, out var onPinchZoomCallback))
                {
                    onPinchZoomCallback = new List<Action<double, double, double, double, double>>();
                    m_RegisteredElements.Add(l_IdHash, onPinchZoomCallback);
                }

                //add the callback to the list of callbacks for this element
                onPinchZoomCallback.Add(callback);
            }
            catch (JSException)
            {
            }
        }

        /// <summary>
        /// Drops every callback for the element, before the JS call, so the C# side forgets it even
        /// if unobserve fails.
        /// </summary>
        public async Task UnobserveElement(string elementId)
        {
            try
            {
                int l_IdHash = elementId.GetHashCode();

                //if the elementID is in the dictionary, remove it
                if (m_RegisteredElements.ContainsKey(l_IdHash))
                    m_RegisteredElements.Remove(l_IdHash);

                //set up JS module
                if (m_JSObjRef == null)
                    m_JSObjRef = await m_jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components/Observer.js");

                string id = await m_JSObjRef.InvokeAsync<string>("unobserve", elementId);
            }
            catch (JSException)
            {
            }
        }

        private static Dictionary<int, List<Action<double, double, double, double, double>>> m_RegisteredElements = new Dictionary<int, List<Action<double, double, double, double, double>>>();
    }
}
