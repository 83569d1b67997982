using System.Collections.Generic;
using Brarito.Rental.Model.KioskClientService.Product;

namespace Brarito.Rental.Services.KioskClientService.Product
{
    /// <summary>
    /// TitleIds starts empty so callers can add ids without creating the list first.
    /// </summary>
    public class ProductByTitleIdsRequest : IProductByTitleIdsRequest
    {
        #region Implementation of IProductByTitleIdsRequest

        /// <summary>
        /// Gets/Sets List of title ids that are being requested from this web service with kiosk title data.
        /// </summary>
        public List<long> TitleIds { get; set; } = new List<long>();

        #endregion
    }
}
