namespace Brarito.Rental.Model
{
    /// <summary>
    /// Where a card is read: on the start view (zero touch) or on the swipe view of a flow.
    /// </summary>
    public enum SwipeViewType
    {
        Start,
        ZeroTouch,
        Cart,
        MobilePerksPassLogin
    }
}
