using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Brarito.Lua
{
    /// <summary>
    /// A Lua table. Keys and values are Lua values: numbers come across as double, tables and functions
    /// as <see cref="LuaTable"/> and <see cref="LuaFunction"/>.
    /// </summary>
    public sealed class LuaTable : IDisposable
    {
        private readonly LuaVirtualMachine m_vm;

        /// <summary>
        /// Creates a new empty table in the given runtime.
        /// </summary>
        public LuaTable(LuaVirtualMachine vm)
            : this(vm, vm.CreateTable())
        {
        }

        internal LuaTable(LuaVirtualMachine vm, NLua.LuaTable table)
        {
            m_vm = vm;
            Table = table;
        }

        internal NLua.LuaTable Table { get; }

        public object this[object key]
        {
            get { return LuaValue.FromLua(m_vm, Table[LuaValue.ToLua(key)]); }
            set { Table[LuaValue.ToLua(key)] = LuaValue.ToLua(value); }
        }

        public ICollection Keys
        {
            get { return Table.Keys.Cast<object>().Select(k => LuaValue.FromLua(m_vm, k)).ToList(); }
        }

        public ICollection Values
        {
            get { return Table.Values.Cast<object>().Select(v => LuaValue.FromLua(m_vm, v)).ToList(); }
        }

        public void Dispose()
        {
            Table.Dispose();
        }

        /// <summary>
        /// Reads a date table shaped like os.date("*t") (year, month, day, hour, min, sec).
        /// Returns null when year, month or day is missing or the fields make no valid date.
        /// </summary>
        public DateTime? ToDateTime()
        {
            object year = this["year"], month = this["month"], day = this["day"];
            if (year == null || month == null || day == null)
                return null;
            try
            {
                return new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day),
                    Convert.ToInt32(this["hour"]), Convert.ToInt32(this["min"]), Convert.ToInt32(this["sec"]));
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a color table {r, g, b[, a]} with 0-255 components; alpha defaults to 255.
        /// Returns null when r, g or b is missing.
        /// </summary>
        public Color? ToColor()
        {
            object r = this["r"], g = this["g"], b = this["b"], a = this["a"];
            if (r == null || g == null || b == null)
                return null;
            return Color.FromArgb(a == null ? 255 : Convert.ToInt32(a), Convert.ToInt32(r), Convert.ToInt32(g), Convert.ToInt32(b));
        }

        /// <summary>
        /// Reads a point table {x, y}; a missing field counts as 0.
        /// </summary>
        public Point ToPoint()
        {
            return new Point(Convert.ToInt32(this["x"]), Convert.ToInt32(this["y"]));
        }

        /// <summary>
        /// Reads a rectangle table {x, y, width, height}; a missing field counts as 0.
        /// </summary>
        public Rectangle ToRectangle()
        {
            return new Rectangle(Convert.ToInt32(this["x"]), Convert.ToInt32(this["y"]), Convert.ToInt32(this["width"]), Convert.ToInt32(this["height"]));
        }

        /// <summary>
        /// Returns the sequence t[1], t[2], ... up to the first nil, converted to T.
        /// </summary>
        public List<T> ToList<T>()
        {
            var list = new List<T>();
            for (int i = 1; ; i++)
            {
                object value = this[i];
                if (value == null)
                    return list;
                list.Add((T)LuaValue.ConvertTo(value, typeof(T)));
            }
        }
    }
}
