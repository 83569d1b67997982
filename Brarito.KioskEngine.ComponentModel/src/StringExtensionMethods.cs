using Brarito.Core;

namespace Brarito.KioskEngine.ComponentModel
{
    public static class StringExtensionMethods
    {
        /// <summary>
        /// The store number kept under "ID" in the machine settings' "Store" section; null when unset.
        /// </summary>
        public static string StoreNumberString(this IMachineSettingsStore store)
        {
            return store.GetValue<string>("Store", "ID", null);
        }

        /// <summary>
        /// The text with its first occurrence of find replaced; unchanged when find is absent.
        /// </summary>
        public static string ReplaceFirst(this string text, string find, string replace)
        {
            int index = text?.IndexOf(find, System.StringComparison.Ordinal) ?? -1;
            return index < 0 ? text : text.Substring(0, index) + replace + text.Substring(index + find.Length);
        }

        public static string ToPrettyJson(string json)
        {
            return StringExtensions.ToPrettyJson(json);
        }
    }

    public static class NumberExtensionMethods
    {
        /// <summary>
        /// The amount in the current culture's currency format ("$4.50"), or as a plain two-decimal
        /// number ("4.50") without the symbol.
        /// </summary>
        public static string ToCurrencyString(this decimal value, bool includeCurrencySymbol)
        {
            return includeCurrencySymbol ? value.ToString("C") : value.ToString("F2");
        }
    }
}
