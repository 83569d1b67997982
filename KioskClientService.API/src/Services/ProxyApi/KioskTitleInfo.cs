/*
 * Identifies one recommended title by id and type, with optional tag strings.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProxyApi
{
    public class KioskTitleInfo
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public List<string> Tags { get; set; }
    }
}
