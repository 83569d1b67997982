/*
 * Defines the message and result shapes exchanged with the kiosk client service for returns,
 * reservations, card authorization, pickup and reconciliation. Request types built on MessageBase
 * carry card, cart and customer data. Several of them override Scrub to produce a log-ready JSON
 * string from a copy whose sensitive fields ScrubData has cleared or replaced. The copy comes from
 * serializing and then deserializing the object, so Scrub leaves the instance being sent
 * untouched. CreditCard.ScrubData is the shared step that every card-bearing request calls.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using DeviceService.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.ComponentModel.Specialized;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Products;
using Brarito.Rental.Model.KioskClientService.Transactions;
using Brarito.Rental.Model.Transactions;
using Brarito.Rental.Services.App;
using BaseResponse = Brarito.Rental.Model.BaseResponse;
using Brarito.Rental.Services.Session;

namespace Brarito.Rental.Services.KioskClientService.Transactions
{
	#region Return
	public class CancelReservationRequest : MessageBase
	{
		public long ReferenceNumber { get; set; }
		public string ReasonCode { get; set; }
	}

	public class ExpireReservationRequest : MessageBase
	{
		public long ReferenceNumber { get; set; }
	}

	public class ExpireReservationResponse : BaseResponse, IExpireReservationResult
	{

	}

	public class ReturnPromoCheckResponse : ApiBaseResponse
    {
		public ReturnVisitPromo Promotion { get; set; }

        public bool IsLastDisc { get; set; }
    }

	public class CancelReservationResponse : BaseResponse, ICancelReservationResult
	{
	}

	public class ReturnResult : BaseResponse, IReturnResult, IMessageScrub
	{
		public DateTime? AdjustedReturnDate { get; set; }

		/// <summary>
		/// This is null when Errors is null or empty, because a null Count compares false with 0;
		/// otherwise it is the first error's Code.
		/// </summary>
		public string ErrorCode => Errors?.Count > 0 ? Errors[0].Code : null;

		/// <summary>
		/// Returns the object itself with no fields altered, unlike the request types that scrub a
		/// copy.
		/// </summary>
		public object Scrub()
		{
			return this;
		}
	}
	#endregion

	#region Credit Card
	public class BaseAuthorizeRequest : MessageBase
	{
		public DateTime TransactionDate { get; set; }
		public CreditCard CreditCard { get; set; }
		public MessageShoppingCart ShoppingCart { get; set; }
		public string CustomerProfileNumber { get; set; }

		/// <summary>
		/// The base message scrub runs first and the card second; a null card is skipped.
		/// </summary>
		public override void ScrubData()
		{
			base.ScrubData();

			if (CreditCard != null)
				CreditCard.ScrubData();
		}
	}
	public class AuthorizeRequest : BaseAuthorizeRequest
	{
		public bool? AuthAcceptFlag { get; set; }
		public int? AuthRuleId { get; set; }
		public decimal? AuthAmount { get; set; }
		public bool? SkipAuthRule { get; set; }

		public override object Scrub()
		{
			try
			{
				// The JSON round trip yields a separate AuthorizeRequest, so ScrubData below
				// changes only the copy and not the request being sent.
				var ar = JsonConvert.DeserializeObject<AuthorizeRequest>(JsonConvert.SerializeObject(this));

				ar?.ScrubData();

				return JsonConvert.SerializeObject(ar, Formatting.Indented);
			}
			catch (System.Exception ex)
			{
				// don't throw back all up due to scrub errors, just send a string
				return $"Exception in AuthorizeResult.Scrub: {ex}";
			}
		}

		public override void ScrubData()
		{
			base.ScrubData();
		}
	}

	public class ResvAuthRequest : AuthorizeRequest
	{
		public string ReferenceNumber { get; set; }
	}
	public class GiftCardSummary
	{
		public bool Exists { get; set; }
		public GiftCardStatus Status { get; set; }
		public decimal Balance { get; set; }
		public int MaxDiscs { get; set; }
		public int MaxGames { get; set; }
		/// <summary>
		/// A new summary reports Exists as true until something sets it otherwise.
		/// </summary>
		public GiftCardSummary()
		{
			Exists = true;
		}
	}
	public class GCAuthResult : AuthorizeResult
	{
		public GiftCardSummary GiftCardSummary { get; set; }

		/// <summary>
		/// The summary is created up front, so GiftCardSummary is non-null on a fresh result.
		/// </summary>
		public GCAuthResult()
		{
			GiftCardSummary = new GiftCardSummary();
		}
	}
	#endregion

	public class PickupAuthRequest : AuthorizeRequest
	{
		public long ReferenceNumber { get; set; }
		public bool CartWasModified { get; set; }
	}

	#region Pickup
	internal class PickupValidationRequest : MessageBase
	{
		public CreditCard CreditCard { get; set; }
		public List<long> ReferenceNumbers { get; set; }
		public override void ScrubData()
		{
			base.ScrubData();
			CreditCard?.ScrubData();
		}

		/// <summary>
		/// Starts with an empty list so reference numbers can be added without a null check.
		/// </summary>
		public PickupValidationRequest()
		{
			ReferenceNumbers = new List<long>();
		}
	}
	/// <summary>
	/// Holds the pickup validation outcome with the entity list typed by interface;
	/// DeserializablePickupValidationResult is its concrete twin.
	/// </summary>
	public class PickupValidationResult : BaseResponse, IPickupValidationResult
	{
		public string CustomerProfileNumber { get; set; }
		public string AccountNumber { get; set; }
		public List<long> ReferenceNumbers { get; set; }
		public List<long> CancelledReservations { get; set; }
		public List<long> ValidReservations { get; set; }
		public bool AllowRop { get; set; }
		public List<ITransactionEntity> TransactionEntities { get; set; }
		public string Response { get; set; }
		public bool IsOnline { get; set; }
		public bool IsStandalone { get; set; }
		public string CancelReason { get; set; }
	}

	public class TransactionEntity : ITransactionEntity
	{
		public long TransactionEntityId { get; set; }
		public long TransactionId { get; set; }
		public long? DiscId { get; set; }
		public string Name { get; set; }
		public string Value { get; set; }
		public DateTime? LastUpdate { get; set; }
		public long? TitleId { get; set; }
	}

	/// <summary>
	/// Mirrors PickupValidationResult field for field, except that TransactionEntities holds
	/// concrete TransactionEntity items. Json.NET can instantiate those, whereas it cannot create
	/// ITransactionEntity items without extra type handling.
	/// </summary>
	public class DeserializablePickupValidationResult : BaseResponse
	{
		public string CustomerProfileNumber { get; set; }
		public string AccountNumber { get; set; }
		public List<long> ReferenceNumbers { get; set; }
		public List<long> CancelledReservations { get; set; }
		public List<long> ValidReservations { get; set; }
		public bool AllowRop { get; set; }
		public List<TransactionEntity> TransactionEntities { get; set; }
		public string Response { get; set; }
		public bool IsOnline { get; set; }
		public bool IsStandalone { get; set; }
		public string CancelReason { get; set; }
	}
	#endregion

	#region Reconcile
	internal class ReconcileRequest : MessageBase
	{
		public long? ReferenceNumber { get; set; }
		public bool Blocklisted { get; set; }
		public string Email { get; set; }
		public DateTimeOffset? TransactionDate { get; set; }
		public CreditCard CreditCard { get; set; }
		public long? ParentTransactionId { get; set; }
		public MessageShoppingCart ShoppingCart { get; set; }
		public bool IsOffline { get; set; }
		public bool PlayPassPromptAccepted { get; set; }
		public int PlayPassPointsEarned { get; set; }
		public string CustomerProfileNumber { get; set; }
		public string UtcOffset { get; set; }
		public List<DiscOfferCode> DiscOfferCodes { get; set; }
		public bool IsEarlyId { get; set; }
		public bool IsEarlyIdApple { get; set; }
		public bool IsEarlyIdGoogle { get; set; }

		public RedeemedOffer RedeemedCustomerOffer { get; set; }

		public override object Scrub()
		{
			try
			{
				// Follows the same copy-then-scrub steps as AuthorizeRequest.Scrub. Any failure in
				// copying, scrubbing or serializing returns the exception text instead of
				// throwing.
				var rr = JsonConvert.DeserializeObject<ReconcileRequest>(JsonConvert.SerializeObject(this));

				rr?.ScrubData();

				return JsonConvert.SerializeObject(rr, Formatting.Indented);
			}
			catch (System.Exception ex)
			{
				return $"Exception in ReconcileRequest.Scrub: {ex}";
			}
		}

		public override void ScrubData()
		{
			base.ScrubData();

			// The email is replaced with what the located service returns before the card is
			// scrubbed.
			var ofs = ServiceLocator.Instance.GetService<IObfuscationService>();
			Email = ofs.ObfuscateStringData(Email, 1);
			CreditCard?.ScrubData();
		}
	}


	public class RedeemedOffer
	{
		public long OfferId { get; set; }

		public long? CampaignId { get; set; }
		public long? StoredOfferId { get; set; }
	}

	public class ReconcileResult : BaseResponse, IReconcileResult, IMessageScrub
	{
		public string CustomerProfileNumber { get; set; }

		public object Scrub()
		{
			try
			{
				// Serializes the result as it is; nothing is removed before logging.
				return JsonConvert.SerializeObject(this, Formatting.Indented);
			}
			catch (System.Exception ex)
			{
				// don't throw back all up due to scrub errors, just send a string
				return $"Exception in ReconcileResult.Scrub: {ex}";
			}
		}
	}
	#endregion

	/// <summary>
	/// Carries a reservation pickup: the reference number, card, cart and customer details, plus
	/// the pickup time. Its ScrubData treats the same fields as ReconcileRequest does: the email
	/// and the card.
	/// </summary>
	public class ReservationPickupRequest : MessageBase
	{
		public long? ReferenceNumber { get; set; }
		public bool Blocklisted { get; set; }
		public string Email { get; set; }
		public CreditCard CreditCard { get; set; }
		public MessageShoppingCart ShoppingCart { get; set; }
		public string CustomerProfileNumber { get; set; }
		public bool CartWasModified { get; set; }
		public bool IsEarlyId { get; set; }
		public bool IsEarlyIdApple { get; set; }
		public bool IsEarlyIdGoogle { get; set; }

		public RedeemedOffer RedeemedCustomerOffer { get; set; }

		public DateTime PickupDateTime { get; set; }

		public override object Scrub()
		{
			try
			{
				var rr = JsonConvert.DeserializeObject<ReconcileRequest>(JsonConvert.SerializeObject(this));

				rr?.ScrubData();

				return JsonConvert.SerializeObject(rr, Formatting.Indented);
			}
			catch (System.Exception ex)
			{
				return $"Exception in ReconcileRequest.Scrub: {ex}";
			}
		}

		public override void ScrubData()
		{
			base.ScrubData();

			var ofs = ServiceLocator.Instance.GetService<IObfuscationService>();
			Email = ofs.ObfuscateStringData(Email, 1);
			CreditCard?.ScrubData();
		}
	}

	/// <summary>
	/// Card details sent with authorization, pickup and reconciliation requests.
	/// </summary>
	public class CreditCard
	{
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Number { get; set; }
		public string PostalCode { get; set; }
		public string ExpirationMonth { get; set; }
		public string ExpirationYear { get; set; }
		public int? KeyId { get; set; }
		public string CardId { get; set; }
		public byte CardType { get; set; }
		public string Track2 { get; set; }
		public bool IsEncrypted { get; set; }
		public string BIN { get; set; }
		public string LastFour { get; set; }
		public string KSN { get; set; }
		public string ICEncryptedData { get; set; }
		public string ReaderSerialNumber { get; set; }
		public CardSourceTypeEnum? CardSourceType { get; set; }
		public bool EmvEnabledTerminal { get; set; }
		public bool ContactlessEnabled { get; set; }
		public byte? FallbackType { get; set; }
		/// <summary>
		/// This is true for any FallbackType value, including 0; only a null value means no
		/// fallback.
		/// </summary>
		public bool IsTechnicalFallback => FallbackType != null;
		public IDictionary<string, string> EmvTags { get; set; }

		public void ScrubData()
		{
			// CardId, Track2 and Number are dropped outright rather than transformed.
			CardId = null;
			Track2 = null;
			Number = null;

			// Each of the ten fields below becomes whatever the located service returns. If no
			// service is registered, the null-conditional calls set all ten to null. EmvTags,
			// KeyId, CardType and the flags are left as they were.
			var ofService = ServiceLocator.Instance.GetService<IObfuscationService>();
			FirstName = ofService?.ObfuscateStringData(FirstName, 1);
			LastName = ofService?.ObfuscateStringData(LastName, 2);
			BIN = ofService?.ObfuscateNumericData(BIN, 0);
			KSN = ofService?.ObfuscateNumericData(KSN, 0);
			ICEncryptedData = ofService?.ObfuscateStringData(ICEncryptedData, 0);
			ReaderSerialNumber = ofService?.ObfuscateStringData(ReaderSerialNumber, 0);
			LastFour = ofService?.ObfuscateNumericData(LastFour, 0, 1);
			PostalCode = ofService?.ObfuscateNumericData(PostalCode,0, 1);
			ExpirationMonth = ofService?.ObfuscateNumericData(ExpirationMonth, 0);
			ExpirationYear = ofService?.ObfuscateNumericData(ExpirationYear, 0);
		}
	}
}
