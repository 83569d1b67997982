using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.Session
{
	public interface IRentalSessionService
	{
		ISession GetCurrentSession();
	}
}
