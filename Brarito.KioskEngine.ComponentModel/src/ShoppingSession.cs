using System;
namespace Brarito.KioskEngine.ComponentModel
{
    public enum ShoppingSessionEventType
    {
        Other,
        ShoppingCartCommit
    }

    public enum ShoppingCartType
    {
        Brarito,
        Offline,
        Subscription
    }

    public interface IShoppingCart
    {
        void SetEmail(string email);
        void SetPostalCode(string postalCode);
        void SetType(ShoppingCartType type);

        string Email { get; }
        string PostalCode { get; }
        ShoppingCartType Type { get; }
        long ReferenceNumber { get; }
        void SetReferenceNumber(long referenceNumber);

        /// <summary>
        /// The variable authorization of the cart: whether the customer accepted the hold, its rule and amount.
        /// </summary>
        bool AuthAcceptFlag { get; }
        int AuthRuleId { get; }
        decimal AuthAmount { get; }
        bool SkipAuthRule { get; }
        void SetVariableAuthValues(bool authAcceptFlag, int authRuleId, decimal authAmount, bool skipAuthRule);

        bool PlayPassPromptAccepted { get; set; }
        int PlayPassPointsEarned { get; set; }

        /// <summary>
        /// Named values the checkout keeps with the cart (e.g. "EarlyIdIndicator"); null when not set.
        /// </summary>
        string GetPropertyBagEntry(string name);
        void SetPropertyBagEntry(string name, string value);

        /// <summary>
        /// The named values as the merchant services' messages carry them.
        /// </summary>
        System.Collections.Generic.IDictionary<string, string> PropertyBag { get; }

        /// <summary>
        /// Whether the customer pays with credits, and whether the card is on the block list (the merchant
        /// services' messages).
        /// </summary>
        bool UseCredits { get; set; }
        bool Blocklisted { get; set; }
    }

    public enum ShoppingSessionStatus
    {
        Open,
        WaitingReconcile,
        Complete,
        Abandoned
    }

    public interface IShoppingSession
    {
        Guid Id { get; }
        string StoreNumber { get; }
        IShoppingCart ShoppingCart { get; }

        /// <summary>
        /// Records the cart as committed (the customer's transaction is done), with the reason.
        /// </summary>
        void Commit(string reason);
        void AddEvent(ShoppingSessionEventType type, string description);
        ShoppingSessionStatus Status { get; }

        /// <summary>
        /// Marks a session that ends without a completed transaction, with the reason.
        /// </summary>
        void Abandon(string reason);
        void End();
    }

    public interface IShoppingSessionService
    {
        /// <summary>
        /// Starts a session under sessionId, or under a new id when it is null; returns the id.
        /// </summary>
        string StartNewSession(string storeNumber, string sessionId);
        IShoppingSession GetSession(string sessionId);
        void SetCurrentSession(string sessionId);
        IShoppingSession GetCurrentSession();

        /// <summary>
        /// Starts a new session for a customer's first touch: false while the current session is still open.
        /// </summary>
        bool StartUserInteraction();
    }
}
