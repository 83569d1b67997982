/*
 * Exposes a settable login e-mail address to whoever holds the provider.
 */
namespace Brarito.Rental.Model.Personalization
{
	public interface ILoginEmailProvider
	{
		string LoginEmailAddress { get; set; }
	}
}
