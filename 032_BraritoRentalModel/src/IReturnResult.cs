namespace Brarito.Rental.Model
{
    public interface IReturnResult
    {
        bool Success { get; }
    }
}
