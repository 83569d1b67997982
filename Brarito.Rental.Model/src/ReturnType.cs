/*
 * Has the single member Unknown, the default of every ReturnMessage.ReturnType.
 */
namespace Brarito.Rental.Model
{
    public enum ReturnType
    {
        Unknown
    }
}
