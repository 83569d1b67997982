/*
 * A state known by an integer Id and a Name, both settable.
 */
namespace Brarito.Rental.Model
{
    public interface IState
    {
        int Id { get; set; }

        string Name { get; set; }
    }
}
