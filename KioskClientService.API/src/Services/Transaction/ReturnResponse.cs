/*
 * Return reply whose replay flag depends on the codes of its errors.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.HttpQueue;
using System;
using System.Linq;

namespace KioskClientService.API.Services.Transaction
{
    public class ReturnResponse : BaseResponse, IReplayableApiCall
    {
        public ReturnResponse() : base(200)
        {
        }

        public ReturnResponse(int statusCode) : base(statusCode)
        {
        }

        public Guid MessageId { get; set; }

        public bool Replayable
        {
            get
            {
                // True when no error code is in DoNotQueueErrorCodes; for example, an error with
                // code (RTN006) makes it false, while (RTN009) alone keeps it true.
                return !Errors.Any(e => ReturnErrorCodes.DoNotQueueErrorCodes.Contains(e.Code));
            }
        }
    }
}
