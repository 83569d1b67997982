/*
 * Lists two countries; Canada is 0, so it is the default value.
 */
namespace Brarito.Rental.Services
{
    public enum Country
    {
        Canada = 0,
        US
    }
}
