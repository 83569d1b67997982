namespace Brarito.Rental.Model.Session
{
	/// <summary>
	/// The rental session as the kiosk services proxy holds it; ISession is the full contract.
	/// </summary>
	public interface IRentalSession
	{
	}
}
