/*
 * Serves a GET endpoint that asks the update client service, found through the service locator,
 * for pending configuration changes and returns them as JSON. The lookup and the awaited call run
 * inside Task.Run, which replaces or fills the shared local response; the elapsed time is then
 * stamped on it and the HTTP status is copied from its StatusCode.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.UpdateClientService;
using Brarito.Rental.Model.UpdateClientService.Configuration;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace Brarito.KioskEngine.API.Controllers.Configuration
{
    public class ConfigurationController : ApiController
    {
        #region Configuration Changes

        /// <summary>
        /// Update Device Configuration
        /// </summary>
        [HttpGet]
        [Route("api/configuration/settingvalues/changes")]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(GetConfigurationChangesResponse))]
        [SwaggerResponse(HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> GetConfigurationChanges()
        {
            // Started before the Task.Run so the time stamped at the end covers both the service
            // lookup and the awaited service call.
            var sw = Stopwatch.StartNew();
            var response = new GetConfigurationChangesResponse();
            await Task.Run(async () =>
            {
                var updateClientService = ServiceLocator.Instance.GetService<IUpdateClientService>();
                if (updateClientService != null)
                {
                    // The returned object replaces the local response and may be null, in which
                    // case an error response takes its place.
                    response = await updateClientService.Configuration.GetConfigurationChanges()
                        ?? new GetConfigurationChangesResponse { StatusCode = HttpStatusCode.InternalServerError };
                }
                else
                {
                    // With no service registered, the default response is kept and marked as a
                    // server error with one explanatory entry in Errors.
                    response.StatusCode = HttpStatusCode.InternalServerError;
                    response.Errors.Add(new ResponseError
                    {
                        Code = HttpStatusCode.InternalServerError.ToString(),
                        Message = "Unable to get configuration changes."
                    });
                }
            });

            response?.SetResponseTime((int?)sw?.ElapsedMilliseconds);
            // The HTTP status comes from the response object, so whatever status the service set
            // is passed through unchanged.
            return Request.CreateResponse(response.StatusCode, response, Configuration.Formatters.JsonFormatter);
        }

        #endregion
    }
}
