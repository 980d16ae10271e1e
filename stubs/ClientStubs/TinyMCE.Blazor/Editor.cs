// Stand-in for the TinyMCE.Blazor package (not served here): the Editor component on the npm tinymce files that
// Renrenex.Client copies into lib/tinymce (no cloud script), driven by wwwroot/TinyMCE.Blazor/Editor.js.
// Only the parameters the hub sets.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace TinyMCE.Blazor;

public class Editor : ComponentBase, IAsyncDisposable
{
    [Inject] private IJSRuntime JSRuntime { get; set; }

    [Parameter] public string Id { get; set; }

    [Parameter] public string ClassName { get; set; }

    [Parameter] public Dictionary<string, object> Conf { get; set; }

    /// <summary>
    /// Unlike the package's Editor, which marks this CaptureUnmatchedValues to gather unknown
    /// attributes, here an attribute set on the Editor that is no parameter fails instead of
    /// landing in this dictionary.
    /// </summary>
    [Parameter] public Dictionary<string, object> AdditionalAttributes { get; set; }

    [Parameter] public bool Inline { get; set; }

    [Parameter] public bool Disable { get; set; }

    [Parameter] public string Value { get; set; }

    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    private IJSObjectReference m_Module;
    private DotNetObjectReference<Editor> m_Reference;
    private string m_Content;
    private bool m_Disabled;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, Inline ? "div" : "textarea");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "id", Id);
        builder.AddAttribute(3, "class", ClassName);
        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            m_Reference = DotNetObjectReference.Create(this);
            m_Content = Value;
            m_Disabled = Disable;
            m_Module = await JSRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/ClientStubs/TinyMCE.Blazor/Editor.js");
            await m_Module.InvokeVoidAsync("init", m_Reference, Id, Conf, Inline, Disable, Value);
        }
        else if (m_Module != null && (m_Content != Value || m_Disabled != Disable))
        {
            m_Content = Value;
            m_Disabled = Disable;
            await m_Module.InvokeVoidAsync("update", Id, Value, Disable);
        }
    }

    [JSInvokable]
    public async Task OnContentChanged(string content)
    {
        m_Content = content;
        await ValueChanged.InvokeAsync(content);
    }

    public async ValueTask DisposeAsync()
    {
        if (m_Module != null)
        {
            try
            {
                await m_Module.InvokeVoidAsync("remove", Id);
                await m_Module.DisposeAsync();
            }
            catch (JSDisconnectedException) { }
        }
        m_Reference?.Dispose();
    }
}
