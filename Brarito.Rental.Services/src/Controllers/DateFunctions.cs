/*
 * Parses compact date strings in three exact, digit-only, culture-invariant layouts and returns
 * false for any other input.
 */
using System;
using System.Globalization;

namespace Brarito.Rental.Services.Controllers
{
  public class DateFunctions
  {
    public static bool ParseDateString(string dateString, out DateTime date)
    {
      var result = DateTime.TryParseExact(dateString, new[]
      {
        "yyyyMMdd",
        "yyyyMMddHHmm",
        "yyyyMMddHHmmss"
      }, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out date);
      return result;
    }
  }
}
