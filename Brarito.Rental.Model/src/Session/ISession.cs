/*
 * Declares the per-session state the rental flows share. It covers the kiosk session id; browse,
 * help, personalization, promo-offer and user state; card track data, read attempts and fallback
 * tracking; the actions that started the session; preauthorization and transaction data; and flags
 * for the current flow.
 */
using System;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Transaction;

namespace Brarito.Rental.Model.Session
{
	public interface ISession : IRentalSession
	{
		Guid KioskSessionId { get; set; }
		IBrowseState BrowseState { get; set; }
		IHelpState HelpState { get; set; }
		IPersonalizationSession PersonalizationSession { get; set; }
		IEmailConfirmResult EmailConfirmResult { get; set; }
		IUserInfo UserInfo { get; set; }
		IPromoOfferState PromoOfferState { get; set; }
		/// <summary>
		/// Get-only here, unlike the settable CustomerProfileNumber on IUserInfo, so it cannot be
		/// set through the session.
		/// </summary>
		string CustomerProfileNumber { get; }
		ITrackData TrackData { get; set; }
		void ClearTrackData();
		List<IReservation> ValidatedReservations { get; set; }
		ICardReadAttemptCollection CardReadAttemptCollection { get; }
		bool LastCardReadAuthorizeSuccess { get; }
		bool LastCardReadAttemptSuccess { get; }
		int CardReadTechnicalFallbackCount { get; set; }
		FallbackType? LastFallbackType { get; set; }
		bool HasReceivedUserInteraction { get; }
		bool HasReceivedUserInteractionThatStartsTimedSession { get; }
		string SessionStartTriggerAction { get; set; }
		/// <summary>
		/// Get-only, so callers change the list the session holds rather than replacing it.
		/// </summary>
		ISessionStartTriggerActionList SessionStartTriggerActions { get; }
		bool WaitingForCardReaderConnection { get; set; }
		IPreauthorizeResult PreauthorizeResult { get; set; }
		ITransactionData TransactionData { get; set; }
		TimeSpan RentalReturnTime { get; set; }
		bool IsInZeroTouchMode { get; set; }
		bool IsVendProcessStarted { get; set; }
		bool IsInReservationFlow { get; set; }
		bool IsInAddProductFlow { get; set; }
	}
}
