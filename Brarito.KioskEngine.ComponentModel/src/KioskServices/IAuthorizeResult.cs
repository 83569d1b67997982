using System;

namespace Brarito.KioskEngine.ComponentModel.KioskServices
{
    /// <summary>
    /// The answer of a card authorization for a rental session: whether it went through, online or
    /// stand-alone, and the customer and gift card the card belongs to.
    /// </summary>
    public interface IAuthorizeResult
    {
        bool Success { get; set; }
        Guid SessionId { get; }
        AuthorizeType AuthorizeType { get; }

        /// <summary>
        /// The text the checkout shows or matches for the outcome (approved, declined, the server's message).
        /// </summary>
        string Response { get; set; }

        /// <summary>
        /// The customer's marketing confirmation status, as its name.
        /// </summary>
        string ConfirmationStatus { get; set; }
        string StoreNumber { get; set; }
        bool IsOnline { get; set; }
        bool StandAlone { get; set; }
        string ServerName { get; set; }
        string ReferenceNumber { get; set; }
        string Email { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        bool HasProfile { get; set; }
        bool IsRBI { get; set; }
        string AccountNumber { get; set; }
        string CustomerProfileNumber { get; set; }
        bool GiftCardExists { get; set; }
        GiftCardStatus GiftCardStatus { get; set; }
        decimal GiftCardBalance { get; set; }
        int GiftCardMaxDiscs { get; set; }
        int GiftCardMaxGames { get; set; }
        bool KioskTransactionSuccess { get; set; }
        bool SubscriptionTransactionSuccess { get; set; }
    }

    /// <summary>
    /// The kind of an authorization: the card (credit, gift card) and the call that makes it.
    /// </summary>
    public enum AuthorizeType
    {
        Authorize,
        AuthorizeCredit,
        CreditCard,
        GCAuthorize,
        GiftCardAuthorize
    }

    public enum GiftCardStatus
    {
        DoesNotExist,
        Registered,
        Active
    }

    /// <summary>
    /// The answer of a pre-authorization: whether the customer must confirm the hold, and for how
    /// many days.
    /// </summary>
    public interface IPreauthorizeResult
    {
        Guid SessionId { get; }
        bool IsOnline { get; set; }
        bool PromptRequired { get; set; }
        int AuthDays { get; set; }
        int AuthRuleId { get; set; }
        decimal AuthAmount { get; set; }
        bool SkipAuthRule { get; set; }
        bool StandAlone { get; set; }
        string ServerName { get; set; }
    }
}
