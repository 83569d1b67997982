using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.Model.Profile
{
	/// <summary>
	/// The engine API's answer to a request for the product ids of the kiosk.
	/// </summary>
	public class GetKioskProductIdsResponse : ApiServiceBaseResponse<List<long>>
	{
	}
}
