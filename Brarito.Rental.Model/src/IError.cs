/*
 * Pairs an error code with its message, both readable and settable.
 */
namespace Brarito.Rental.Model
{
    public interface IError
    {
        string Code { get; set; }

        string Message { get; set; }
    }
}
