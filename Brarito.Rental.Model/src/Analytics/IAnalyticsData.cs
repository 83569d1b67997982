namespace Brarito.Rental.Model.Analytics
{
	/// <summary>
	/// Data attached to an analytics event; DataType names the kind of data.
	/// </summary>
	public interface IAnalyticsData
	{
		string DataType { get; set; }
	}
}
