using System;

namespace Brarito.Rental.Model.KioskProduct
{
	public interface ISubscriptionProduct : IKioskProduct
	{
		string SubscriptionId { get; set; }
		SubscriptionType SubscriptionType { get; set; }
		Decimal Price { get; set; }
		Decimal TaxRate { get; set; }
	}
}
