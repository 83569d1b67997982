#region

using System;
using System.Security.Cryptography;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;

#endregion

namespace Brarito.KioskEngine.Kernel
{
    internal static class MathFunctions
    {
        /// <summary>
        /// Rounds a decimal value.
        /// </summary>
        /// <param name="value">The value to round.</param>
        /// <param name="places">The decimal place to round it to.</param>
        /// <returns>The rounded value.</returns>
        [KernelFunction(Name = "kernel.round")]
        internal static decimal Round(decimal value, int places)
        {
            // Midpoint values go away from zero, so 2.345 at 2 places gives 2.35 and -2.345 gives
            // -2.35, unlike the default banker's rounding.
            return decimal.Round(value, places, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Returns a random number.
        /// </summary>
        /// <param name="min">The minimum value for the random number.</param>
        /// <param name="max">The maximum value for the random number.</param>
        /// <returns>A random number from the given arguments.</returns>
        [KernelFunction(Name = "kernel.random")]
        internal static int GetRandomNumber(int min, int max)
        {
            var cryptoRNG = new RNGCryptoServiceProvider();
            byte[] randomBytes = new byte[4];
            cryptoRNG.GetBytes(randomBytes);
            var val = BitConverter.ToInt32(randomBytes, 0);
            // The result lies between min and max minus one; for min 1 and max 7 the remainder is
            // folded to 0 to 5, giving 1 to 6.
            return min + Math.Abs(val % (max - min));
        }

        [KernelFunction(Name = "kernel.formatasbytesize")]
        internal static string FormatAsByteSize(long size)
        {
            // Formatting is delegated entirely to the shared byte-size helper.
            return Int32Extensions.FormatAsByteSize(size);
        }
    }
}
