/*
 * Counts and a message returned for a proof-of-play call. It has the same shape as
 * VistarExpirationResponse.
 */
namespace KioskClientService.API.Vistar
{
    public class VistarProofOfPlayResponse
    {
        public float impressions { get; set; }
        public int media_cost { get; set; }
        public int spots { get; set; }
        public int expires { get; set; }
        public int errors { get; set; }
        public string message { get; set; }
    }
}
