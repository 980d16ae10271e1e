using Renrenex.Components.Projects.Services;
using Renrenex.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace Renrenex.Components.Projects.Pages;

public partial class MainLayout
{
}
