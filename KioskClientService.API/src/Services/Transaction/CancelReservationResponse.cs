/*
 * Replayable response to a reservation cancellation, whose Scrub output is its full, unmasked
 * JSON.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.HttpQueue;

namespace KioskClientService.API.Services.Transaction
{
    public class CancelReservationResponse : BaseResponse, IReplayableApiCall
    {
        /// <summary>
        /// Only this constructor sets Success to true along with status 200; the status-code
        /// constructor leaves Success as the base sets it.
        /// </summary>
        public CancelReservationResponse() : base(200)
        {
            Success = true;
        }

        public CancelReservationResponse(int statusCode) : base(statusCode)
        {
        }

        public override object Scrub()
        {
            return this.ToJsonIndented();
        }

        public bool Replayable => true;
    }
}
