namespace Brarito.UpdateManager.ComponentModel
{
    /// <summary>
    /// The state of the subscription host that publishes the DVD data flat files.
    /// </summary>
    public enum SubscriptionState
    {
        Unknown,
        Idle,
        Publishing
    }
}
