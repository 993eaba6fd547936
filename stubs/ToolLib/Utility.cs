// Stand-in for the outside tool library that Wavelib was built against, which can't be had here.
// It holds only the one call that Wavelib makes.
using System;

namespace rage.ToolLib
{
    public static class Utility
    {
        static readonly Random s_Random = new Random();

        /// <summary>
        /// Adds a triangular dither of less than 1 either way to a sample already scaled to the
        /// 16-bit range, then rounds it to the nearest whole number within the Int16 range.
        /// </summary>
        public static float DitherAndRoundSample16Bit(float sample)
        {
            double dithered = sample + s_Random.NextDouble() - s_Random.NextDouble();
            return (float)Math.Max(Int16.MinValue, Math.Min(Int16.MaxValue, Math.Round(dithered)));
        }
    }
}
