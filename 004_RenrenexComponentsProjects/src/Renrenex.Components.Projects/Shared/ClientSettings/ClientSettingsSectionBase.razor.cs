/*
 * Base class for every client-settings section. The page finds subclasses by reflection and reads
 * their Name and icon from a temporary instance, then renders them with the route codes as
 * parameters.
 */
using Renrenex.Components.Projects.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Renrenex.Shared;

namespace Renrenex.Components.Projects.Shared.ClientSettings
{
    public abstract class ClientSettingsSectionBase : LayoutComponentBase
    {
        /// <summary>
        /// This is read from an instance made with the parameterless constructor, with no
        /// parameters set and nothing injected, so an override must not depend on either.
        /// </summary>
        public virtual string? Name { get; }
        public virtual string? IconPath { get; }    // use path for simple icons
        public virtual Type? IconType { get; }      // use type for complex icons

        [Parameter] public virtual string? ClientCode { get; set; }
        [Parameter] public virtual string? ConceptCode { get; set; }
        [Parameter] public virtual string? ProjectCode { get; set; }
    }
}
