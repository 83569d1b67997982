/*
 * Keeps per-type record tables in a static in-memory cache and on disk as JSON files, and fetches
 * missing or outdated records through the update client. Reads take the table enum from T's
 * attribute: a cached table is returned, and otherwise the table's JSON file is loaded and cached.
 * Adding records finds which ids are absent and requests them, sending hashes of records already
 * held. The response file the client names is then read, checked against the request, merged into
 * a fresh copy of the table, and written to a staged file. The active file is rotated to "old",
 * the staged file is promoted, and the old file is restored on failure. A static interlocked flag
 * lets only one update file be processed at a time across all instances, and a table whose file
 * changed is dropped from the cache so the next read reloads it.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.ProfileData;
using KioskClientService.API.Services.UpdateClientServiceApi;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;


namespace KioskClientService.API.Services.DataTableService
{
    public class DataTableService : IDataTableService
    {
        private readonly ILogger<DataTableService> _logger;
        private readonly IUpdateClientServiceClient _updateClientServiceClient;
        private readonly IStoreService _store;

        /// <summary>
        /// Used when a request's FileType is null or has no entry in FilePaths.TypeMappings. Each
        /// table gets its own subfolder under whichever folder is chosen.
        /// </summary>
        private string _defaultDataFolder = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Brarito\Data");

        // Storing DataTable objects in a concurrent dictionary for speed
        private static ConcurrentDictionary<UpdateDataTable, object> _dataTables = new ConcurrentDictionary<UpdateDataTable, object>();

        // Flag to prevent more than on thread processing data changes
        private static int _processingChanges = 0;


        // Object for the process data update method to store values
        private class ProcessDataUpdateData<T> : IDataTableRequest
        {
            /// <summary>
            /// This is the state of one update run, passed to every pipeline step. TableName and
            /// FileType are read from this request, so the path helpers resolve the same files the
            /// request named.
            /// </summary>
            public DataUpdateRequest DataUpdateRequest { get; set; }
            /// <summary>
            /// Falls back to None when there is no request, so the path helpers still get a value
            /// instead of throwing on null.
            /// </summary>
            public UpdateDataTable TableName => DataUpdateRequest?.TableName ?? UpdateDataTable.None;
            public FileTypeEnum? FileType => DataUpdateRequest?.FileType;
            public string FileName { get; set; }
            public DataUpdateResponse DataUpdateResponse { get; set; }
            /// <summary>
            /// Each pipeline step checks this first and does nothing when it is set. A step sets it
            /// on failure, or when there is nothing to write, so the remaining file steps are
            /// skipped.
            /// </summary>
            public bool IsComplete { get; set; }
            public string IdentifyingText
            {
                get
                {
                    string fileName = FileName;
                    // If Path.GetFileName throws, the full FileName is used instead, so building
                    // log text never interrupts processing.
                    try
                    {
                        fileName = Path.GetFileName(FileName);
                    }
                    catch { }

                    // A null FileName gives just "for filename " with nothing after it.
                    return "for filename " + fileName;
                }
            }
            /// <summary>
            /// Starts empty and is replaced by the table read from disk in ReadDataTableForUpdate.
            /// </summary>
            public DataTable<T> DataTable { get; set; } = new DataTable<T>();
            public DataUpdateStats DataUpdateStats { get; set; } = new DataUpdateStats();
            /// <summary>
            /// This result object is what ProcessDataUpdateFile returns, including on the early
            /// exit when another update holds the flag.
            /// </summary>
            public DataUpdateResult DateUpdateResult { get; set; } = new DataUpdateResult();
        }

        /// <summary>
        /// Counts each record status seen in ApplyDataUpdatesToTable. LogDataUpdateResults reads
        /// the error counts to decide Success.
        /// </summary>
        private class DataUpdateStats
        {
            public int AddedCount { get; set; }
            public int ChangedCount { get; set; }
            public int DeletedCount { get; set; }
            public int DeleteNotFoundCount { get; set; }
            public int NoChangeCount { get; set; }
            public int ServerErrorCount { get; set; }
            public int DeserializationErrorCount { get; set; }

            /// <summary>
            /// Only adds, changes and deletes require rewriting the table file. For example, 3
            /// NoChange records plus 1 Error give false, so no staged file is written.
            /// </summary>
            public bool AnyTableFileUpdates()
            {
                return AddedCount > 0 || ChangedCount > 0 || DeletedCount > 0;
            }
        }



        public DataTableService(ILogger<DataTableService> logger, IStoreService store, IUpdateClientServiceClient updateClientServiceClient)
        {
            _logger = logger;
            _store = store;
            _updateClientServiceClient = updateClientServiceClient;
        }



        /// <summary>
        /// Returns the shared cached instance, not a copy. Callers therefore all see the same
        /// object. Returns null when T has no attribute, when the file read fails, or when an
        /// exception is logged.
        /// </summary>
        public async Task<DataTable<T>> GetDataTable<T>()
        {
            DataTable<T> dataTable = null;
            try
            {
                // Make sure T has an UpdateDataTable attribute
                var updateDataTable = GetUpdateDataTableAttribute<T>();
                // T's attribute decides the cache key and the table folder; None is rejected here.
                if (IsValidUpdateDataTable(updateDataTable))
                {
                    // Looking for a data table already in memory
                    if (_dataTables.TryGetValue(updateDataTable, out object dt))
                    {
                        dataTable = dt as DataTable<T>;
                    }
                    else
                    {
                        // Couldn't get it from memory so load from file
                        var dataTableRequest = new DataTableRequest() { FileType = FileTypeEnum.ProfileData, TableName = updateDataTable };
                        // Always reads with FileType ProfileData, so the path comes from that
                        // type's folder mapping or from the default folder.
                        var dataTableResponse = await ReadDataTable<T>(dataTableRequest);
                        if (dataTableResponse.Success)
                        {
                            // Store in memory.
                            if (_dataTables.TryAdd(updateDataTable, dataTableResponse.DataTable))
                            {
                                dataTable = dataTableResponse.DataTable;
                            }
                            else
                            {
                                // Another thread added it so retrieve it 
                                if (_dataTables.TryGetValue(updateDataTable, out dt))
                                {
                                    dataTable = dt as DataTable<T>;
                                }
                            }
                        }
                    }
                }
                else
                {
                    _logger.LogErrorWithSource("Class " + typeof(T).Name + " does not have an UpdateDataTableAttribute", nameof(GetDataTable));
                }
            }
            catch (Exception ex)
            {
                _logger.LogErrorWithSource(ex, "Exception while getting data table for " + typeof(T).Name, nameof(GetDataTable));
            }

            return dataTable;

        }

        /// <summary>
        /// Splits the requested ids into found objects, keyed by id in DataObjectList, and
        /// MissingIds. For example, a table holding 1 and 2 with ids [1,3] gives DataObjectList {1}
        /// and MissingIds [3]. A null or empty ids list returns an empty result.
        /// </summary>
        public async Task<GetDataObjectsResult<T>> GetDataObjects<T>(List<long> ids)
        {
            var result = new GetDataObjectsResult<T>();
            
            if (ids?.Any() == true)
            {
                var dt = await GetDataTable<T>();
                // A table that failed to load and an empty table (no file yet) are handled alike:
                // every requested id is reported missing.
                if (dt?.Data?.Any() == true)
                {
                    foreach(long id in ids)
                    {
                        if (dt.Data.TryGetValue(id, out DataRecord<T> dataRecord))
                        {
                            result.DataObjectList[id] = dataRecord.Data;
                        }
                        else
                        {
                            result.MissingIds.Add(id);
                        }
                    }
                }
                else
                {
                    // Couldn't load data so all requested ids are missing
                    result.MissingIds.AddRange(ids);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the ids of all data records for type T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>List of record ids</returns>
        public async Task<List<long>> GetExistingDataRecordIds<T>()
        {
            var recordIds = new List<long>();
            var dt = await GetDataTable<T>();
            // A null or empty table yields an empty list rather than null.
            if (dt?.Data?.Any() == true)
            {
                foreach (var idAndRecord in dt.Data)
                {
                    recordIds.Add(idAndRecord.Key);
                }
            }
            return recordIds;
        }

        /// <summary>
        /// Returns the records that already existed plus any the update fetched. The status is OK
        /// only when the final count equals the number of requested ids.
        /// </summary>
        public async Task<AddDataRecordResponse<T>> AddDataRecords<T>(List<long> ids)
        {
            var response = new AddDataRecordResponse<T>();

            try
            {
                // Verify ids are specified
                if (ids?.Any() != true)
                {
                    _logger.LogErrorWithSource("No ids specified", nameof(AddDataRecords));
                    response.StatusCode = HttpStatusCode.BadRequest;
                    return response;
                }

                // See which of the requested records already exist
                var getExistingResult = await GetDataObjects<T>(ids);

                // Add any that existed
                if (getExistingResult.DataObjectList?.Any() == true)
                {
                    response.DataObjects.AddRange(getExistingResult.DataObjectList.Values);
                    // Logs at most the first ten ids. Appending null when there are ten or fewer
                    // adds nothing to the string.
                    var debugIds = System.String.Join(",", getExistingResult.DataObjectList.Keys.Take(10)) + (getExistingResult.DataObjectList.Keys.Count > 10 ? ",..." : null);
                    _logger.LogInfoWithSource($"{getExistingResult.DataObjectList.Count} requested {typeof(T).Name} data record(s) already exist. Ids: {debugIds}", nameof(AddDataRecords));
                }

                // Call update service to add any that were missing 
                if (getExistingResult.MissingIds.Any())
                {
                    // Only the missing ids are requested, each as a RecordRequest carrying just
                    // its Id.
                    var recordRequestList = new List<RecordRequest>();
                    foreach (var id in getExistingResult.MissingIds)
                    {
                        recordRequestList.Add(new RecordRequest() { Id = id });
                    }

                    // When this call changes the table file, it also drops the cached table, so
                    // the lookup below reloads from disk.
                    var result = await RequestDataTableUpdate<T>(recordRequestList);

                    response.TableFileUpdated = result?.TableFileUpdated == true;

                    if (result.Success)
                    {
                        // Looks up only the previously missing ids. Any that the update did not
                        // supply stay out of DataObjects and lower the count used below.
                        var getAddedResult = await GetDataObjects<T>(getExistingResult.MissingIds);
                        response.DataObjects.AddRange(getAddedResult.DataObjectList.Values);
                    }
                }

                // Example: ids [5,6,7], with 5 already present and only 6 fetched, gives 2 objects
                // against 3 ids, so the status is InternalServerError.
                response.StatusCode = ids.Count == response.DataObjects.Count ? HttpStatusCode.OK : HttpStatusCode.InternalServerError;
            }
            catch (Exception ex)
            {
                // The ids are included in the log so the failing request can be identified.
                _logger.LogErrorWithSource(ex, "Exception adding ids " + String.Join(", ", ids.ToArray()), nameof(AddDataRecords));
                response.StatusCode = HttpStatusCode.InternalServerError;
            }

            return response;
        }



        #region Reading current data table

        /// <summary>
        /// Reads the table from disk rather than the cache, so the merge works on a separate copy.
        /// The cached instance stays as it is until RequestDataTableUpdate evicts it.
        /// </summary>
        private async Task ReadDataTableForUpdate<T>(ProcessDataUpdateData<T> processDataUpdateData)
        {
            if (!processDataUpdateData.IsComplete)
            {
                var dataTableResponse = await ReadDataTable<T>(processDataUpdateData);
                // Only an explicit false stops the run here.
                if (dataTableResponse?.Success == false)
                {
                    _logger.LogErrorWithSource("Unable to read DataTable for " + typeof(T).Name, nameof(ReadDataTableForUpdate));
                    processDataUpdateData.IsComplete = true;
                }
                else
                {
                    processDataUpdateData.DataTable = dataTableResponse.DataTable;
                }
            }
        }

        /// <summary>
        /// Does the file I/O on a thread-pool thread. Success is true when the file is absent (an
        /// empty table is returned) or when the file deserializes to a non-null table. Any other
        /// outcome leaves Success false.
        /// </summary>
        private async Task<DataTableResponse<T>> ReadDataTable<T>(IDataTableRequest dataTableRequest)
        {
            var dataTableResponse = new DataTableResponse<T>() { DataTableRequest = dataTableRequest };

            await Task.Run(() =>
            {
                try
                {
                    // Determine file path of data file 
                    var fileName = GetDataTableFullPath(dataTableRequest);

                    // The path is built from the request's TableName and FileType: the folder,
                    // then the table subfolder, then the table's file name.
                    if (System.IO.File.Exists(fileName))
                    {
                        var fileContents = System.IO.File.ReadAllText(fileName);
                        try
                        {
                            // A deserialization exception is caught here and logged separately
                            // from read errors. Success stays false.
                            dataTableResponse.DataTable = JsonConvert.DeserializeObject<DataTable<T>>(fileContents);
                            // A null result is logged and the read is reported as failed.
                            if (dataTableResponse.DataTable == null)
                            {
                                _logger.LogErrorWithSource("Deserialized DataTable is null for file " + GetDataTableFullPath(dataTableRequest), nameof(ReadDataTable));
                                return;
                            }
                            dataTableResponse.Success = true;
                            // The logged record count lets a maintainer check the file size
                            // against expectations.
                            _logger.LogInfoWithSource($"Read {dataTableResponse.DataTable.Data.Count} records from table {dataTableRequest.TableName}", nameof(ReadDataTable));
                        }
                        catch (Exception ex)
                        {
                            _logger.LogErrorWithSource(ex, "Exception while deserializing data table file " + GetDataTableFullPath(dataTableRequest), nameof(ReadDataTable));
                        }
                    }
                    else
                    {
                        // File does not exist, normal when service starts with an empty table.
                        dataTableResponse.DataTable = new DataTable<T>();
                        dataTableResponse.Success = true;
                        _logger.LogInfoWithSource("File " + fileName + " does not exist. No records were read.", nameof(ReadDataTable));
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogErrorWithSource(ex, "Exception while reading data table file " + GetDataTableFullPath(dataTableRequest), nameof(ReadDataTable));
                }
            });
            return dataTableResponse;
        }
        #endregion

        #region Requesting data table file from Update Client Service

        /// <summary>
        /// Adds hash values to Record Requests in data update request. The hash is indicates the version of record
        /// for each record already available locally. The hash is used by the Update Client Service to determine which records
        /// have been updated since the last request was made using Data File Version Service (DFVS)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataUpdateRequest"></param>
        /// <returns></returns>
        private async Task GetHashValues<T>(DataUpdateRequest dataUpdateRequest)
        {

            // Where is lazy, so Any and the foreach each re-run the filter over RecordRequests.
            // Requests whose Id is not in the local table keep an empty hash.
            var recordRequestsWithNoHash = dataUpdateRequest.RecordRequests?.Where(x => string.IsNullOrEmpty(x.Hash));

            if (recordRequestsWithNoHash?.Any() == true)
            {
                // Inject the hash values since Data File Version Service (DFVS) supports leaving them out if unavailable
                var dt = await GetDataTable<T>();
                var hashesInjected = 0;

                if (dt?.Data?.Any() == true)
                {
                    foreach (var recordRequest in recordRequestsWithNoHash)
                    {
                        if (dt.Data.TryGetValue(recordRequest.Id, out DataRecord<T> dataRecord))
                        {
                            recordRequest.Hash = dataRecord.Hash;
                            hashesInjected++;
                        }
                    }
                }
                // The count covers only hashes actually filled in, which can be zero even when
                // requests lacked hashes.
                _logger.LogInfoWithSource($"Popluated DataUpdateRequest with {hashesInjected} hash values.", nameof(GetHashValues));
            }

        }

        /// <summary>
        /// Builds a List request with a new RequestId; the response file must echo that id to be
        /// accepted in ValidateDataUpdates. If T has no attribute, a fresh result is returned and
        /// the client is never called.
        /// </summary>
        public async Task<DataUpdateResult> RequestDataTableUpdate<T>(List<RecordRequest> recordRequests)
        {
            // Make sure T has an UpdateDataTable attribute
            var updateDataTable = GetUpdateDataTableAttribute<T>();
            if (!IsValidUpdateDataTable(updateDataTable))
            {
                _logger.LogErrorWithSource("Class " + typeof(T).Name + " does not have a UpdateDataTableAttribute", nameof(RequestDataTableUpdate));
                return new DataUpdateResult();
            }

            // KioskId comes from the store service and is sent with every request.
            var dataUpdateRequest = new DataUpdateRequest()
            {
                RequestId = Guid.NewGuid(),
                KioskId = _store.KioskId,
                TableName = updateDataTable,
                RequestType = DataUpdateRequestType.List,
                FileType = FileTypeEnum.ProfileData,
                RecordRequests = recordRequests
            };

            string debugIds = null;
            if (recordRequests?.Any() == true)
            {
                // x?.Id lets null entries appear as blanks in the log instead of throwing.
                debugIds = String.Join(",", recordRequests.Select(x => x?.Id).Take(10)) + (recordRequests.Count > 10 ? ",..." : null);
            }
            _logger.LogInformation($"Triggering update of {dataUpdateRequest.RecordRequests?.Count ?? 0} {updateDataTable} data records with requestId: {dataUpdateRequest.RequestId}  Ids: {debugIds}");

            // Call UpdateClientService to update data table if it's not up-to-date
            var dataUpdateResult = await GetDataTableUpdates<T>(dataUpdateRequest);

            // If the data table file was updated, clear any data tables that were cached in memory 
            if (dataUpdateResult.TableFileUpdated)
            {
                // The cached copy no longer matches disk, so it is removed here. The next
                // GetDataTable call reloads the new file.
                ClearDataTable(updateDataTable);
            }

            return dataUpdateResult;
        }

        /// <summary>
        /// Call Update Client Service to request updates to the data table associated with the DataUpdateRequest
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataUpdateRequest"></param>
        /// <returns>Result of data update - <see cref="DataUpdateResult"/></returns>
        private async Task<DataUpdateResult> GetDataTableUpdates<T>(DataUpdateRequest dataUpdateRequest)
        {
            // This result is returned unchanged on any client failure or exception.
            var result = new DataUpdateResult();

            try
            {
                // Get hash values from data if available
                await GetHashValues<T>(dataUpdateRequest);

                // The call returns an envelope with its own StatusCode wrapping an inner Response
                // with another StatusCode. Both must be OK before the file is processed.
                var apiResponseGetRecordChanges = await _updateClientServiceClient.GetRecordChanges<GetRecordChangesResponse>(dataUpdateRequest);

                // Check for failure
                if (apiResponseGetRecordChanges == null || apiResponseGetRecordChanges.StatusCode != HttpStatusCode.OK || apiResponseGetRecordChanges.Response == null || apiResponseGetRecordChanges.Response.StatusCode != HttpStatusCode.OK)
                {
                    return result;
                }

                // The client reply carries only the name of a file holding the record responses;
                // that file is read locally.
                result = await ProcessDataUpdateFile<T>(dataUpdateRequest, apiResponseGetRecordChanges.Response?.DataUpdateResponseFileName);

                return result;

            }
            catch (Exception ex)
            {
                _logger.LogErrorWithSource(ex, $"Execption while getting data updates for requestId {dataUpdateRequest?.RequestId}", nameof(GetDataTableUpdates));
                return result;
            }
        }

        #endregion

        #region Processing updates from Update Client Service

        /// <summary>
        /// Runs the pipeline steps in a fixed order. Each step checks IsComplete, so the first
        /// failure, or an empty set of changes, skips the remaining file steps while logging,
        /// cleanup and file deletion still run.
        /// </summary>
        private async Task<DataUpdateResult> ProcessDataUpdateFile<T>(DataUpdateRequest dataUpdateRequest, string fileName)
        {
            var processDataUpdateData = new ProcessDataUpdateData<T>() { DataUpdateRequest = dataUpdateRequest, FileName = fileName };

            // Prevent more than one at a time
            if (Interlocked.CompareExchange(ref _processingChanges, 1, 0) == 1)
            {
                // Returns the new, untouched result object. The finally block is not reached on
                // this path, so the flag is left alone and the update file is not deleted here.
                _logger.LogInfoWithSource("Locking prevented processing of data update " + processDataUpdateData.IdentifyingText, nameof(ProcessDataUpdateFile));
                return processDataUpdateData.DateUpdateResult;
            }

            try
            {
                _logger.LogInfoWithSource("Starting processing " + processDataUpdateData.IdentifyingText, nameof(ProcessDataUpdateFile));

                // Get the data update records from the file
                await ReadDataUpdates(processDataUpdateData);

                // Must follow ReadDataUpdates, because it checks the deserialized response against
                // the request.
                ValidateDataUpdates(processDataUpdateData);

                // Reading the table after validation means a rejected response never touches the
                // table file.
                await ReadDataTableForUpdate(processDataUpdateData);

                // Merges into the on-disk copy and may set IsComplete when nothing changed.
                await ApplyDataUpdatesToTable(processDataUpdateData);

                await SaveUpdatedDataTableToStageFile(processDataUpdateData);

                // The old file is cleared first and the active file becomes "old" before the
                // staged file takes its name. Between these two steps only the old file exists,
                // which is the state CleanupFailedDataUpdateAttempt restores from.
                await RenameActiveDataTableAsOld(processDataUpdateData);

                await RenameStagedFileToActive(processDataUpdateData);

                // Must run before cleanup: it finalises Success, and cleanup keys on that value.
                LogDataUpdateResults(processDataUpdateData);

                // Runs even when an earlier step set IsComplete, since it depends only on Success.
                await CleanupFailedDataUpdateAttempt(processDataUpdateData);
            }
            catch (Exception ex)
            {
                _logger.LogErrorWithSource(ex, "Exception while processing data update " + processDataUpdateData.IdentifyingText, nameof(ProcessDataUpdateFile));
            }
            finally
            {
                // The flag is reset whether the steps succeeded or threw, so the next update file
                // can be processed.
                _processingChanges = 0;
                // The update file is removed after every processed attempt, including failed ones.
                await DeleteDataUpdateFile(processDataUpdateData);
            }

            return processDataUpdateData.DateUpdateResult;

        }

        /// <summary>
        /// Deserializes the client's response file. A missing file, a null result or an exception
        /// each mark the run complete.
        /// </summary>
        private async Task ReadDataUpdates<T>(ProcessDataUpdateData<T> processDataUpdateData)
        {
            await Task.Run(() =>
            {
                if (!processDataUpdateData.IsComplete)
                {
                    try
                    {
                        if (!File.Exists(processDataUpdateData.FileName))
                        {
                            _logger.LogErrorWithSource("Unable to find file " + processDataUpdateData.IdentifyingText, nameof(ReadDataUpdates));
                            processDataUpdateData.IsComplete = true;
                        }
                        else
                        {
                            var fileContents = System.IO.File.ReadAllText(processDataUpdateData.FileName);
                            processDataUpdateData.DataUpdateResponse = JsonConvert.DeserializeObject<DataUpdateResponse>(fileContents);
                            if (processDataUpdateData.DataUpdateResponse == null)
                            {
                                processDataUpdateData.IsComplete = true;
                                _logger.LogErrorWithSource("DataUpdateResponse is null " + processDataUpdateData.IdentifyingText, nameof(ReadDataUpdates));
                            }
                            else
                            {
                                _logger.LogInfoWithSource($"read {processDataUpdateData.DataUpdateResponse?.RecordResponses?.Count ?? 0} update records {processDataUpdateData.IdentifyingText}", nameof(ReadDataUpdates));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        processDataUpdateData.IsComplete = true;
                        _logger.LogErrorWithSource(ex, "Exception while reading data updates " + processDataUpdateData.IdentifyingText, nameof(ReadDataUpdates));
                    }
                }
            });
        }

        /// <summary>
        /// The three checks are independent and all run, so one response can log several
        /// mismatches. Any failure marks the run complete.
        /// </summary>
        private void ValidateDataUpdates<T>(ProcessDataUpdateData<T> processDataUpdateData)
        {
            if (!processDataUpdateData.IsComplete)
            {
                // A null response or a None table name is rejected before the id and table
                // comparisons.
                if (processDataUpdateData.DataUpdateResponse == null || !IsValidUpdateDataTable(processDataUpdateData.DataUpdateResponse.TableName))
                {
                    processDataUpdateData.IsComplete = true;
                    _logger.LogErrorWithSource($"Invalid table name {processDataUpdateData.DataUpdateResponse?.TableName} {processDataUpdateData.IdentifyingText}", nameof(ValidateDataUpdates));
                }

                // The RequestId must equal the Guid made in RequestDataTableUpdate, so a response
                // written for another request is not applied.
                if (processDataUpdateData.DataUpdateResponse?.RequestId != processDataUpdateData.DataUpdateRequest.RequestId)
                {
                    processDataUpdateData.IsComplete = true;
                    _logger.LogErrorWithSource($"Id in DataUpateResponse {processDataUpdateData.DataUpdateResponse?.RequestId} doesn't match RequestId {processDataUpdateData.DataUpdateRequest.RequestId}", nameof(ValidateDataUpdates));
                }

                // This also guards against a response naming a different table than the T being
                // merged.
                if (processDataUpdateData.DataUpdateResponse?.TableName != processDataUpdateData.DataUpdateRequest.TableName)
                {
                    processDataUpdateData.IsComplete = true;
                    _logger.LogErrorWithSource($"TableName in DataUpateResponse {processDataUpdateData.DataUpdateResponse?.TableName} doesn't match Request TableName {processDataUpdateData.DataUpdateRequest.TableName} {processDataUpdateData.IdentifyingText}", nameof(ValidateDataUpdates));
                }
            }
        }
        
        /// <summary>
        /// Changed covers both adds and updates, decided by whether the id is already present.
        /// Example: a table holding 1 and 2 receives NoChange 1, Changed 2, Changed 3 and Deleted
        /// 4. The result is NoChangeCount 1, ChangedCount 1, AddedCount 1 and DeleteNotFoundCount
        /// 1, so the file is rewritten.
        /// </summary>
        private async Task ApplyDataUpdatesToTable<T>(ProcessDataUpdateData<T> processDataUpdateData)
        {
            // run on a separate thread since we're modifying the data table
            await Task.Run(() =>
            {
                if (!processDataUpdateData.IsComplete)
                {
                    try
                    {
                        if (processDataUpdateData.DataUpdateResponse?.RecordResponses?.Any() == true)
                        {
                            foreach (var recordResponse in processDataUpdateData.DataUpdateResponse.RecordResponses)
                            {
                                switch (recordResponse.RecordStatus)
                                {
                                    case DataUpdateRecordStatus.NoChange:
                                        processDataUpdateData.DataUpdateStats.NoChangeCount++;
                                        break;
                                    case DataUpdateRecordStatus.Changed:
                                        try
                                        {
                                            // If deserialization throws, the record is skipped and
                                            // any prior version stays in the table. The error
                                            // count makes the run's Success false later.
                                            var dataObject = JsonConvert.DeserializeObject<T>(recordResponse.Data);
                                            var dataRecord = new DataRecord<T>
                                            {
                                                Id = recordResponse.Id,
                                                Data = dataObject,
                                                Hash = recordResponse.Hash
                                            };
                                            if (processDataUpdateData.DataTable.Data.ContainsKey(recordResponse.Id))
                                            {
                                                processDataUpdateData.DataUpdateStats.ChangedCount++;
                                            }
                                            else
                                            {
                                                processDataUpdateData.DataUpdateStats.AddedCount++;
                                            }
                                            // The indexer replaces an existing record or inserts a
                                            // new one, and stores the server's hash for future
                                            // requests.
                                            processDataUpdateData.DataTable.Data[recordResponse.Id] = dataRecord;
                                        }
                                        catch (Exception ex)
                                        {
                                            processDataUpdateData.DataUpdateStats.DeserializationErrorCount++;
                                            _logger.LogErrorWithSource(ex, $"Exception while updating {processDataUpdateData.DataUpdateRequest.TableName} record with id {recordResponse.Id}", nameof(ApplyDataUpdatesToTable));
                                        }
                                        break;
                                    case DataUpdateRecordStatus.Deleted:
                                        if (processDataUpdateData.DataTable.Data.ContainsKey(recordResponse.Id))
                                        {
                                            processDataUpdateData.DataUpdateStats.DeletedCount++;
                                            // Deletes only ids that exist; an absent id is counted
                                            // as DeleteNotFound and changes nothing.
                                            processDataUpdateData.DataTable.Data.Remove(recordResponse.Id);
                                        }
                                        else
                                        {
                                            processDataUpdateData.DataUpdateStats.DeleteNotFoundCount++;
                                        }

                                        break;
                                    case DataUpdateRecordStatus.Error:
                                        // Error records are logged at info level and leave the
                                        // table untouched. Their count forces Success to false in
                                        // LogDataUpdateResults.
                                        _logger.LogInfoWithSource($"Record Status Error for {processDataUpdateData.DataUpdateRequest.TableName} record with id {recordResponse.Id}", nameof(ApplyDataUpdatesToTable));
                                        processDataUpdateData.DataUpdateStats.ServerErrorCount++;
                                        break;
                                }
                            }

                            // DefaultValueHandling.Ignore omits zero counts, so the log shows only
                            // the statuses that occurred.
                            _logger.LogInfoWithSource("DataUpates applied: " + JsonConvert.SerializeObject(
                                processDataUpdateData.DataUpdateStats, 
                                new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore }), 
                                nameof(ApplyDataUpdatesToTable));

                            // If there weren't any updates to the table, mark as completed to stop processing
                            if (!processDataUpdateData.DataUpdateStats.AnyTableFileUpdates())
                            {
                                // This can still become false later. For example, a response of
                                // only Error records reaches here with Success true, then
                                // LogDataUpdateResults turns it false because ServerErrorCount is
                                // 1.
                                processDataUpdateData.DateUpdateResult.Success = true; // No data updates but no errors either
                                processDataUpdateData.IsComplete = true;
                                _logger.LogInfoWithSource($"No {processDataUpdateData.TableName} table updates to apply {processDataUpdateData.IdentifyingText}", nameof(ApplyDataUpdatesToTable));
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        processDataUpdateData.IsComplete = true;
                        _logger.LogErrorWithSource(ex, "Exception while applying data updates " + processDataUpdateData.IdentifyingText, nameof(ApplyDataUpdatesToTable));
                    }
                }
            });
        }

        /// <summary>
        /// Writes the merged table to the staged path, the active path with its extension changed
        /// to ".staged". The active file is not touched here.
        /// </summary>
        private async Task SaveUpdatedDataTableToStageFile<T>(ProcessDataUpdateData<T> processDataUpdateData)
        {
            if (!processDataUpdateData.IsComplete)
            {
                try
                {
                    var stagedFileName = GetDataTableStagedFullPath(processDataUpdateData);

                    // Create directory if needed
                    var dirPath = Path.GetDirectoryName(stagedFileName);
                    // The table subfolder may not exist yet on the first update for a table.
                    if (!Directory.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }

                    // delete any old staged file that may exist
                    var deleted = await DeleteFile(stagedFileName);
                    // A leftover staged file that cannot be removed stops the run, so stale
                    // content is never promoted.
                    if (!deleted)
                    {
                        processDataUpdateData.IsComplete = true;
                        _logger.LogErrorWithSource("Unable to delete " + stagedFileName, nameof(SaveUpdatedDataTableToStageFile));
                    }

                    if (!processDataUpdateData.IsComplete)
                    {
                        // Sort the data by id so the file diff isn't crazy
                        var sortedList = new SortedDictionary<long, DataRecord<T>>(processDataUpdateData.DataTable.Data);
                        // The id-ordered pairs are copied into a plain Dictionary, because the
                        // DataTable's Data property is declared as that type.
                        processDataUpdateData.DataTable.Data = new Dictionary<long, DataRecord<T>>(sortedList);

                        // Indented output makes the file readable and diffable.
                        var dataTableAsJson = JsonConvert.SerializeObject(processDataUpdateData.DataTable, Formatting.Indented);
                        System.IO.File.WriteAllText(stagedFileName, dataTableAsJson);
                        _logger.LogInfoWithSource("Saved staged file to " + stagedFileName, nameof(SaveUpdatedDataTableToStageFile));
                    }

                }
                catch (Exception ex)
                {
                    processDataUpdateData.IsComplete = true;
                    _logger.LogErrorWithSource(ex, "Exception while saving updates to stage file " + processDataUpdateData.IdentifyingText, nameof(SaveUpdatedDataTableToStageFile));
                }
            }
        }

        /// <summary>
        /// Moves the active file aside as "&lt;Name&gt;Data old.json" so it can be restored if
        /// promoting the staged file fails.
        /// </summary>
        private async Task RenameActiveDataTableAsOld<T>(ProcessDataUpdateData<T> processDataUpdateData)
        {
            if (!processDataUpdateData.IsComplete)
            {
                try
                {
                    // cleanup any 'old' version of the file that may be eating up space
                    var oldDataTableFileName = GetOldDataTableFullPath(processDataUpdateData);
                    // File.Move throws when the destination exists, so any earlier old file is
                    // removed first.
                    var deleted = await DeleteFile(oldDataTableFileName);
                    if (!deleted)
                    {
                        processDataUpdateData.IsComplete = true;
                        _logger.LogErrorWithSource("Unable to delete " + oldDataTableFileName, nameof(RenameActiveDataTableAsOld));
                        return;
                    }

                    // Rename the original file as 'old'
                    var dataTableFileName = GetDataTableFullPath(processDataUpdateData);
                    // On the first update for a table there is no active file, and this step
                    // leaves nothing to rotate.
                    if (System.IO.File.Exists(dataTableFileName))
                    {
                        var renamed = await RenameFile(dataTableFileName, oldDataTableFileName);
                        if (!renamed)
                        {
                            processDataUpdateData.IsComplete = true;
                            _logger.LogErrorWithSource($"Unable to rename {dataTableFileName} to {oldDataTableFileName}", nameof(RenameActiveDataTableAsOld));
                            return;
                        }
                        else
                        {
                            _logger.LogInfoWithSource($"Renamed active DataTable file {System.IO.Path.GetFileName(dataTableFileName)} to {System.IO.Path.GetFileName(oldDataTableFileName)} ", nameof(RenameActiveDataTableAsOld));
                        }
                    }

                }
                catch (Exception ex)
                {
                    processDataUpdateData.IsComplete = true;
                    _logger.LogErrorWithSource(ex, "Exception while renaming active data table file " + processDataUpdateData.IdentifyingText, nameof(RenameActiveDataTableAsOld));
                }
            }
        }

        /// <summary>
        /// A successful rename sets Success and TableFileUpdated. RequestDataTableUpdate then
        /// evicts the cached table. If the rename returns false, neither flag is set and cleanup
        /// restores the old file.
        /// </summary>
        private async Task RenameStagedFileToActive<T>(ProcessDataUpdateData<T> processDataUpdateData)
        {
            if (!processDataUpdateData.IsComplete)
            {
                try
                {
                    // Rename the staged file to the table name JSON file name
                    var stagedDataTableFileName = GetDataTableStagedFullPath(processDataUpdateData);
                    var dataTableFileName = GetDataTableFullPath(processDataUpdateData);
                    var renamed = await RenameFile(stagedDataTableFileName, dataTableFileName);
                    if (renamed)
                    {
                        processDataUpdateData.DateUpdateResult.Success = true;
                        processDataUpdateData.DateUpdateResult.TableFileUpdated = true;
                        _logger.LogInfoWithSource($"Renamed staged DataTable file {System.IO.Path.GetFileName(stagedDataTableFileName)} to {System.IO.Path.GetFileName(dataTableFileName)} {processDataUpdateData.IdentifyingText}", nameof(RenameStagedFileToActive));
                    }
                }
                catch (Exception ex)
                {
                    processDataUpdateData.IsComplete = true;
                    _logger.LogErrorWithSource(ex, "Exception while renaming staged file " + processDataUpdateData.IdentifyingText, nameof(RenameStagedFileToActive));
                }
            }

        }

        /// <summary>
        /// Success requires that an earlier step set it and that no record had a server or
        /// deserialization error. Example: a promoted file with DeserializationErrorCount 1 still
        /// logs "failed", even though the new file stays on disk.
        /// </summary>
        private void LogDataUpdateResults<T>(ProcessDataUpdateData<T> processDataUpdateData)
        {
            // Update success is based on there not being any server errors
            // Changes to data on disk isn't required.
            processDataUpdateData.DateUpdateResult.Success = 
                processDataUpdateData.DateUpdateResult.Success 
                    && processDataUpdateData.DataUpdateStats.ServerErrorCount == 0 
                    && processDataUpdateData.DataUpdateStats.DeserializationErrorCount == 0;

            var successText = processDataUpdateData.DateUpdateResult.Success ? "succeeded" : "failed";
            _logger.LogInfoWithSource("Data update " + successText + " " + processDataUpdateData.IdentifyingText, nameof(LogDataUpdateResults));
        }

        /// <summary>
        /// Runs only when the run did not succeed. If the active file is gone but the old one
        /// exists, the old file is renamed back so the table stays readable. Any staged file is
        /// then removed.
        /// </summary>
        private async Task CleanupFailedDataUpdateAttempt<T>(ProcessDataUpdateData<T> processDataUpdateData)
        {
            string originalFile = null;
            string oldFile = null;
            string stagedFile = null;

            if (!processDataUpdateData.DateUpdateResult.Success)
            {
                // If we've potentially disabled the feature by not renaming a valid file back
                originalFile = GetDataTableFullPath(processDataUpdateData);
                oldFile = GetOldDataTableFullPath(processDataUpdateData);

                // Fix the files
                if (!System.IO.File.Exists(originalFile) && System.IO.File.Exists(oldFile))
                {
                    // The result is not checked; a failed rename is logged inside RenameFile.
                    await RenameFile(oldFile, originalFile);
                }

                // cleanup the staged file if there was on  one
                stagedFile = GetDataTableStagedFullPath(processDataUpdateData);
                // DeleteFile treats a missing staged file as success, so this is harmless when no
                // staged file was written.
                await DeleteFile(stagedFile);
            }
        }

        /// <summary>
        /// Removes the client's response file whatever the outcome. Exceptions are logged so the
        /// finally block in ProcessDataUpdateFile completes.
        /// </summary>
        private async Task DeleteDataUpdateFile<T>(ProcessDataUpdateData<T> processDataUpdateData)
        {
            await Task.Run(async () =>
            {
                // cleanup the update staging file
                try
                {
                    await DeleteFile(processDataUpdateData.FileName);
                }
                catch (Exception ex)
                {
                    _logger.LogErrorWithSource(ex, "Exception while deleting data update file " + processDataUpdateData.IdentifyingText, nameof(DeleteDataUpdateFile));
                }
            });
        }
        #endregion Processing updates from Update Client Service


        #region Helper methods

        private void ClearDataTable(UpdateDataTable updateDataTable)
        {
            // Removing a key that is not cached is a no-op.
            _dataTables.TryRemove(updateDataTable, out object dataTable);
        }

        /// <summary>
        /// Reads the first UpdateDataTableAttribute on T, inherited ones included, and returns None
        /// when there is none.
        /// </summary>
        public UpdateDataTable GetUpdateDataTableAttribute<T>()
        {
            var updateDataTable = UpdateDataTable.None;
            if (typeof(T).GetCustomAttributes(typeof(UpdateDataTableAttribute), true).FirstOrDefault() is UpdateDataTableAttribute updateDataTableAttribute)
            {
                updateDataTable = updateDataTableAttribute.UpdateDataTable;
            }

            return updateDataTable;
        }

        /// <summary>
        /// None is the only value treated as invalid, and it is also what an unattributed type maps
        /// to.
        /// </summary>
        public bool IsValidUpdateDataTable(UpdateDataTable updateDataTable)
        {
            return updateDataTable != UpdateDataTable.None;
        }

        /// <summary>
        /// Returns true only when the move completes and the destination then exists. Any exception
        /// is logged and returns false, so callers decide how to react.
        /// </summary>
        private async Task<bool> RenameFile(string originalFileName, string newFileName)
        {
            var result = false;
            await Task.Run(() =>
            {
                try
                {
                    System.IO.File.Move(originalFileName, newFileName);
                    if (System.IO.File.Exists(newFileName))
                    {
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogErrorWithSource(ex, $"Unable to rename file {originalFileName} to {newFileName}", nameof(RenameFile));
                }
            });
            return result;
        }

        /// <summary>
        /// Returns true when the file did not exist or no longer exists after deletion. It returns
        /// false when the file remains or an exception is logged.
        /// </summary>
        private async Task<bool> DeleteFile(string fileName)
        {
            var result = false;
            await Task.Run(() =>
            {
                try
                {
                    if (System.IO.File.Exists(fileName))
                    {
                        System.IO.File.Delete(fileName);
                        result = !System.IO.File.Exists(fileName);
                    }
                    else
                    {
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogErrorWithSource(ex, "Unable to delete file " + fileName, nameof(DeleteFile));
                }

            });
            return result;
        }

        /// <summary>
        /// For a table enum named Name, gives &lt;folder&gt;\Name\NameData.json.
        /// </summary>
        private string GetDataTableFullPath(IDataTableRequest dataTableRequest)
        {
            return Path.Combine(GetDataTableDirectory(dataTableRequest), GetDataTableFileName(dataTableRequest));
        }

        private string GetDataTableDirectory(IDataTableRequest dataTableRequest)
        {
            // Determine file path of data file 
            var tableName = dataTableRequest.TableName.ToString();
            string dataFolder = null;
            // When FileType is null or unmapped, the default folder is used. TryGetValue may set
            // dataFolder to null on a miss, which is why it is reassigned here.
            if (!dataTableRequest.FileType.HasValue || !FilePaths.TypeMappings.TryGetValue(dataTableRequest.FileType.Value, out dataFolder))
            {
                dataFolder = _defaultDataFolder;
            }
            return Path.Combine(dataFolder, tableName);
        }

        private string GetDataTableFileName(IDataTableRequest dataTableRequest)
        {
            var tableName = dataTableRequest.TableName.ToString();
            return tableName + "Data.json";
        }

        /// <summary>
        /// ChangeExtension swaps ".json" for ".staged", keeping the staged file in the same folder
        /// as the active one.
        /// </summary>
        private string GetDataTableStagedFullPath(IDataTableRequest dataTableRequest)
        {
            return Path.ChangeExtension(GetDataTableFullPath(dataTableRequest), ".staged");
        }

        private string GetOldDataTableFileName(IDataTableRequest dataTableRequest)
        {
            var tableName = dataTableRequest.TableName.ToString();
            // The space in "Data old" keeps the old file's name distinct from the active and
            // staged names in the same folder.
            return tableName + "Data old.json";
        }

        private string GetOldDataTableFullPath(IDataTableRequest dataTableRequest)
        {
            return Path.Combine(GetDataTableDirectory(dataTableRequest), GetOldDataTableFileName(dataTableRequest));
        }


        #endregion

    }
}
