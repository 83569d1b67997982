/*
 * A name/value pair copied from a Vistar creative companion entry.
 */
namespace KioskClientService.API.Services.Ads
{
    public class CreativeCompanionKVP
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
