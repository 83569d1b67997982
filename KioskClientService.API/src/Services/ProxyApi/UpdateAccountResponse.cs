/*
 * Holds the account update reply. CopyFromApiResponse fills it from an APIResponse wrapper, and
 * Scrub serializes chosen fields with the profile number, phone and temporary password replaced.
 */
using KioskClientService.API.App;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace KioskClientService.API.Services.ProxyApi
{
	public class UpdateAccountResponse : ApiBaseResponse
	{
		public Guid MessageId { get; set; }
		public long KioskId { get; set; }
		public string CustomerProfileNumber { get; set; }
		public string MobilePhoneNumber { get; set; }

		public string TempPassword { get; set; }

		public void CopyFromApiResponse(APIResponse<UpdateAccountResponse> source)
		{
			// Without a wrapper, the status becomes 500 and Error becomes its enum name,
			// InternalServerError.
			if (source == null)
			{
				StatusCode = HttpStatusCode.InternalServerError;
				Error = StatusCode.ToString();
				return;
			}
			StatusCode = source.StatusCode;
			// A wrapper without a body keeps its status and uses the status name as Error, so 404
			// gives NotFound. MessageId and KioskId are never copied.
			if (source.Response == null)
			{
				Error = StatusCode.ToString();
				return;
			}

			CustomerProfileNumber = source.Response.CustomerProfileNumber;
			MobilePhoneNumber = source.Response.MobilePhoneNumber;
			TempPassword = source.Response.TempPassword;
			Error = source.Response.Error;
		}

		public override object Scrub()
		{
			// Only this anonymous copy holds replaced values, so the instance itself is unchanged.
			var tempObj = new
			{
				StatusCode,
				Error,
				MessageId,
				KioskId,
				CustomerProfileNumber = ObfuscationHelper.ObfuscateNumericData(CustomerProfileNumber, 1, 1),
				MobilePhoneNumber = ObfuscationHelper.ObfuscateNumericData(MobilePhoneNumber, 1, 1),
				TempPassword = ObfuscationHelper.ObfuscateStringData(TempPassword, 1, 1)
			};

			return tempObj.ToJsonIndented();

		}
	}
}
