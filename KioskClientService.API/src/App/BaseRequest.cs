/*
 * Abstract base type for request models; it adds no members or behavior.
 */
namespace KioskClientService.API.App
{
    public abstract class BaseRequest
    {
        protected BaseRequest()
        {
        }
    }
}
