/*
 * Holds the string keys used to address settings in the kiosk engine. One group is a preference
 * page with its environment setting and the allowed environment values. The others are setting
 * paths with setting names for the store and health services.
 */
namespace Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient
{
  public class PreferencePageConstants
  {
    public class EngineCoreGeneral
    {
      public const string PageName = "EngineCore_General";
      public const string Environment = "Environment";
      public class EnvironmentValues
      {
        public const string Development = "Development";
        public const string QA = "QA";
        public const string UAT = "UAT";
        public const string Production = "Production";
      }
    }

    public class StoreService
    {
      public const string SettingPath = "Store";
      public const string StoreNumber = "ID";
      public const string RunInitialSync = "RunInitialSync";
      public const string InitialSyncType = "InitialSyncType";
      public const string SynchronizeTimeToServer = "SynchronizeTimeToServer";
      public const string IsStandAlone = "IsStandAlone";
    }

    public class HealthService
    {
      /// <summary>
      /// This is a verbatim string, so the single backslash between the two path segments is a
      /// literal character.
      /// </summary>
      public const string SettingPath = @"Remote Services\Health Services";
      public const string LiveCall = "LiveCall";
      public const string PingPeriod = "PingPeriod";
      public const string SmtpServer = "SmtpServer";
      public const string Recipients = "Recipients";
    }
  }
}
