using System.Globalization;

namespace Brarito.Core
{
    public static class Int32Extensions
    {
        private static readonly string[] Units = { "bytes", "KB", "MB", "GB", "TB" };

        public static string FormatAsByteSize(long size)
        {
            double value = size;
            var unit = 0;
            while (System.Math.Abs(value) >= 1024 && unit < Units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString(unit == 0 ? "0" : "0.##", CultureInfo.InvariantCulture) + " " + Units[unit];
        }
    }
}
