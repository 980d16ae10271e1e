using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Renrenex.Client;

namespace Renrenex.Tests.Components;

/// <summary>
/// A bUnit context with the app's registrations of 011 (Program.cs: AddRenrenexComponents) and an HttpClient,
/// by default one on the stand-in server in-process.
/// </summary>
public abstract class ComponentsTestContext : BunitContext
{
    protected ComponentsTestContext(HttpClient httpClient = null)
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddRenrenexComponents();
        // Singleton, so every service shares this one client. With no argument it has only a
        // localhost base address.
        Services.AddSingleton(httpClient ?? new HttpClient { BaseAddress = new Uri("http://localhost/") });
    }
}
