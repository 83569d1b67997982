/*
 * Logs each controller action it runs for. A START line with the controller, action and arguments
 * is written before the action runs. Afterwards the filter logs the response, then an END line
 * with the status and the elapsed milliseconds. Arguments and ObjectResult values that implement
 * IMessageScrub are logged through Scrub instead of as themselves.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace KioskClientService.API.App
{
    public class LoggingActionFilter : IAsyncActionFilter
    {
        private readonly ILogger<LoggingActionFilter> _logger;
        public LoggingActionFilter(ILogger<LoggingActionFilter> logger)
        {
            _logger = logger;
        }

        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            // The cast assumes a controller action; any other descriptor type throws here.
            var controllerActionDescriptor = (ControllerActionDescriptor)context.ActionDescriptor;

            string controllerName = controllerActionDescriptor.ControllerName.Trim();
            string actionName = controllerActionDescriptor.ActionName.Trim();

            var sb = new StringBuilder();

            sb.Append("START: ").Append(controllerName).Append('.').Append(actionName);

            if (context.ActionArguments.Any())
            {
                sb.Append(", ");
                // Becomes true after the first argument, so a comma goes before each later one,
                // e.g. "START: Orders.Get, id:5,filter:abc".
                var firstpass = false;
                foreach (var arg in context.ActionArguments)
                {
                    if(firstpass)
                    {
                        sb.Append(',');
                    }
                    sb.Append(arg.Key).Append(':');
                    // Values that are not scrubbed are appended through their ToString.
                    sb.Append(arg.Value is IMessageScrub ? (arg.Value as IMessageScrub).Scrub() : arg.Value);
                    firstpass = true;
                }
            }

            _logger.LogInformation(sb.ToString());

            var requestTimer = Stopwatch.StartNew();
            var resultContext = await next();

            var outputString = new StringBuilder();

            if (resultContext != null && resultContext.Result != null)
            {
                if (resultContext.Result is ObjectResult)
                {
                    var objectResult = resultContext.Result as ObjectResult;
                    if (objectResult.Value != null && objectResult.Value is IMessageScrub)
                    {
                        outputString.Append($"{(objectResult.Value as IMessageScrub).Scrub()}");
                    }
                    else
                    {
                        // An ObjectResult whose value is null or not scrubbed logs only its status
                        // code, which is empty when that code is unset.
                        outputString.Append($"{objectResult.StatusCode}");
                    }
                }
                else if (resultContext.Result is ContentResult)
                {
                    var contentResult = resultContext.Result as ContentResult;
                    outputString.Append(contentResult.Content);
                }
            }
            else
            {
                // Only a missing executed context or result logs "none"; result types other than
                // ObjectResult and ContentResult log an empty response.
                outputString.Append("none");
            }

            // The timer covers next() and the formatting of the response text.
            requestTimer.Stop();

            _logger.LogInformation($"{controllerName}.{actionName}, response={outputString}");
            // The status is read from HttpContext.Response, not from the result logged above.
            _logger.LogInformation($"END: {controllerName}.{actionName}, statuscode={(HttpStatusCode)context.HttpContext.Response.StatusCode}, elapsed={requestTimer.ElapsedMilliseconds}");
        }
    }
}
