/*
 * Computes the median of nullable ints that a selector picks from any sequence. The public
 * overload projects the items, and the private one drops nulls, sorts them and returns the middle
 * value, or null when no value remains.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace KioskClientService.API.Services
{
    public static class AnalyticsExtensions
    {
        public static double? Median<T>(
          this IEnumerable<T> data,
          Func<T, int?> selector)
        {
            return data.Select(selector).Median();
        }

        private static double? Median(this IEnumerable<int?> data)
        {
            var enumerable = data.Where(e => e.HasValue).ToList();
            if (!enumerable.Any())
                return null;
            var sortedValues = enumerable.OrderBy(e => e).ToImmutableList();
            var num = sortedValues.Count() / 2;
            // Even counts average the two middle values, e.g. [1,2,3,4] gives num 2 and (3 + 2) /
            // 2.0 = 2.5. Odd counts return index num, so [1,3,4] gives 3.
            if ((sortedValues.Count() % 2) == 0)
            {
                var nullable1 = sortedValues.ElementAt(num);
                var nullable2 = sortedValues.ElementAt(num - 1);
                return ((nullable1 + nullable2) / 2.0);
            }

            var nullable = sortedValues.ElementAt(num);
            return nullable;
        }
    }
}
