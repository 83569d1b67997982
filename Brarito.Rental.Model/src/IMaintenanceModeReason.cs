/*
 * Pairs the source of a maintenance mode with a code, both read-only.
 */
namespace Brarito.Rental.Model
{
    public interface IMaintenanceModeReason
    {
        MaintenanceModeSource Source { get; }

        string Code { get; }
    }
}
