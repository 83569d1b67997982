/*
 * Adds optional HTTP metrics to Summary; each may be absent as null.
 */
namespace KioskClientService.API.Services.Analytics
{
    public class HttpSummary : Summary
    {
        public double? MedianResponseTime { get; set; }
        public int? MaxResponseTime { get; set; }
        public double? SuccessRate { get; set; }
    }
}
