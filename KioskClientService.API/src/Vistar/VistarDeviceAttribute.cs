/*
 * One name/value string pair describing the device in Vistar ad requests.
 */
namespace KioskClientService.API.Vistar
{
    public class VistarDeviceAttribute
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
