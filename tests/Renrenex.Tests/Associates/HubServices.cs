using System.ComponentModel;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using ClientStubs.SignIn;
using Renrenex.Client;
using Renrenex.Client.Helpers;
using Renrenex.Client.Models;
using Renrenex.Shared;

namespace Renrenex.Tests.Associates;

/// <summary>
/// A bunit context with the app's services joined as Program.cs joins them, its HttpClient calling the stand-in
/// server in-process with the signed-in user's token.
/// </summary>
public class HubServices : BunitContext
{
    /// <summary>
    /// Loose mode makes JS interop calls the test did not set up return defaults instead of
    /// throwing, so components that call into the browser still render.
    /// </summary>
    public HubServices(WebApplicationFactory<Program> factory)
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        // The user is described by configuration keys under the SignIn section. Roles are a
        // configuration array, so each role takes an index key.
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["SignIn:Name"] = "Dana Example",
            ["SignIn:Email"] = "dana.example@company.example",
            ["SignIn:Roles:0"] = "it.write"
        }).Build());
        // A scoped client from CreateDefaultClient sends requests into the factory's server
        // in-process. The handler attaches the access token only to requests under the app's base
        // address, which it takes from NavigationManager.
        Services.AddScoped(fun => factory.CreateDefaultClient(
            new BaseAddressAuthorizationMessageHandler(fun.GetRequiredService<IAccessTokenProvider>(), fun.GetRequiredService<NavigationManager>())));
        Services.AddSignInStandIn<WDUserAccount, AccountFactory>();
        // AddAuthorizationCore registers its service with TryAdd. bunit's registration must go
        // first, or it would stay in place.
        Services.RemoveAll<IAuthorizationService>(); // bunit's placeholder
        Services.AddAuthorizationCore(fun => fun.AddHubAuthorization());
        Services.AddCascadingAuthenticationState();
        Services.AddRenrenexComponents();
        Services.AddAssociates("http://localhost/graph/v1.0");
    }

    /// <summary>
    /// Runs the elapsed handler of a component's private timer on the renderer's dispatcher, as the browser's single
    /// thread runs it (the test renderer runs timers on other threads).
    /// </summary>
    public void RunTimerOnDispatcher(object component, string timerField)
    {
        // timerField must name a private instance field holding a System.Timers.Timer. Any other
        // name or type throws here.
        var l_Timer = (System.Timers.Timer)component.GetType().GetField(timerField, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(component);
        // Once a SynchronizingObject is set, the timer hands each Elapsed call to it instead of
        // running it on a pool thread.
        l_Timer.SynchronizingObject = new DispatcherInvoke(Renderer.Dispatcher);
    }

    /// <summary>
    /// Passes delegates to the Blazor dispatcher, the only place where component state may change.
    /// </summary>
    private class DispatcherInvoke(Dispatcher dispatcher) : ISynchronizeInvoke
    {
        /// <summary>
        /// Always true, so the timer never runs a handler on its own thread.
        /// </summary>
        public bool InvokeRequired => true;
        public IAsyncResult BeginInvoke(Delegate method, object[] args) => dispatcher.InvokeAsync(() => method.DynamicInvoke(args));
        public object EndInvoke(IAsyncResult result) => null;
        public object Invoke(Delegate method, object[] args) => dispatcher.InvokeAsync(() => method.DynamicInvoke(args)).Wait(Timeout.Infinite);
    }
}
