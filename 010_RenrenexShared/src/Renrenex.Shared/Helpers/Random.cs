/*
 * Supplies random numbers from one shared cryptographic generator: integers in a half-open range,
 * and doubles made by scaling a random 32-bit integer from the full int range onto a requested
 * range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using System.Security.Cryptography;
using System.Text;

namespace Renrenex.Shared
{
    public static class Random
    {
        private static RandomNumberGenerator m_RandomNumberGenerator = RandomNumberGenerator.Create();
        private static Dictionary<int, bool> m_PositiveDict = new Dictionary<int, bool>();
        private static bool m_Positive = false;

        public static int Next(int minValue, int maxValue)
        {
            if (minValue >= maxValue)
            {
                throw new ArgumentOutOfRangeException("minValue must be less than maxValue.");
            }

            // Casting through ulong keeps the difference right for negative bounds: for -2 and 3,
            // subtracting the sign-extended -2 from 3 wraps to 5.
            ulong range = (ulong)maxValue - (ulong)minValue;
            byte[] randomBytes = new byte[4]; // Generates a 32-bit unsigned integer

            ulong randomNumber;
            do
            {
                m_RandomNumberGenerator.GetBytes(randomBytes);
                randomNumber = BitConverter.ToUInt32(randomBytes, 0);
            } while (randomNumber > ulong.MaxValue - ((ulong.MaxValue % range + 1) % range));

            // The result is minValue plus the random number modulo range; for Next(5, 8), a draw
            // of 10 gives 5 + 10 % 3 = 6.
            return (int)(minValue + (long)(randomNumber % range));
        }

        public static int GetRandom(int min, int max)
        {
            // Delegates to the framework's GetInt32, whose upper bound is exclusive.
            return System.Security.Cryptography.RandomNumberGenerator.GetInt32(min, max);
        }

        public static double GetRandom(double min, double max)
        {
            bool l_Positive = m_Positive;

            byte[] data = new byte[4];
            // With no zero byte, the integer before scaling is never 0 or int.MinValue.
            m_RandomNumberGenerator.GetNonZeroBytes(data);
            var value = BitConverter.ToInt32(data);

            var l_Return = ScaleNumber(value, int.MinValue, int.MaxValue, min, max);
            m_Positive = !m_Positive;
            
            return l_Return;
        }

        /// <summary>
        /// Clamps number into [minInput, maxInput] before mapping; for example, 5 from 0..10 onto
        /// 100..200 gives 150, and 15 clamps to 10, giving 200.
        /// </summary>
        public static double ScaleNumber(double number, double minInput, double maxInput, double minOutput, double maxOutput)
        {
            // Clamp the input number within the range [minInput, maxInput].
            double clampedNumber = Math.Max(minInput, Math.Min(maxInput, number));

            // Scale the clamped number to the new range [minOutput, maxOutput].
            return (((clampedNumber - minInput) / (maxInput - minInput)) * (maxOutput - minOutput)) + minOutput;
        }
    }
}
