/*
 * Two engine endpoints, one requesting a shutdown and one reporting the process id, each resolving
 * the engine application service from the service locator on every call. Neither keeps state
 * between requests, and a missing service turns into a 500 response in both.
 */
using Brarito.Core;
using Brarito.Rental.Model.EngineApplication;
using Swashbuckle.Swagger.Annotations;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Brarito.KioskEngine.API.Controllers.EngineApplication
{
    public class EngineApplicationController : ApiController
    {
        /// <summary>
        /// Shuts down the Kiosk Engine
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/engine/shutdown")]
        [SwaggerResponse(HttpStatusCode.Accepted, "Kiosk Engine is processing the shutdown request", typeof(PerformShutdownResponse))]
        [SwaggerResponse(HttpStatusCode.InternalServerError, "Kiosk Engine encountered an error while processing the shutdown request", typeof(PerformShutdownResponse))]
        public HttpResponseMessage PerformShutdown()
        {
            PerformShutdownResponse response = new PerformShutdownResponse();
            IEngineApplicationService engineApplicationService = ServiceLocator.Instance.GetService<IEngineApplicationService>();

            if (engineApplicationService == null)
            {
                // A non-blank Error is what selects the 500 status below.
                response.Error = "Unable to find FileSetsService.";
            }
            else
            {
                // The service's own response object replaces the local one, so its Error field
                // alone decides the status.
                response = engineApplicationService.PerformShutdown();
            }

            // A blank or whitespace Error gives 202 Accepted, for example Error = "" gives 202,
            // while any other text, such as "x", gives 500; the same response object is the JSON
            // body either way.
            return Request.CreateResponse((HttpStatusCode)(string.IsNullOrWhiteSpace(response.Error) ? 202 : (int) HttpStatusCode.InternalServerError), response, Configuration.Formatters.JsonFormatter);
        }

        /// <summary>
        /// The int value of the System.Diagnostics.Process.Id
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/engine/processid")]
        [SwaggerResponse(HttpStatusCode.OK, "Kiosk Engine successfully returned its ProcessId", typeof(int?))]
        [SwaggerResponse(HttpStatusCode.InternalServerError, "Kiosk Engine encountered an error while processing the request", typeof(int?))]
        public HttpResponseMessage GetProcessId()
        {
            IEngineApplicationService engineApplicationService = ServiceLocator.Instance.GetService<IEngineApplicationService>();


            if (engineApplicationService == null)
            {
                // The body is a JSON null rather than an id, so callers must check the status
                // before reading it.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, (int?) null, Configuration.Formatters.JsonFormatter);
            }

            return Request.CreateResponse(HttpStatusCode.OK, engineApplicationService.ProcessId, Configuration.Formatters.JsonFormatter);
        }

    }
}
