using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace Renrenex.Components.InteractiveTable.Client
{
    /// <summary>
    /// client side service for javascript functions used by the interactive table or for anything related to the DOM
    /// </summary>
    public class InteractiveTableJSClientService
    {
        private IJSRuntime m_jsRuntime;
        private IJSObjectReference? m_JSObjRef;
        private bool m_IsObserving;
        /// <summary>
        /// This is static because the JS callback is static and has no instance. All service
        /// instances share it, keyed by the hash of the table id.
        /// </summary>
        private static Dictionary<int, List<Action>> m_RegisteredElements = new Dictionary<int, List<Action>>();
        /// <summary>
        /// Constructor
        /// </summary>
        public InteractiveTableJSClientService(IJSRuntime jsRuntime)
        {
            m_jsRuntime = jsRuntime;
        }
        /// <summary>
        /// Called from javascript when an observed paging element of an interactive table comes into view
        /// </summary>
        [JSInvokable]
        public static void OnInteractiveTablePageData(string elementId, double intersectionRatio)
        {
            // Both the footer and the pre-footer element map back to the table id that
            // ObserveTable registered. For example, "orders-paging-footer" and
            // "orders-paging-pre-footer" both become "orders".
            int l_IdHash = elementId.Replace("-paging-footer", "").Replace("-paging-pre-footer", "").GetHashCode();
            if (m_RegisteredElements.TryGetValue(l_IdHash, out List<Action>? l_Actions))
            {
                // Several callbacks may be registered for one id, and they run in the order they
                // were added.
                foreach (var action in l_Actions)
                {
                    action.Invoke();
                }
            }
            else
            {
                // This throws when the id was never registered or has been unobserved since.
                throw new Exception("Interactive Table Id isn't in the dictionary");
            }
        }
        /// <summary>
        /// setup observing of the table.
        /// </summary>
        /// <param name="elementId">The elements ID on the screen.</param>
        /// <param name="callback">this <paramref name="callback"/> will be invoked once we reach the bottom of the interactive table (either the pre footer element or the footer element). Usually used
        /// to load new pages of data.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task ObserveTable(string elementId, Action callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("whats the point of monitoring the event without a callback to know it happened?");
            }
            // The JS module is imported once per instance and reused by Download.
            if (m_JSObjRef == null) // first time
            {
                IJSObjectReference l_JSObjRef = await m_jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components.InteractiveTable.Client/InteractiveTable.js");
                m_JSObjRef = l_JSObjRef;
            }
            try
            {
                int l_IdHash = elementId.GetHashCode();
                // Observe runs before the callback is stored, so a JSException leaves nothing
                // registered.
                await m_JSObjRef.InvokeAsync<string>("observe", elementId);
                if (!m_RegisteredElements.TryGetValue(l_IdHash, out List<Action>? l_Values))
                {
                    l_Values = new List<Action>();
                    m_RegisteredElements.Add(l_IdHash, l_Values);
                }
                l_Values.Add(callback);
                m_IsObserving = true;
            }
            catch (JSException l_Exception)
            {
                Console.WriteLine("failed to observe interactive table.");
            }
        }
        /// <summary>
        /// unobserve the table
        /// </summary>
        /// <param name="elementId">our original id passed to <see cref="ObserveTable(string, Action)"/></param>
        /// <returns></returns>
        public async Task UnobserveTable(string elementId)
        {
            // All callbacks for the id are dropped even if the JS unobserve call fails.
            m_RegisteredElements.Remove(elementId.GetHashCode());
            try
            {
                // This flag covers the whole instance, not each element, so only the first
                // unobserve after an observe reaches JS.
                if (m_IsObserving)
                {
                    m_IsObserving = false;
                    // This flag is set only after the module reference is assigned, which is why
                    // the reference is not null here.
                    await m_JSObjRef!.InvokeAsync<string>("unobserve", elementId);
                }
            }
            catch (JSException l_Exception)
            {
            }
        }
        /// <summary>
        /// Function to download a file, useful for downloading csv's from a <see cref="InteractiveTableEngine{T}.DownloadResults"/> or anything
        /// </summary>
        /// <param name="fileName">The name of the file you want to download</param>
        /// <param name="contentType">The type of the file being downloaded</param>
        /// <param name="fileData">the bytes of the file</param>
        /// <returns></returns>
        public async Task Download(string fileName, string contentType, byte[] fileData)
        {
            try
            {
                if (m_JSObjRef == null) // first time
                {

                    IJSObjectReference l_JSObjRef = await m_jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/Renrenex.Components.InteractiveTable.Client/InteractiveTable.js");
                    m_JSObjRef = l_JSObjRef;
                }
                await m_JSObjRef.InvokeAsync<string>("DownloadFile", fileName, contentType, fileData);
            }
            catch (JSException l_Exception)
            {
            }
        }
    }
}
