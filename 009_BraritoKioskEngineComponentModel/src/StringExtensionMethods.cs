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

        public static string ToPrettyJson(string json)
        {
            return StringExtensions.ToPrettyJson(json);
        }
    }
}
