/*
 * Renders a labelled stamp whose style starts at "opacity: 0;". After the first render it receives
 * a random rotation, offset and mask position, then renders once more. ShouldRender then returns
 * false, so the stamp keeps that look.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

using Renrenex.Components;
using Renrenex.Shared;

namespace Renrenex.Components;

[Authorize("authenticated")]
public partial class RubberStamp : ComponentBase
{
    [Inject] HttpClient HttpClient { get; set; }

    static System.Random m_RandomRotation = new System.Random(System.DateTime.Now.Millisecond);
    bool m_ShouldRender = true;
    private string StampStyle { get; set; } = "opacity: 0;";

    [Parameter] public string Label { get; set; }
    [Parameter] public string AdditionalClasses { get; set; }

    protected override bool ShouldRender()
    {
        return m_ShouldRender && base.ShouldRender();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Each part comes from Renrenex.Shared.Random. For example, results of 5, -12 and 3
            // give "transform: rotate(5deg) translate(-12px, 3px);".
            StampStyle = $"transform: rotate({Renrenex.Shared.Random.GetRandom(-10, 10)}deg) translate({Renrenex.Shared.Random.GetRandom(-40, 40)}px, {Renrenex.Shared.Random.GetRandom(-20, 20)}px);";
            StampStyle += $"-webkit-mask-position: {Renrenex.Shared.Random.GetRandom(0, 700)}px {Renrenex.Shared.Random.GetRandom(0, 500)}px;";
            StateHasChanged();
            // StateHasChanged checks ShouldRender when it is called, so the flag is cleared only
            // afterwards. The queued render still applies the style, and later renders are
            // skipped.
            m_ShouldRender = false;
        }

        await base.OnAfterRenderAsync(firstRender);
    }

}
