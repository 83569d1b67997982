namespace Brarito.Rental.Model.Analytics
{
	/// <summary>
	/// The outcome of a card authorization; Approved and PickupValid are null when unknown.
	/// </summary>
	public class AuthorizationData : AnalyticsData
	{
		public AuthorizationData()
		{
			DataType = "Authorization";
		}

		public string AuthorizationType { get; set; }
		public bool Online { get; set; }
		public bool? Approved { get; set; }
		public bool? PickupValid { get; set; }
	}
}
