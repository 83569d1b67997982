namespace Brarito.Rental.Model.Analytics
{
	/// <summary>
	/// The version of an A/B test the session runs with.
	/// </summary>
	public class ABTest
	{
		public string Name { get; set; }
		public string Value { get; set; }
	}
}
