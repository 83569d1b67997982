/*
 * Registers ExceptionMiddleware, which covers only the stages added after this call.
 */
using Microsoft.AspNetCore.Builder;

namespace KioskClientService.API.App
{
    public static class ExceptionsExtensions
    {
        public static void ConfigureExceptionMiddleware(this IApplicationBuilder app)
        {
            app.UseMiddleware<ExceptionMiddleware>();
        }
    }
}
