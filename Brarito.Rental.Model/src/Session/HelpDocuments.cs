namespace Brarito.Rental.Model.Session
{
	public enum HelpDocuments
	{
		// A new session's help starts on its first member.
		FAQs,
		BraritoCardTerms,
		BraritoPlus,
		CAPrivacyNotice,
		DoNotSell,
		MobileFAQs,
		Perks,
		Privacy,
		Subscriptions,
		Terms
	}
}
