using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskProduct
{
	/// <summary>
	/// One title with all its formats: KioskProducts holds a product per format.
	/// </summary>
	public interface ITitleRollupProduct : IKioskProduct
	{
		long ProductGroupId { get; }
		long TitleRollupProductGroupId { get; }
		List<ITitleProduct> KioskProducts { get; }
		bool IsBraritoPlusEligible { get; }
		bool IsEmptyCase { get; }
		bool IsRentableAndInStock { get; }
		bool IsSellableAndInStock { get; }
	}
}
