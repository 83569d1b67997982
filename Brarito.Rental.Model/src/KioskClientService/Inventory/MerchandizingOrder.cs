using System.Runtime.Serialization;

namespace Brarito.Rental.Model.KioskClientService.Inventory
{
    public class MerchandizingOrder
    {
        public int KioskId { get; set; }

        public MerchandizingOrderType MerchandizingOrderType { get; set; }

        public long TitleId { get; set; }

        public int UnitCount { get; set; }
    }

    /// <summary>
    /// The kiosk client service sends the order type by its own names; each member carries the
    /// name it arrives as.
    /// </summary>
    public enum MerchandizingOrderType
    {
        [EnumMember(Value = "RebalancingExtract")]
        RebalanceOut = 1,
        [EnumMember(Value = "Fill")]
        RebalanceIn = 2,
        [EnumMember(Value = "ThinningExtract")]
        Thin = 3
    }
}
