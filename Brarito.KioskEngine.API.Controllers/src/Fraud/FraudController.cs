/*
 * Returns the kiosk's fraud-service settings through an HTTP GET endpoint. The action looks up the
 * fraud service, copies its IR-scan and fraud-image flags and its format lists into the response
 * content, and marks either success or a 500 error. A stopwatch started first times the whole
 * lookup, and that time is attached before the response is serialized.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Core;
using Swashbuckle.Swagger.Annotations;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

namespace Brarito.KioskEngine.API.Controllers.Fraud
{
    public class FraudController : ApiController
    {
        /// <summary>
        /// Get Fraud Service Settings/Configuration
        /// </summary>
        [HttpGet]
        [Route("api/fraud/info")]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(FraudServiceInfoResponse))]
        [SwaggerResponse(HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> GetFraudServiceInfo()
        {
            var stopwatch = Stopwatch.StartNew();
            var fraudServiceInfo = new FraudServiceInfo();

            // The response holds the same fraudServiceInfo instance, so the fields filled in later
            // inside the task appear in the returned body.
            var response = new FraudServiceInfoResponse
            {
                Content = fraudServiceInfo
            };

            // The lookup is awaited, so every field and the status are set before the elapsed time
            // is recorded.
            await Task.Run(async () =>
            {
                var fraudService = ServiceLocator.Instance.GetService<IFraudService>();

                if (fraudService != null)
                {
                    fraudServiceInfo.HardwareSupportsIRScan = fraudService.HardwareSupportsIRScan;
                    fraudServiceInfo.IsFraudImageEnabled = fraudService.IsFraudImageEnabled;
                    fraudServiceInfo.IsIRSecurityEnabled = fraudService.IsIRSecurityEnabled;
                    fraudServiceInfo.FraudPeelIncludeFormats = fraudService.FraudPeelIncludeFormats;
                    fraudServiceInfo.FraudPaperExcludedFormats = fraudService.FraudPaperExcludedFormats;
                    
                    response.StatusCode = HttpStatusCode.OK;
                    response.Success = true;
                }
                else
                {
                    // When no fraud service is found, the content keeps its unfilled values and
                    // the error entry explains the failure.
                    response.StatusCode = HttpStatusCode.InternalServerError;
                    response.Errors.Add(new ResponseError
                    {
                        Code = HttpStatusCode.InternalServerError.ToString(),
                        Message = "Unable to find FraudService."
                    });
                }
            });

            response?.SetResponseTime((int?)stopwatch?.ElapsedMilliseconds);
            // The JSON formatter is always used, whatever the Accept header asks for, and the HTTP
            // status matches the StatusCode in the body.
            return Request.CreateResponse(response.StatusCode, response, Configuration.Formatters.JsonFormatter);
        }
    }
}
