/*
 * Parameters for an icon component behind the "authenticated" policy: a file extension, plus a
 * width and height that each default to 16.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components
{
    [Authorize("authenticated")]
    public partial class FileTypeIcon
    {
        [Parameter]
        public string? Extention { get; set; }

        [Parameter]
        public double Width { get; set; } = 16;

        [Parameter]
        public double Height { get; set; } = 16;
    }
}
