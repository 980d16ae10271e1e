using Microsoft.AspNetCore.Authorization;

namespace Renrenex.Components.Dashboards.Tiles;

[Authorize("authenticated")]
public partial class QuickLinkTile_GalleryIcon
{

}
