/*
 * Declares generic operations over profile data tables, with the record type given as T: read a
 * whole table or chosen records by id, list the stored ids, add records and request updates.
 */
using KioskClientService.API.Services.ProfileData;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.DataTableService
{
    /// <summary>
    /// Handles Profile Data table requests at a base level
    /// </summary>
    public interface IDataTableService
    {
        Task<DataTable<T>> GetDataTable<T>();

        Task<GetDataObjectsResult<T>> GetDataObjects<T>(List<long> ids);

        Task<List<long>> GetExistingDataRecordIds<T>();

        Task<AddDataRecordResponse<T>> AddDataRecords<T>(List<long> ids);

        Task<DataUpdateResult> RequestDataTableUpdate<T>(List<RecordRequest> recordRequests);

        /// <summary>
        /// GetUpdateDataTableAttribute&lt;T&gt; maps a record type to an UpdateDataTable value, and
        /// this method checks such a value.
        /// </summary>
        bool IsValidUpdateDataTable(UpdateDataTable updateDataTable);

        UpdateDataTable GetUpdateDataTableAttribute<T>();
    }
}
