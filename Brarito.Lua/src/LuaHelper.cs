/*
 * Renders Lua values as readable Lua-like text by recursing through tables. It tracks the tables
 * on the current path, so a table that contains itself is cut off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Brarito.Lua
{
    public static class LuaHelper
    {
        /// <summary>
        /// Formats a Lua value as Lua-like text; tables are written out with their contents, e.g.
        /// { [1] = "a", name = "b", sub = { x = 1 } }. A table that contains itself is written as {...}.
        /// </summary>
        public static string FormatLuaValue(object value)
        {
            var text = new StringBuilder();
            Format(value, text, new List<LuaTable>());
            return text.ToString();
        }

        private static void Format(object value, StringBuilder text, List<LuaTable> parents)
        {
            if (value == null)
                text.Append("nil");
            else if (value is string s)
                text.Append('"').Append(s).Append('"');
            else if (value is bool b)
                text.Append(b ? "true" : "false");
            else if (value is LuaTable table)
            {
                // The underlying runtime tables are compared, not the wrappers, because each read
                // from Lua builds a new LuaTable wrapper, so the wrappers themselves would never
                // match.
                if (parents.Any(p => p.Table.Equals(table.Table)))
                {
                    text.Append("{...}");
                    return;
                }
                // The path works as a stack, popped at the end, so a table reached twice through
                // separate branches is still written out in full each time.
                parents.Add(table);
                text.Append("{");
                bool first = true;
                foreach (object key in table.Keys)
                {
                    text.Append(first ? " " : ", ");
                    first = false;
                    // String keys are written bare, as in name = "b", and other keys in brackets,
                    // as in [1] = "a".
                    if (key is string name)
                        text.Append(name);
                    else
                    {
                        text.Append('[');
                        Format(key, text, parents);
                        text.Append(']');
                    }
                    text.Append(" = ");
                    Format(table[key], text, parents);
                }
                // An empty table gives "{}"; one key gives "{ x = 1 }".
                text.Append(first ? "}" : " }");
                parents.RemoveAt(parents.Count - 1);
            }
            else
                text.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
