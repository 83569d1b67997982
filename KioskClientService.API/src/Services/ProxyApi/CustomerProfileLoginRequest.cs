/*
 * Carries a customer's kiosk login details, either email and password or phone and pin, and
 * produces a scrubbed JSON copy of them. Scrub round-trips the request through JSON, so ScrubData
 * changes only that copy and this instance keeps its credentials.
 */
using KioskClientService.API.App;
using Newtonsoft.Json;
using System;

namespace KioskClientService.API.Services.ProxyApi
{
	public class CustomerProfileLoginRequest : IMessageScrub
	{
		public Guid MessageId { get; set; }
		public long KioskId { get; set; }
		public string ActivityId { get; set; }
		public string EmailAddress { get; set; }
		public string Password { get; set; }
		public string PhoneNumber { get; set; }
		public bool IsEncrypted { get; set; }
		public string Pin { get; set; }
		public string CustomerProfileNumber { get; set; }
		public string LanguageCode { get; set; }
		public object Scrub()
		{
			try
			{
				CustomerProfileLoginRequest obj = JsonConvert.DeserializeObject<CustomerProfileLoginRequest>(this.ToJson());
				obj?.ScrubData();
				return obj?.ToJsonIndented();
			}
			catch (Exception ex)
			{
				return $"Exception in CustomerProfileLoginRequest.Scrub: {ex}";
			}
		}

		/// <summary>
		/// Replaces the email, password, phone and pin on whichever instance it runs on. KioskId,
		/// CustomerProfileNumber and the other fields are left as they are, so calling it directly
		/// alters this request.
		/// </summary>
		public void ScrubData()
		{
			EmailAddress = ObfuscationHelper.ObfuscateStringData(EmailAddress, 1, 0);
			Password = ObfuscationHelper.ObfuscateStringData(Password, 1, 0);
			PhoneNumber = ObfuscationHelper.ObfuscateNumericData(PhoneNumber, 1, 0);
			Pin = ObfuscationHelper.ObfuscateNumericData(Pin, 1, 0);
		}
	}

}
