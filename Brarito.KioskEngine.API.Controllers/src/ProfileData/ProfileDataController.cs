/*
 * Exposes one GET endpoint that returns the product ids held in the data service's cache. It looks
 * up IDataService from ServiceLocator on each request inside Task.Run and reports an error when no
 * service is registered.
 */
namespace Brarito.KioskEngine.API.Controllers.ProfileData
{
  using Brarito.Core;
  using Brarito.REDS.Framework;
  using Brarito.KioskEngine.ComponentModel;
  using Brarito.Rental.Model.Profile;
  using Brarito.Rental.Model.DataService;
  using Swashbuckle.Swagger.Annotations;
  using System;
  using System.Net.Http;
  using System.Web.Http;
  using System.Threading.Tasks;
  using System.Diagnostics;

  public class ProfileDataController : ApiController
    {
        [HttpGet]
        [Route("api/profiledata/kioskproductids")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, Type = typeof(GetKioskProductIdsResponse))]
        [SwaggerResponse(System.Net.HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> GetKioskProductIds()
        {
            Stopwatch timer = Stopwatch.StartNew();
            GetKioskProductIdsResponse response = new GetKioskProductIdsResponse();

            await Task.Run(() =>
            {
                var dataService = ServiceLocator.Instance.GetService<IDataService>();
                // Only a missing service counts as an error; whatever GetCachedTitleIds returns,
                // null included, is passed through as Content.
                if (dataService != null)
                {
                    response.Content = dataService.GetCachedTitleIds();
                }
                else
                {
                    // This sets the HttpStatusCode enum, and because CreateResponse below uses
                    // response.StatusCode, the HTTP reply itself carries status 500.
                    response.StatusCode = System.Net.HttpStatusCode.InternalServerError;
                    response.Errors.Add(new ResponseError
                    {
                        Code = System.Net.HttpStatusCode.InternalServerError.ToString(),
                        Message = "Unable to get kiosk product ids."
                    });
                }
            });

            // Measured after Task.Run, so the elapsed time includes the cache read.
            response?.SetResponseTime((int?)timer?.ElapsedMilliseconds);
            return Request.CreateResponse(response.StatusCode, response, Configuration.Formatters.JsonFormatter);
        }
    }
}
