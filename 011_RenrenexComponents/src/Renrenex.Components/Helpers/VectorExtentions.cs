/*
 * Adds vector helpers for distance as a double and for the midpoint.
 */
using System.Numerics;

namespace Renrenex.Components.Helpers
{
    public static class VectorExtentions
    {
        public static double DistanceTo(this Vector2 source, Vector2 target) => Vector2.Distance(source, target);

        /// <summary>
        /// Midpoint: (0,0) and (4,2) give (2,1).
        /// </summary>
        public static Vector2 Between(this Vector2 source, Vector2 target) => (source + target) * 0.5f;
    }
}
