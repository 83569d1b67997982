/*
 * Declares the HTTP contract. IHttpService builds an HttpRequestMessage from a base URL, endpoint,
 * body object, method and optional headers, either as a form or not. It sends requests and wraps
 * the result in APIResponse<T>, and it also downloads raw bytes. The caller's member name and file
 * path are filled in automatically by C# at each call site. IMessageScrub exposes a single Scrub
 * method that returns an object.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.Rental.Services.Configuration;
using System.Collections.Generic;

namespace Brarito.Rental.Services.App
{
    public interface IHttpService
    {
        HttpRequestMessage GenerateRequest(string baseUrl, string endpoint, object requestObject,
            HttpMethod method, List<Header> headers = null, bool isForm = false);

        Task<APIResponse<T>> SendRequestAsync<T>(string baseUrl, string endpoint, object requestObject,
            HttpMethod method, List<Header> headers = null, bool isForm = false, int? timeout = default,
            [CallerMemberName] string callerMethod = "", [CallerFilePath] string callerLocation = "", object originalRequestObject = null, bool logRequest = true, bool logResponse = true);

        /// <summary>
        /// Sends a request that is already built, for example one from GenerateRequest.
        /// </summary>
        Task<APIResponse<T>> SendRequestAsync<T>(HttpRequestMessage request, int? timeout = default,
            [CallerMemberName] string callerMethod = "", [CallerFilePath] string callerLocation = "", object originalRequestObject = null, bool logRequest = true, bool logResponse = true);

        Task<APIResponse<byte[]>> DownloadFile(string url, int? timeout,
            [CallerMemberName] string callerMethod = "", [CallerFilePath] string callerLocation = "");

        int Timeout { get; set; }

    }

    public interface IMessageScrub
    {
        object Scrub();
    }
}
