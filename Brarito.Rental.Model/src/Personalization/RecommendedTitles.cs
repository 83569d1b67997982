/*
 * A recommendation list is itself a list of title ids, so callers index and enumerate it directly
 * while the offer code and query id travel with it.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Personalization
{
	/// <summary>
	/// Titles recommended to the customer, with the offer code and query id they came with.
	/// </summary>
	public interface IRecommendedTitles : IList<IRecommendedTitleId>
	{
		string OfferCode { get; set; }
		string TivoQueryId { get; set; }
	}

	public class RecommendedTitles : List<IRecommendedTitleId>, IRecommendedTitles
	{
		public RecommendedTitles()
		{
		}

		/// <summary>
		/// Copies the given ids into the list; the offer code and query id start as null.
		/// </summary>
		public RecommendedTitles(IEnumerable<IRecommendedTitleId> titleIds) : base(titleIds)
		{
		}

		public string OfferCode { get; set; }
		public string TivoQueryId { get; set; }
	}

	/// <summary>
	/// One recommended id; IdType says what kind of id Id is.
	/// </summary>
	public interface IRecommendedTitleId
	{
		long Id { get; set; }
		RecommendedTitlesIdType IdType { get; set; }
		bool IsWishList { get; set; }
		List<string> PersonalizationTitleTags { get; set; }
	}

	public class RecommendedTitleId : IRecommendedTitleId
	{
		public long Id { get; set; }
		public RecommendedTitlesIdType IdType { get; set; }
		public bool IsWishList { get; set; }
		/// <summary>
		/// Null until set; no empty list is created.
		/// </summary>
		public List<string> PersonalizationTitleTags { get; set; }
	}
}
