using System.Text.RegularExpressions;

namespace Brarito.Lua
{
    /// <summary>
    /// The parts of a Lua error text such as "chunk:12: message" or "[string "chunk"]:12: message".
    /// </summary>
    public sealed class LuaError
    {
        private static readonly Regex Pattern = new Regex(@"^(?:\[string ""(?<chunk>.*?)""\]|(?<chunk>.+?)):(?<line>\d+):\s?(?<message>.*)$", RegexOptions.Singleline);

        private LuaError()
        {
        }

        public string ChunkName { get; private set; }
        public int? LineNumber { get; private set; }
        public string Message { get; private set; }
        public string RawMessage { get; private set; }

        /// <summary>
        /// Parses a Lua error text. A text without a location leaves ChunkName, LineNumber and Message null.
        /// </summary>
        public static LuaError FromString(string text)
        {
            var error = new LuaError { RawMessage = text };
            var match = Pattern.Match(text ?? string.Empty);
            if (match.Success)
            {
                error.ChunkName = match.Groups["chunk"].Value;
                error.LineNumber = int.Parse(match.Groups["line"].Value);
                error.Message = match.Groups["message"].Value;
            }
            return error;
        }
    }
}
