using System.Linq;

namespace KioskClientService.API.App
{
    /// <summary>
    /// Masks personal data for logs, keeping keepStart characters at the front and keepEnd at the
    /// back. A value too short to keep both is masked whole. Numeric data masks digits only, so
    /// separators stay readable.
    /// </summary>
    public static class ObfuscationHelper
    {
        private const char MaskChar = '*';

        public static string ObfuscateStringData(this string source, int keepStart = 0, int keepEnd = 0)
        {
            return Obfuscate(source, keepStart, keepEnd, c => true);
        }

        public static string ObfuscateNumericData(this string source, int keepStart = 0, int keepEnd = 0)
        {
            return Obfuscate(source, keepStart, keepEnd, char.IsDigit);
        }

        private static string Obfuscate(string source, int keepStart, int keepEnd, System.Func<char, bool> mask)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }

            if (source.Length <= keepStart + keepEnd)
            {
                keepStart = 0;
                keepEnd = 0;
            }

            return new string(source.Select((c, i) => i >= keepStart && i < source.Length - keepEnd && mask(c) ? MaskChar : c).ToArray());
        }
    }
}
