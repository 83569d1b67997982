using System;

namespace Brarito.KioskEngine.ComponentModel.KioskServices
{
    /// <summary>
    /// The answer of a card authorization for a rental session: whether it went through, online or
    /// stand-alone, and the customer and gift card the card belongs to.
    /// </summary>
    public interface IAuthorizeResult
    {
        bool Success { get; }
        Guid SessionId { get; }
        bool IsOnline { get; }
        bool StandAlone { get; }
        string ServerName { get; }
        long ReferenceNumber { get; }
        string Email { get; }
        string FirstName { get; }
        string LastName { get; }
        bool HasProfile { get; }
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
    /// The answer of a pre-authorization: whether the customer must confirm the hold, and for how
    /// many days.
    /// </summary>
    public interface IPreauthorizeResult
    {
        Guid SessionId { get; }
        bool PromptRequired { get; }
        int AuthDays { get; }
    }
}
