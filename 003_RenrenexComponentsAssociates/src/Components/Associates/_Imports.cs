global using Renrenex.Shared;
global using Microsoft.AspNetCore.Components;

global using Renrenex.Components.MSGraph;
global using Microsoft.AspNetCore.Authorization;

#nullable enable
