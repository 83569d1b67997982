/*
 * A small recursive parser over one string and a shared ref position: ParseLuaValue starts it,
 * ParseTable walks entries and recurses into nested braces, ParseScalar reads one quoted or bare
 * token and SkipSpace steps over whitespace, each continuing from where the last call left the
 * position.
 */
using System.Collections.Generic;
using System.Text;

namespace Brarito.Rental.Data
{
    /// <summary>
    /// Reads the Lua table text that VistaDBStringHelper writes and the scripts store, e.g.
    /// { number_of_attempts = 2, last_attempt = "202103031405", [key] = { "a", "b" } }.
    /// Keyed tables give Dictionary&lt;string, object&gt;, nested tables without keys List&lt;string&gt;,
    /// other values their text; nil and null give null.
    /// </summary>
    internal static class LuaValueExtensions
    {
        internal static Dictionary<string, object> ParseLuaValue(this string text)
        {
            int pos = 0;
            SkipSpace(text, ref pos);
            var table = pos < text.Length && text[pos] == '{' ? ParseTable(text, ref pos) : null;
            // Text that does not start with '{' and a table of only unkeyed items both end as an
            // empty dictionary, e.g. { "a", "b" } gives no entries.
            return table as Dictionary<string, object> ?? new Dictionary<string, object>();
        }

        private static object ParseTable(string text, ref int pos)
        {
            var dict = new Dictionary<string, object>();
            var list = new List<string>();
            pos++;
            while (true)
            {
                SkipSpace(text, ref pos);
                if (text[pos] == '}')
                {
                    pos++;
                    // Only a table with unkeyed items and no keyed ones becomes a list; {} gives
                    // an empty dictionary.
                    return dict.Count == 0 && list.Count > 0 ? (object)list : dict;
                }
                string key = null;
                int start = pos;
                if (text[pos] == '[')
                {
                    pos++;
                    key = ParseScalar(text, ref pos, ']');
                    pos++;
                }
                else if (text[pos] != '"' && text[pos] != '\'' && text[pos] != '{')
                {
                    // A bare word is tried as a key; it also stops at ',', so in { 1, 2 } it reads
                    // "1" and finds no '=' after it.
                    key = ParseScalar(text, ref pos, '=');
                }
                SkipSpace(text, ref pos);
                if (key != null && pos < text.Length && text[pos] == '=')
                {
                    pos++;
                    SkipSpace(text, ref pos);
                    // Scalar values stay strings, e.g. number_of_attempts = 2 stores "2"; a
                    // repeated key keeps its last value.
                    dict[key] = text[pos] == '{' ? ParseTable(text, ref pos) : ParseScalar(text, ref pos, '}');
                }
                else
                {
                    // Without a key and '=', rewind and reread the entry as a list item.
                    pos = start;
                    list.Add(ParseScalar(text, ref pos, '}'));
                }
                SkipSpace(text, ref pos);
                if (text[pos] == ',' || text[pos] == ';')
                    pos++;
            }
        }

        private static string ParseScalar(string text, ref int pos, char end)
        {
            SkipSpace(text, ref pos);
            char quote = text[pos];
            if (quote == '"' || quote == '\'')
            {
                var sb = new StringBuilder();
                // A backslash makes the next character literal, which keeps an escaped quote
                // inside the string.
                for (pos++; text[pos] != quote; pos++)
                    sb.Append(text[pos] == '\\' ? text[++pos] : text[pos]);
                pos++;
                return sb.ToString();
            }
            int start = pos;
            while (pos < text.Length && text[pos] != end && text[pos] != ',' && text[pos] != ';' && text[pos] != '}')
                pos++;
            string value = text.Substring(start, pos - start).Trim();
            // Bare tokens are trimmed, and the words nil and null give null.
            return value == "nil" || value == "null" ? null : value;
        }

        private static void SkipSpace(string text, ref int pos)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }
    }
}
