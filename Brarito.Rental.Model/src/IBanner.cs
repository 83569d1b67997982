/*
 * A banner identified by an integer id and a name.
 */
namespace Brarito.Rental.Model
{
    public interface IBanner
    {
        int Id { get; set; }

        string Name { get; set; }
    }
}
