using Brarito.Rental.Model.Personalization;
using System.Collections.Generic;

namespace Brarito.Rental.Services.KioskClientService.Loyalty
{
    /// <summary>
    /// Error body shape returned by the Personalization API.
    /// </summary>
    internal sealed class PersonalizationResponseError
    {
        /// <summary>
        /// Error status code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Descriptive text associated with the status code
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Additional details about the error
        /// </summary>
        public List<string> Details { get; set; }

        /// <summary>
        /// Exception info
        /// </summary>
        public string Exception { get; set; }
    }
}
