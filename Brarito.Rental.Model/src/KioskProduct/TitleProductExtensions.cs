using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Model.KioskProduct
{
	public static class TitleProductExtensions
	{
		/// <summary>
		/// True when the product's id is one of the given product ids.
		/// </summary>
		public static bool HasTitle(this ITitleProduct titleProduct, IEnumerable<long> productIds)
		{
			return productIds.Contains(titleProduct.ProductId);
		}
	}
}
