/*
 * Response to a view change; it starts as a successful status-200 result and scrubs to compact
 * JSON.
 */
using Coravel.Events.Interfaces;

namespace KioskClientService.API.App
{
    public class ViewShowResponse  : BaseResponse, IMessageScrub
    {
        public ViewShowResponse() : base(200)
        {
            Success = true;
        }

        public override object Scrub()
        {
            return this.ToJson();
        }
    }
}
