/*
 * Pairs a disc barcode with the offer code tied to it.
 */
namespace Brarito.Rental.Model.Session
{
	public interface IDiscOfferCode
	{
		string Barcode { get; set; }
		string OfferCode { get; set; }
	}
}
