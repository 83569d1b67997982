/*
 * Analytics record for a collection that carries its id and name and sets DataType to
 * "Collection".
 */
namespace Brarito.Rental.Model.Analytics
{
	public class CollectionData : AnalyticsData
	{
		public CollectionData(long id, string name) : base()
		{
			Id = id;
			Name = name;
			DataType = "Collection";
		}

		public long Id
		{
			get; set;
		}
		public string Name
		{
			get; set;
		}
	}
}
