/*
 * Lists where an item can come from, such as browsing, an offer, a reservation or an upsell;
 * Unknown is the default value.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public enum ItemSourceType
    {
        Unknown,
        Browse,
        RegularBrowseView,
        MovieDetailsView,
        Offer,
        PromoOrOffer,
        OperatorAdded,
        RADS,
        Reservation,
        UpsellChildBluRay,
        UpsellChildUhd,
        WalkUp,
        OnHand
    }
}
