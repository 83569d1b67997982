/*
 * Reconcile reply: the parameterless constructor gives status 200 with Success true, while the
 * other keeps the caller's status and the base's Success; Replayable is always true.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.HttpQueue;

namespace KioskClientService.API.Services.Transaction
{
    public class ReconcileResponse : BaseResponse, IReplayableApiCall
    {
        public ReconcileResponse() : base(200)
        {
            Success = true;
        }

        public ReconcileResponse(int statusCode) : base(statusCode)
        {
        }

        public override object Scrub()
        {
            return this.ToJsonIndented();
        }

        public bool Replayable { get { return true; } }

        public string CustomerProfileNumber { get; set; }
    }
}
