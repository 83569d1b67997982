using System;
using System.Collections.Generic;
using System.Net;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The envelope of the engine API's answers: StatusCode (OK unless set) is the HTTP status sent back.
    /// </summary>
    public class ApiServiceBaseResponse<T>
    {
        public bool Success { get; set; }

        public string HostName
        {
            get { return Environment.MachineName; }
        }

        public int? ResponseTime { get; set; }

        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;

        public T Content { get; set; }

        public IList<ResponseError> Errors { get; set; } = new List<ResponseError>();

        public void SetResponseTime(int? responseTime)
        {
            ResponseTime = responseTime;
        }
    }

    public class ResponseError
    {
        public string Code { get; set; }

        public string Message { get; set; }
    }
}
