namespace Brarito.Rental.Model.Profile
{
	/// <summary>
	/// Where and when the profile data was generated.
	/// </summary>
	public class ProfileDataVersion
	{
		public string OriginMachine { get; set; }
		public string GeneratedOn { get; set; }
	}
}
