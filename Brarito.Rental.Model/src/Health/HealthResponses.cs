/*
 * Two response types that add nothing to BaseResponse's fields.
 */
namespace Brarito.Rental.Model.Health
{
    public class HealthPingResponse : BaseResponse
    {
    }

    public class HealthAlertResponse : BaseResponse
    {
    }
}
