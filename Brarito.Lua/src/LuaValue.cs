using System;
using System.Globalization;

namespace Brarito.Lua
{
    /// <summary>
    /// Converts values between the NLua runtime and this library. Lua tables and functions are handed out
    /// wrapped in <see cref="LuaTable"/> and <see cref="LuaFunction"/>, and Lua numbers come across as double.
    /// </summary>
    internal static class LuaValue
    {
        internal static object FromLua(LuaVirtualMachine vm, object value)
        {
            if (value is NLua.LuaTable table)
                return new LuaTable(vm, table);
            if (value is NLua.LuaFunction function)
                return new LuaFunction(vm, function);
            if (value is long number)
                return (double)number;
            return value;
        }

        internal static object ToLua(object value)
        {
            if (value is LuaTable table)
                return table.Table;
            if (value is LuaFunction function)
                return function.Function;
            // Whole doubles go back as Lua integers, so a number read from Lua prints as it was written.
            if (value is double number && Math.Floor(number) == number && Math.Abs(number) < 9e15)
                return (long)number;
            return value;
        }

        /// <summary>
        /// Converts a value read from Lua (see <see cref="FromLua"/>) to a .NET parameter or result type.
        /// Nil gives the type's default value; a Lua function given for a delegate becomes a delegate that calls it.
        /// </summary>
        internal static object ConvertTo(object value, Type type)
        {
            if (value == null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value is LuaFunction function && typeof(Delegate).IsAssignableFrom(type))
                return function.ToDelegate(type);
            if (type.IsEnum)
                return value is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, Convert.ToInt64(value));
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
