/*
 * Returns the current safety tip as one string per call.
 */
namespace Brarito.Rental.Model
{
    public interface IFieldMaintenanceService
    {
        string GetCurrentSafetyTip();
    }
}
