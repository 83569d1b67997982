/*
 * Empty abstract base that request types derive from.
 */
namespace Brarito.Rental.Services.App
{
	public abstract class BaseRequest
	{ }
}
