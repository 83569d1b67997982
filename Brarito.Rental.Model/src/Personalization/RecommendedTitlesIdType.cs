/*
 * What kind of id an IRecommendedTitleId carries.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum RecommendedTitlesIdType
	{
		ProductGroup,
		ProductGroupId,
		TitleIds,
		TitleProduct,
		TitleRollup
	}
}
