using System;

namespace Brarito.Rental.Model.KioskProduct
{
	public interface ISubscriptionProduct : IKioskProduct
	{
		string SubscriptionId { get; set; }

		/// <summary>
		/// 0 when the other product is the same subscription.
		/// </summary>
		int CompareTo(ISubscriptionProduct subscriptionProduct);
		SubscriptionType SubscriptionType { get; set; }
		Decimal Price { get; set; }
		Decimal TaxRate { get; set; }
	}
}
