/*
 * One name/value string pair attached to a Vistar creative.
 */
namespace KioskClientService.API.Vistar
{
    public class VistarCreativeCompanionKVP
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
