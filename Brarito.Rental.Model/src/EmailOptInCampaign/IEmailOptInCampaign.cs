namespace Brarito.Rental.Model.EmailOptInCampaign
{
	/// <summary>
	/// The e-mail opt-in campaign of the resource bundle: its program, template and image.
	/// </summary>
	public interface IEmailOptInCampaign
	{
		string ProgramName { get; set; }
		string CampaignId { get; set; }
		string TemplateName { get; set; }
		string ImageName { get; set; }
	}

	public class EmailOptInCampaign : IEmailOptInCampaign
	{
		public string ProgramName { get; set; }
		public string CampaignId { get; set; }
		public string TemplateName { get; set; }
		public string ImageName { get; set; }
	}
}
