/*
 * ILuaKeyValue record holding a vendor's id and name beside Key and Value.
 */
namespace Brarito.Rental.Model.Profile
{
    public class Vendor : ILuaKeyValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public long VendorId { get; set; }
        public string VendorName { get; set; }
    }
}
