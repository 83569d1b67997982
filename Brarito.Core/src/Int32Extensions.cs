namespace Brarito.Core
{
    public static class Int32Extensions
    {
        private static readonly string[] Units = { "bytes", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Formats a byte count in the largest unit that keeps it at 1 or more, e.g. "1.5 KB".
        /// </summary>
        public static string FormatAsByteSize(long size)
        {
            double value = size;
            int unit = 0;
            while (System.Math.Abs(value) >= 1024 && unit < Units.Length - 1)
            {
                value /= 1024;
                ++unit;
            }
            return string.Format("{0:0.##} {1}", value, Units[unit]);
        }
    }
}
