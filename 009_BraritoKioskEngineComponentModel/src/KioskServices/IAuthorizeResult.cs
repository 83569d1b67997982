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
        string ConfirmationStatus { get; }
        string StoreNumber { get; }
        bool IsOnline { get; }
        bool StandAlone { get; }
        string ServerName { get; }
        string ReferenceNumber { get; }
        string Email { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        bool HasProfile { get; set; }
        bool IsRBI { get; }
        string AccountNumber { get; }
        string CustomerProfileNumber { get; }
        bool GiftCardExists { get; }
        decimal GiftCardBalance { get; }
        int GiftCardMaxDiscs { get; }
        int GiftCardMaxGames { get; }
        bool KioskTransactionSuccess { get; }
        bool SubscriptionTransactionSuccess { get; }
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
        bool PromptRequired { get; }
        int AuthDays { get; }
        int AuthRuleId { get; }
        decimal AuthAmount { get; }
        bool SkipAuthRule { get; }
    }
}
