/*
 * Client-settings section named "folders" that renders only a heading. The page lists it because
 * it is a concrete subclass of the section base.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Renrenex.Components.Projects.Services;
using Renrenex.Shared;

namespace Renrenex.Components.Projects.Shared.ClientSettings
{
    [Authorize("authenticated")]
    public class ClientSettingsSectionFolder : ClientSettingsSectionBase
    {
        public override string? Name => "folders";

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<h3>folders client settings</h3>");
        }
    }
}
