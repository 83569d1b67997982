/*
 * Holds only DataType, which derived data types set in their constructors.
 */
namespace Brarito.Rental.Model.Analytics
{
	public class AnalyticsData : IAnalyticsData
	{
		public string DataType { get; set; }
	}
}
