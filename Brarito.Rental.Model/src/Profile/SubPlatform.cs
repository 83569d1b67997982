/*
 * Sub-platform by id and name, kept in the SubPlatforms table of the profile data.
 */
namespace Brarito.Rental.Model.Profile
{
	public class SubPlatform : ILuaKeyValue
	{
		public string Key { get; set; }
		public string Value { get; set; }
		public long SubPlatformId { get; set; }
		public string SubPlatformName { get; set; }
	}
}
