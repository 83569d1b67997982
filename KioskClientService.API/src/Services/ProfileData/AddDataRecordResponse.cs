/*
 * Response model that returns the records added to a data table, in a list that starts empty, plus
 * a flag for the table file.
 */
using System.Collections.Generic;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.ProfileData
{
    public class AddDataRecordResponse<T> : ApiBaseResponse
    {
        public List<T> DataObjects { get; set; } = new List<T>();

        public bool TableFileUpdated { get; set; }
    }
}
