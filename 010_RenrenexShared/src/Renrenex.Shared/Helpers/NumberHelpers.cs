/*
 * Maps a value linearly from one range onto another: the double overload extrapolates past the
 * ends of the output range, while the float overload clamps into it unless clamp is false.
 */
namespace Renrenex.Shared
{
    public static class NumberHelpers
    {
        public static double ScaleValue(this double value, double minValue, double maxValue, double minScaledValue, double maxScaledValue)
        {
            // Equal input bounds would make the divisor maxValue - minValue zero, so they are
            // rejected.
            if (minValue == maxValue)
            {
                throw new ArgumentException("minValue and maxValue cannot be the same.");
            }

            return minScaledValue + (value - minValue) * (maxScaledValue - minScaledValue) / (maxValue - minValue);
        }
        public static float ScaleValue(this float value, float minValue, float maxValue, float minScaledValue, float maxScaledValue, bool clamp = true)
        {
            if (minValue == maxValue)
            {
                throw new ArgumentException("minValue and maxValue cannot be the same.");
            }

            if (clamp == true)
            {
                // Example: 15 scaled from 0..10 onto 0..100 gives 150 before clamping, then 100
                // after.
                return Math.Min(maxScaledValue, Math.Max(minScaledValue, minScaledValue + (value - minValue) * (maxScaledValue - minScaledValue) / (maxValue - minValue)));
            }

            return minScaledValue + (value - minValue) * (maxScaledValue - minScaledValue) / (maxValue - minValue);
        }
    }
}
