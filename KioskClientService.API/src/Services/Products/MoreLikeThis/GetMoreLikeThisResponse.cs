/*
 * Response for a more-like-this lookup. It starts as a successful 200 holding a list of related
 * product group ids, and Scrub returns it serialized as JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.Products.MoreLikeThis
{
    public class GetMoreLikeThisResponse : BaseResponse, IMessageScrub
    {
        public GetMoreLikeThisResponse() : base(200)
        {
            Success = true;
        }

        public List<long> MoreLikeThis { get; set; }

        public override object Scrub()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
