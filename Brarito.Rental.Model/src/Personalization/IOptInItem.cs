namespace Brarito.Rental.Model.Personalization
{
	/// <summary>
	/// One marketing opt-in of the customer: what they opted in to and by which channel.
	/// </summary>
	public interface IOptInItem
	{
		long ItemId { get; set; }
		KioskOptIntItemType Item_Type { get; set; }
		OptInMethodType OptInMethodType { get; set; }
		string OptInMethodData { get; set; }
		string TemplateName { get; set; }
		string CampaignName { get; set; }
	}
}
