/*
 * SendEmailConfirm answers through a SendEmailConfirmCallback and KioskOptIn through a
 * RemoteServiceCallback, so both calls return before their results arrive.
 */
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel.KioskServices;

namespace Brarito.Rental.Model.Personalization
{
	/// <summary>
	/// E-mail confirmation and marketing opt-ins. The properties hold the answer of the last
	/// confirmation.
	/// </summary>
	public interface IMarketingServices
	{
		bool LiveCall { get; set; }
		bool SimulateCommunicationsFailure { get; set; }
		ConfirmationStatus ConfirmationStatusCode { get; set; }
		string CustomerProfileNumber { get; set; }
		string MobilePhoneNumber { get; set; }
		bool? EmailVerified { get; set; }
		bool PromptForPerks { get; set; }
		bool PromptForEarlyId { get; set; }
		bool TextClubEnabled { get; set; }
		/// <summary>
		/// The IEmailConfirmResult passed to completeCallback carries the same fields as the
		/// properties above.
		/// </summary>
		void SendEmailConfirm(long kioskId, string emailAddress, string accountNumber, SendEmailConfirmCallback completeCallback);
		/// <summary>
		/// callback defaults to null, so callers may send opt-ins without waiting for an answer.
		/// </summary>
		void KioskOptIn(long kioskId, List<IOptInItem> optInItems, RemoteServiceCallback callback = null);
		/// <summary>
		/// Creates the opt-in items that go into the list passed to KioskOptIn.
		/// </summary>
		IOptInItem NewOptInItem();
	}
}
