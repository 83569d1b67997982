/*
 * Carries the Vistar proof-of-play URL to be called.
 */
namespace KioskClientService.API.Vistar
{
    public class VistarProofOfPlayRequest
    {
        public string ProofOfPlayUrl { get; set; }
    }
}
