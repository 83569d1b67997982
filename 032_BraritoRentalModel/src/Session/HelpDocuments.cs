namespace Brarito.Rental.Model.Session
{
	public enum HelpDocuments
	{
		BraritoCardTerms,
		BraritoPlus,
		CAPrivacyNotice,
		DoNotSell,
		FAQs,
		MobileFAQs,
		Perks,
		Privacy,
		Subscriptions,
		Terms
	}
}
