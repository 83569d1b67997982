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

    public static class SwipeViewTypeExtensions
    {
        /// <summary>
        /// A card read on the start view picks up the card's reservations.
        /// </summary>
        public static bool IsReservation(this SwipeViewType swipeType)
        {
            return swipeType == SwipeViewType.Start || swipeType == SwipeViewType.ZeroTouch;
        }
    }
}
