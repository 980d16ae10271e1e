/*
 * Sends the browser to the login route when it is not already on a page whose URI contains
 * "authentication". A static flag is shared by every instance; once it is set, later calls return
 * without navigating again.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;

namespace Renrenex.Components
{
    public class RedirectoToLoginClientService
    {
        private NavigationManager m_NavigationManager;
        private IJSRuntime m_JSRuntime;
        /// <summary>
        /// Static, so one flag covers all instances; it is set to true before navigating and
        /// nothing here clears it.
        /// </summary>
        static bool m_IsRedirecting = false;
        Microsoft.Extensions.Logging.ILogger<RedirectoToLoginClientService> m_Logger;
        Blazored.SessionStorage.ISessionStorageService m_SessionStorage;

        public RedirectoToLoginClientService(Blazored.SessionStorage.ISessionStorageService sessionStorage, NavigationManager navigationManager, IJSRuntime jsRuntime, Microsoft.Extensions.Logging.ILogger<RedirectoToLoginClientService> logger)
        {
            m_NavigationManager = navigationManager;
            m_JSRuntime = jsRuntime;
            m_Logger = logger;
            m_SessionStorage = sessionStorage;
        }

        public async void Redirect()
        {
            // The case-insensitive substring check means any URI containing "Authentication" stops
            // the redirect, including the login page itself.
            if (m_IsRedirecting || m_NavigationManager.Uri.Contains("authentication", StringComparison.InvariantCultureIgnoreCase)) return;
            m_IsRedirecting = true;
            m_NavigationManager.NavigateToLogin($"authentication/login");
        }

        private class ReturnUrl
        {
            public string returnUrl { get; set; }
        }
    }
}
