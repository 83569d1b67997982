namespace Brarito.Rental.Model.Analytics
{
	public static class AnalyticsConstants
	{
		/// <summary>
		/// What the customer came to do in the session.
		/// </summary>
		public enum SessionType
		{
			Unknown,
			Browse,
			Search,
			PersonalizedOffers,
			Reserve
		}
	}
}
