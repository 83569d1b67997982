/*
 * ILuaKeyValue record carrying a version string in VersionValue beside Key and Value.
 */
namespace Brarito.Rental.Model.Profile
{
    public class ProfileVersion : ILuaKeyValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public string VersionValue { get; set; }
    }
}
