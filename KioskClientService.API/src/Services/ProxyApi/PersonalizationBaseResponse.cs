/*
 * Common base for personalization responses: host name, success flag, HTTP status and a list of
 * errors, each with a code, description, details and exception text. Errors is not initialised, so
 * it stays null until set.
 */
using System.Collections.Generic;
using System.Net;

namespace KioskClientService.API.Services.ProxyApi
{
    public abstract class PersonalizationBaseResponse: IHttpResponse
    {
        public string HostName { get; set; }
        public bool IsSuccess { get; set; }
        public List<PersonalizationResponseError> Errors { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
    }

    public sealed class PersonalizationResponseError
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public List<string> Details { get; set; }
        public string Exception { get; set; }
    }
}
