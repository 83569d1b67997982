using System.Collections.Generic;
using System.Net.Http;

namespace Brarito.Rental.Services.App
{
    /// <summary>
    /// The other forms in which the clients build a request, each handed to IHttpService.GenerateRequest.
    /// </summary>
    public static class HttpServiceExtensions
    {
        /// <summary>
        /// A GET of the endpoint with no body.
        /// </summary>
        public static HttpRequestMessage GenerateRequest(this IHttpService httpService, string baseUrl, string endpoint)
        {
            return httpService.GenerateRequest(baseUrl, endpoint, null, HttpMethod.Get);
        }

        public static HttpRequestMessage GenerateRequest(this IHttpService httpService, string baseUrl, string controller, object body, HttpMethod method, List<Header> headers, bool bodyIsFormUrlEncoded)
        {
            return httpService.GenerateRequest(baseUrl, controller, body, method, headers, bodyIsFormUrlEncoded);
        }

        /// <summary>
        /// Sends the request, logging payload as the request's content.
        /// </summary>
        public static System.Threading.Tasks.Task<APIResponse<T>> SendRequestAsync<T>(this IHttpService httpService, HttpRequestMessage request, int? timeout, object payload)
        {
            return httpService.SendRequestAsync<T>(request, timeout, originalRequestObject: payload);
        }

        public static HttpRequestMessage GenerateRequest(this IHttpService httpService, string httpServiceUrl, string requestUri, object content, HttpMethod method)
        {
            return httpService.GenerateRequest(httpServiceUrl, requestUri, content, method, null, false);
        }
    }

    /// <summary>
    /// The engine API clients' form of GenerateRequest (its parameter types match another form, so it stands in a
    /// class of its own).
    /// </summary>
    public static class HttpServiceApiExtensions
    {
        /// <summary>
        /// idRequired asks for no header of its own: the request is built the same either way.
        /// </summary>
        public static HttpRequestMessage GenerateRequest(this IHttpService httpService, string apiUrl, string apiMethod, object content, HttpMethod requestMethod, List<Header> headers, bool idRequired)
        {
            return httpService.GenerateRequest(apiUrl, apiMethod, content, requestMethod, headers, false);
        }
    }
}
