/*
 * Reads typed values out of dictionaries that map string keys to loosely typed objects. Each
 * scalar reader looks up the key, returns a fallback when the key is absent or its value is null,
 * and otherwise converts the value with System.Convert. Overloads with a defaultValue parameter
 * return that fallback, while the others return zero, false or an empty string. Date values arrive
 * as compact digit strings and are parsed by length. List readers accept only one exact stored
 * type and return a fresh empty list for anything else.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Brarito.Core;

namespace Brarito.Rental.Data
{
  internal static class DataExtensions
  {
    /// <summary>
    /// Full timestamp layout of 14 digits, used for any date string whose length is not 8.
    /// </summary>
    private const string LuaDateTimeFormat = "yyyyMMddHHmmss";
    private const string LuaDateFormat = "yyyyMMdd";

    /// <summary>
    /// An empty string is treated like a missing key, so a stored "" yields defaultValue rather
    /// than "".
    /// </summary>
    internal static string ToString(this Dictionary<string, object> data, string key, string defaultValue)
    {
      if (!data.TryGetValue(key, out var obj1))
        return defaultValue;
      if (obj1 == null)
        return defaultValue;
      if (string.IsNullOrEmpty(Convert.ToString(obj1)))
        return defaultValue;
      return Convert.ToString(obj1);
    }

    internal static string ToString(this Dictionary<string, object> data, string key)
    {
      if (!data.TryGetValue(key, out var obj1))
        return string.Empty;
      if (obj1 == null)
        return string.Empty;
      if (string.IsNullOrEmpty(Convert.ToString(obj1)))
        return string.Empty;
      return Convert.ToString(obj1);
    }

    /// <summary>
    /// Only absence or null fall back to defaultValue; a value that Convert cannot turn into an
    /// int, such as non-numeric text or an out-of-range number, throws instead.
    /// </summary>
    internal static int? ToInt32(this Dictionary<string, object> data, string key, int? defaultValue)
    {
      if (!data.TryGetValue(key, out var obj1))
        return defaultValue;
      if (obj1 == null)
        return defaultValue;
      return new int?(Convert.ToInt32(obj1));
    }

    /// <summary>
    /// Returns 0 for a missing key, a null value and a stored 0 alike, so callers cannot tell them
    /// apart.
    /// </summary>
    internal static int ToInt32(this Dictionary<string, object> data, string key)
    {
      if (!data.TryGetValue(key, out var obj1))
        return 0;
      if (obj1 == null)
        return 0;
      return Convert.ToInt32(obj1);
    }

    internal static long? ToInt64(this Dictionary<string, object> data, string key, long? defaultValue)
    {
      if (!data.TryGetValue(key, out var obj1))
        return defaultValue;
      if (obj1 == null)
        return defaultValue;
      return new long?(Convert.ToInt64(obj1));
    }

    internal static long ToInt64(this Dictionary<string, object> data, string key)
    {
      if (!data.TryGetValue(key, out var obj1))
        return 0;
      if (obj1 == null)
        return 0;
      return Convert.ToInt64(obj1);
    }

    internal static decimal? ToDecimal(this Dictionary<string, object> data, string key, decimal? defaultValue)
    {
      if (!data.TryGetValue(key, out var obj1))
        return defaultValue;
      if (obj1 == null)
        return defaultValue;
      return new decimal?(Convert.ToDecimal(obj1));
    }

    internal static decimal ToDecimal(this Dictionary<string, object> data, string key)
    {
      if (!data.TryGetValue(key, out var obj1))
        return Decimal.Zero;
      if (obj1 == null)
        return Decimal.Zero;
      return Convert.ToDecimal(obj1);
    }

    internal static DateTime? ToDateTime(this Dictionary<string, object> data, string key, DateTime? defaultValue)
    {
      if (!data.TryGetValue(key, out var obj1))
        return defaultValue;
      if (obj1 == null)
        return defaultValue;
      var input = Convert.ToString(obj1);
      // An 8-character string is read as a date-only value at midnight, for example "yyyyMMdd";
      // every other length is parsed against the 14-character format, and ParseExact throws when
      // the text does not match it exactly.
      if (input.Length == DataExtensions.LuaDateFormat.Length)
        return new DateTime?(DateTime.ParseExact(input, DataExtensions.LuaDateFormat, (IFormatProvider) CultureInfo.InvariantCulture));
      return new DateTime?(DateTime.ParseExact(input, DataExtensions.LuaDateTimeFormat, (IFormatProvider) CultureInfo.InvariantCulture));
    }

    internal static bool? ToBoolean(this Dictionary<string, object> data, string key, bool? defaultValue)
    {
      if (!data.TryGetValue(key, out var obj1))
        return defaultValue;
      if (obj1 == null)
        return defaultValue;
      // For strings, Convert.ToBoolean accepts only "True" or "False" in any casing; numeric
      // values map nonzero to true and zero to false.
      return new bool?(Convert.ToBoolean(obj1));
    }

    internal static bool ToBoolean(this Dictionary<string, object> data, string key)
    {
      if (!data.TryGetValue(key, out var obj1))
        return false;
      if (obj1 == null)
        return false;
      return Convert.ToBoolean(obj1);
    }

    internal static List<long> ToListLong(this Dictionary<string, object> data, string key)
    {
      var result = new List<long>();
      // Only a List<string> qualifies; a List<long> or List<object> stored under the key also
      // gives an empty list. Each item is then converted individually, so one non-numeric entry
      // throws.
      if (!data.TryGetValue(key, out var obj1) || obj1 == null || !(obj1 is List<string>))
        return result;
      (obj1 as List<string>).ForEach(item => result.Add(Convert.ToInt64(item)));
      return result;
    }

    internal static List<string> ToListString(this Dictionary<string, object> data, string key)
    {
      var result = new List<string>();
      if (!data.TryGetValue(key, out var obj1) || obj1 == null || !(obj1 is List<string>))
        return result;
      (obj1 as List<string>).ForEach(item => result.Add(Convert.ToString(item)));
      return result;
    }

    internal static List<object> ToDictionaryObject(this Dictionary<string, object> data, string key)
    {
      var result = new List<object>();
      // The nested value must be exactly a Dictionary<string, object>; its items are copied into a
      // new list, so changes to the result do not alter the stored dictionary.
      if (!data.TryGetValue(key, out var obj1) || obj1 == null || !(obj1 is Dictionary<string, object>))
        return result;
      (obj1 as Dictionary<string, object>).ForEach(item => result.Add((object) item));
      return result;
    }
  }
}
