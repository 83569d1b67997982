using System.Net;

// The web result's status as the dual and inventory clients name it: the outcome of the web request.
namespace Brarito.Rental.Services.Exceptions
{
    public static class ExceptionStatus
    {
        public const WebExceptionStatus Success = WebExceptionStatus.Success;
    }
}

namespace Brarito.Rental.Services.Client
{
    public static class ExceptionStatus
    {
        public const WebExceptionStatus Success = WebExceptionStatus.Success;
    }
}
