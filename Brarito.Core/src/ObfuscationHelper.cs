using System.Linq;

namespace Brarito.Core
{
    /// <summary>
    /// Masks personal data for logs, keeping keepStart characters at the front and keepEnd at the
    /// back; a value too short to keep both is masked whole.
    /// </summary>
    public class ObfuscationHelper
    {
        public string ObfuscateStringData(string source, int keepStart, int keepEnd)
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
            return new string(source.Select((c, i) => i >= keepStart && i < source.Length - keepEnd ? '*' : c).ToArray());
        }
    }
}
