/*
 * Kinds of analytics work used to tag queue entries, numbered explicitly from 0 to 7.
 */
namespace KioskClientService.API.Services
{
    public enum AnalyticsType
    {
        VistarGetAd = 0,
        VistarProofOfPlay = 1,
        VistarExpire = 2,
        VistarCache = 3,
        VistarDownloadAsset = 4,
        GetAsset = 5,
        GetAdTimeoutEvent = 6,
        ServiceEvent = 7
    }
}
