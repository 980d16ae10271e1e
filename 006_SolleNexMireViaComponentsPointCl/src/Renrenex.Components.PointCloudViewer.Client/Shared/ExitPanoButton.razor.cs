/*
 * Declares the ExitPanoView callback parameter, which the parent component supplies.
 */
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components.PointCloudViewer.Client.Shared
{
    public partial class ExitPanoButton 
    {
        [Parameter]
        public EventCallback ExitPanoView{ get; set; }
    }
}
