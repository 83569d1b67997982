/*
 * Static string constants name a configuration file and a set of category keys, so callers share
 * one spelling for each.
 */
namespace KioskClientService.API.Services.Configuration
{
    public static class ConfigFiles
    {
        public static string KioskClient = "kioskclient";
    }
    /// <summary>
    /// Each field's value is the string callers use; the field name and its value can differ, as
    /// with KioskClientSubscriptions.
    /// </summary>
    public static class KioskClientCategories
    {
        public static string KioskClientDefault = "KioskClientDefault";
        public static string KioskClientAds = "KioskClientAds";
        public static string Personalization = "Personalization";
        public static string TestData = "TestData";
        public static string KioskClientProxyApi = "KioskClientProxyApi";
        public static string KioskClientSubscriptions = "KioskClientSubscription";
    }
}
