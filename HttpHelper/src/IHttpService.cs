using System.Net.Http;
using System.Threading.Tasks;

namespace HttpHelper
{
    //
    // Interface defined for the HTTP service so it can be mocked in testing
    //

    public interface IHttpService
    {
        /// <summary>
        /// Builds a request for baseUrl/endpoint with requestObject as the JSON body and apiKey
        /// under the authHeader name.
        /// </summary>
        HttpRequestMessage GenerateRequest(
            string endpoint,
            object requestObject,
            HttpMethod method,
            string authHeader,
            string apiKey,
            string baseUrl);
        /// <summary>
        /// Timeout is in milliseconds; failures come back as a 500 reply, not thrown.
        /// </summary>
        Task<HttpResponseMessage> SendRequest(
            HttpRequestMessage request,
            int timeout);
    }
}
