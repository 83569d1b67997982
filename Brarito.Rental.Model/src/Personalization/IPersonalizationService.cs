/*
 * Selects or clears a promo, and updates an account; UpdateAccount reports its result through
 * resultCallback and takes the PIN as a SecureString.
 */
using System;
using System.Security;

namespace Brarito.Rental.Model.Personalization
{
	public interface IPersonalizationService
	{
		bool IsEarlyIdEnabled { get; }
		bool IsLoyaltyEnabled { get; }
		void SetSelectedPromo(string promoCode);
		void ClearSelectedPromo();
		/// <summary>
		/// When callers omit them, queued is false and source is NonEarlyId.
		/// </summary>
		void UpdateAccount(string customerProfileNumber, string emailAddress, string phoneNumber, SecureString pin, bool punchcardOptIn, bool textClubOptIn, Action<IUpdateAccountResult> resultCallback, bool queued = false, AccountSourceType source = AccountSourceType.NonEarlyId);
	}
}
