namespace Brarito.Rental.Model.KioskProduct
{
	/// <summary>
	/// Anything the kiosk offers: a title, a title rollup, a collection or a subscription.
	/// </summary>
	public interface IKioskProduct
	{
		KioskProductType KioskProductType { get; set; }
		string ProductName { get; set; }
	}
}
