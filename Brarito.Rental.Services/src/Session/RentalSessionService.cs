/*
 * Returns Session.Instance as the current session; every call hands back whatever that static
 * member holds.
 */
using Brarito.Rental.Model.Session;

namespace Brarito.Rental.Services.Session
{
  public class RentalSessionService : IRentalSessionService
  {
    public ISession GetCurrentSession()
    {
      return Brarito.Rental.Services.Session.Session.Instance;
    }
  }
}
