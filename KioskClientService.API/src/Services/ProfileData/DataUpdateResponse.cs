/*
 * Answer to a data update request that echoes its request id and table, with per-record results in
 * a list that starts empty.
 */
using System;
using System.Collections.Generic;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.ProfileData
{
    public class DataUpdateResponse : ApiBaseResponse
    {
        public Guid RequestId { get; set; }

        public UpdateDataTable TableName { get; set; }

        public List<RecordResponse> RecordResponses { get; set; } =new List<RecordResponse>();
    }
}
