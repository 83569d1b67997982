/*
 * Status-200 response listing states, with an empty get-only list that callers fill in place.
 */
using System.Collections.Generic;
using KioskClientService.API.App;

namespace KioskClientService.API.Models.InstallerModels
{
    public class PendingStatesResponse : BaseResponse
    {
        public PendingStatesResponse() : base(200)
        {
            this.States = new List<State>();
        }

        public List<State> States { get; }
    }
}
