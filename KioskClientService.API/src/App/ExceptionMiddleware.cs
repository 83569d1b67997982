/*
 * Last-resort pipeline stage: it runs the rest of the pipeline and, if anything there throws, logs
 * the full exception and writes a fixed JSON 500 body in its place.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Net;
using System.Threading.Tasks;

namespace KioskClientService.API.App
{
    public class ExceptionMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ILogger<ExceptionMiddleware> _logger;

        public ExceptionMiddleware(RequestDelegate next, ILogger<ExceptionMiddleware> logger)
        {
            _logger = logger;
            _next = next;
        }

        public async Task InvokeAsync(HttpContext httpContext)
        {
            try
            {
                // Everything registered after this middleware runs inside this call, so only
                // exceptions from later stages reach the catch.
                await _next(httpContext);
            }
            catch (Exception e)
            {
                _logger.LogError($"Something went wrong: {e}");
                await HandleExceptionAsync(httpContext, e);
            }
        }

        /// <summary>
        /// This exception middleware handler is the last chance and exists solely to be able to return internal server error
        /// </summary>
        /// <param name="context"></param>
        /// <param name="exception"></param>
        private Task HandleExceptionAsync(HttpContext context, Exception exception)
        {
            context.Response.ContentType = "application/json";
            context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;

            // The client gets only the status and a fixed message, as indented JSON from
            // ErrorDetails.ToString, e.g. StatusCode 500; exception details go to the log alone.
            return context.Response.WriteAsync(new ErrorDetails
            {
                StatusCode = context.Response.StatusCode,
                Message = "Exception Middleware - Internal Server Error"

            }.ToString());
        }
    }
}
