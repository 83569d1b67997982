/*
 * Object shape read by both DateTime converters, with theDate taken as ticks.
 */
namespace KioskClientService.API.Services.Configuration
{
    public class UpdateServiceDate
    {
        public long theDate { get; set; }
        public string dateTimeKind { get; set; }
        public string dateString { get; set; }
    }
}
