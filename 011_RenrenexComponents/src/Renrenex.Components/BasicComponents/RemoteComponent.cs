/*
 * Declares a class with a protected, get-only list of element references.
 */
using Microsoft.AspNetCore.Components;

namespace Renrenex.Components
{
    public class RemoteComponents
    {
        protected List<ElementReference> Elements { get; }
    }
}
