/*
 * Result of sending kiosk data. It is created as a successful status-200 response and is treated
 * as replayable only when Success is false.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.HttpQueue;

namespace KioskClientService.API.Models.DataModels
{
    public class KioskDataResponse : BaseResponse, IMessageScrub, IReplayableApiCall
    {
        public KioskDataResponse() : base(200)
        {
            Success = true;
        }

        /// <inheritdoc />
        public override object Scrub()
        {
            return this.ToJsonIndented();
        }

        /// <summary>
        /// Example: a response whose Success is later set to false reports Replayable as true.
        /// </summary>
        public bool Replayable => !Success;

        public override string ToString()
        {
            return this.ToJsonIndented();
        }
    }
}
