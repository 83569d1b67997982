using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.App
{
    public interface IHttpService
    {
        /// <summary>
        /// Shared by every call made through this instance.
        /// </summary>
        int Timeout { get; set; }

        /// <summary>
        /// Perform a Http request using the provided generic object parameter and return the result into T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="baseUrl"></param>
        /// <param name="endpoint"></param>
        /// <param name="requestObject"></param>
        /// <param name="method"></param>
        /// <param name="headers"></param>
        /// <param name="logResponseContent">Allow the response message to contain sensitive elements</param>
        /// <returns></returns>
        Task<APIResponse<T>> SendRequest<T>(string baseUrl, string endpoint, object requestObject, HttpMethod method, List<Header> headers = null, bool logResponseContent = true);

        /// <summary>
        /// Perform a Http request using the provided generic object parameter
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <param name="endpoint"></param>
        /// <param name="requestObject"></param>
        /// <param name="method"></param>
        /// <param name="headers"></param>
        /// <param name="logResponseContent">Allow the response message to contain sensitive elements</param>
        /// <returns></returns>
        Task<HttpResponseMessage> SendRequest(string baseUrl, string endpoint, object requestObject, HttpMethod method, List<Header> headers = null, bool logResponseContent = true);

        /// <summary>
        /// Send in a request with GZip compression, the serialized requestObject is still used in the retry payload.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="baseUrl"></param>
        /// <param name="endpoint"></param>
        /// <param name="requestObject"></param>
        /// <param name="method"></param>
        /// <param name="headers"></param>
        /// <param name="logResponseContent"></param>
        /// <returns></returns>
        Task<APIResponse<T>> SendGZipRequest<T>(string baseUrl, string endpoint, object requestObject, HttpMethod method, List<Header> headers = null, bool logResponseContent = true);

        /// <summary>
        /// Send in a request with Deflate compression, the serialized requestObject is still used in the retry payload.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="baseUrl"></param>
        /// <param name="endpoint"></param>
        /// <param name="requestObject"></param>
        /// <param name="method"></param>
        /// <param name="headers"></param>
        /// <param name="logResponseContent"></param>
        /// <returns></returns>
        Task<APIResponse<T>> SendDeflateRequest<T>(string baseUrl, string endpoint, object requestObject, HttpMethod method, List<Header> headers = null, bool logResponseContent = true);

        /// <summary>
        /// Perform an Http request using the provided Http request message
        /// </summary>
        /// <param name="request"></param>
        /// <param name="logResponseContent">Allow the response message to contain sensitive elements</param>
        /// <returns></returns>
        Task<APIResponse<T>> SendRequest<T>(HttpRequestMessage request, bool logResponseContent = true);

        /// <summary>
        /// Returns raw bytes wrapped in the same response envelope as the other calls.
        /// </summary>
        Task<APIResponse<byte[]>> DownloadFile(string url);
    }
}
