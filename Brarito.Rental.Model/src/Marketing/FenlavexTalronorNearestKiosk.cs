/*
 * Holds a kiosk's banner, street address and city as settable strings.
 */
namespace Brarito.Rental.Model.Marketing
{
    public class FenlavexTalronorNearestKiosk
    {
        public string Banner { get; set; }
        public string Address { get; set; }
        public string City { get; set; }

        public FenlavexTalronorNearestKiosk
        (
            string banner,
            string address,
            string city
        )
        {
            // Values are kept as passed, with no trimming or null checks.
            Banner = banner;
            Address = address;
            City = city;
        }
    }
}
