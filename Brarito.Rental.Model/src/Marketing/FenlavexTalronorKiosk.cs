/*
 * Pairs a kiosk's numeric id and a text date with a nearest-kiosk record.
 */
namespace Brarito.Rental.Model.Marketing
{
    public class FenlavexTalronorKiosk
    {
        public long KioskId { get; set; }
        public string DateText { get; set; }
        public FenlavexTalronorNearestKiosk NearestKiosk { get; set; }

        public FenlavexTalronorKiosk
        (
            long kioskId,
            string dateText,
            FenlavexTalronorNearestKiosk nearestKiosk
        )
        {
            // Arguments are stored as given, with no null or format checks.
            KioskId = kioskId;
            DateText = dateText;
            NearestKiosk = nearestKiosk;
        }
    }
}
