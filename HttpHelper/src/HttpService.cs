/*
 * Builds JSON HTTP requests against a base URL and sends them with a per-call timeout.
 * GenerateRequest produces the message that SendRequest then dispatches, and an exception thrown
 * while sending reaches callers as a status 500 response rather than an exception.
 */
using DeviceService.ComponentModel.Responses;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace HttpHelper
{
    public class HttpService : IHttpService
    {
        //
        // This provides a single method to create a request to call the baseURL
        //

        public HttpRequestMessage GenerateRequest(
            string endpoint,
            object requestObject,
            HttpMethod method,
            string authHeader,
            string apiKey,
            string baseUrl
        )
        {
            var uri = new System.Uri($"{baseUrl}/{endpoint}");

            // authHeader is the header name and apiKey its value. The body is JSON with null
            // properties left out, so {A=1, B=null} becomes {"A":1}.
            var request = new HttpRequestMessage(method, uri)
            {
                Headers = { { authHeader, apiKey } },
                Content = new StringContent(
                    JsonConvert.SerializeObject(
                        requestObject,
                        Formatting.None,
                        new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }),
                    Encoding.UTF8,
                    "application/json")
            };

            return request;
        }

        //
        // This will allow a timeout to be used to control cancel after a 
        // specific timeout duration.
        //

        public async Task<HttpResponseMessage> SendRequest(HttpRequestMessage request, int timeout)
        {
            // timeout is in milliseconds, so 5000 gives a five-second limit.
            using (var httpClient = new HttpClient
            {
                Timeout = System.TimeSpan.FromMilliseconds(timeout)
            })
            {
                try
                {
                    var response = await httpClient.SendAsync(request);
                    return response;
                }
                catch (System.Exception ex)
                {
                    // Timeouts and network errors end up here as a StandardResponse JSON body, so
                    // callers must check the status code.
                    var errorResponse = JsonConvert.SerializeObject(new StandardResponse(ex));
                    return new HttpResponseMessage(HttpStatusCode.InternalServerError)
                    {
                        Content = new StringContent(errorResponse)
                    };
                }
            }
        }
    }
}
