namespace Brarito.Rental.Model.Personalization
{
	public enum OptInConfirmationStatus
	{
		Unknown,
		Confirmed,
		No,
		NotConfirmed,
		YES
	}
}
