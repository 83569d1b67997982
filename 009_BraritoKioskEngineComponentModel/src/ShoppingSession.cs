namespace Brarito.KioskEngine.ComponentModel
{
    public enum ShoppingSessionEventType
    {
        Other
    }

    public enum ShoppingCartType
    {
        Brarito
    }

    public interface IShoppingCart
    {
        void SetEmail(string email);
        void SetPostalCode(string postalCode);
        void SetType(ShoppingCartType type);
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
        IShoppingCart ShoppingCart { get; }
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
    }
}
