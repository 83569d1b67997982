/*
 * Engine API envelope whose Content is a list of product ids.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Services.KioskEngineApi
{
	public class GetKioskProductIdsResponse : ApiServiceBaseResponse<List<long>>
	{
	}
}
