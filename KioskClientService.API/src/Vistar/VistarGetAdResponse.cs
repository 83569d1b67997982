/*
 * Wraps the list of ads in a Vistar ad reply.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Vistar
{
    public class VistarGetAdResponse
    {
        public List<VistarAdvertisement> advertisement { get; set; }
    }
}
