/*
 * Holds named text values behind a lock and expands ${Name} references in strings from those
 * values.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Named values; ExpandProperties puts them in place of ${Name} and leaves unknown names as they are.
    /// </summary>
    public class MacroService : IMacroService
    {
        /// <summary>
        /// The pattern captures everything between ${ and the first }, so "${a}${b}" gives two
        /// matches, a and b. "${}" does not match at all.
        /// </summary>
        private static readonly Regex Macro = new Regex(@"\$\{([^}]+)\}");
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

        public string this[string name]
        {
            get
            {
                lock (m_values)
                {
                    return m_values.TryGetValue(name, out var value) ? value : null;
                }
            }
            set
            {
                lock (m_values)
                {
                    m_values[name] = value;
                }
            }
        }

        public string ExpandProperties(string value)
        {
            // An unset name keeps its match, so "${X}" stays "${X}". Names match case-sensitively
            // under the dictionary's default comparer. Expansion is a single pass, so a value that
            // itself contains ${...} is not expanded again.
            return value == null ? null : Macro.Replace(value, m => this[m.Groups[1].Value] ?? m.Value);
        }
    }
}
