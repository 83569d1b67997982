using System;

namespace DeviceService.ComponentModel.Responses
{
    /// <summary>
    /// The device service's reply: success, or the error that stopped the call.
    /// </summary>
    public class StandardResponse
    {
        public StandardResponse()
        {
        }

        public StandardResponse(Exception exception)
        {
            Error = exception.Message;
        }

        public bool Success { get; set; }
        public string Error { get; set; }
    }
}
