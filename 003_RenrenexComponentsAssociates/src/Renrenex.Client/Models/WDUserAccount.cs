/*
 * Extends the remote user account with roles read from the JSON "roles" property, defaulting to an
 * empty array.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

using System.Text.Json.Serialization;

namespace Renrenex.Client.Models
{
    public class WDUserAccount : RemoteUserAccount
    {
        [JsonPropertyName("roles")]
        public string[] Roles { get; set; } = System.Array.Empty<string>();
    }
}
