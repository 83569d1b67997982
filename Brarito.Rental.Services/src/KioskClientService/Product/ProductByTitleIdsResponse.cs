using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model.KioskClientService.Product;
using Brarito.Rental.Services.App;

namespace Brarito.Rental.Services.KioskClientService.Product
{
    using Product = Brarito.Rental.Model.KioskClientService.Product.Product;

    /// <summary>
    /// Products starts as an empty list so callers can enumerate it even when the call failed.
    /// </summary>
    public class ProductByTitleIdsResponse : ApiBaseResponse, IProductByTitleIdsResponse
    {
        #region Implementation of IProductByTitleIdsResponse

        /// <summary>
        /// Gets/Sets List of <see cref="IProduct"/> instances that were created from API response.
        /// </summary>
        public List<Product> Products { get; set; } = new List<Product>();

        #endregion
    }
}
