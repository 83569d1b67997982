/*
 * Keeps an in-memory snapshot of kiosk profile data, currently only products, and refreshes the
 * stored product table from the Kiosk Engine API through the data table service. A scheduled job
 * or caller starts TriggerProductDataUpdate, which persists an attempt record, collects product
 * ids, asks the table service to update, and persists a success record. A table write that changes
 * a file flags that table type as pending, and GetProfileDataInstance rebuilds the snapshot. The
 * snapshot, the pending flags and the rebuild lock are static, so every scoped instance of the
 * service shares them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.DataTableService;
using KioskClientService.API.Services.KioskEngineApi;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.ProfileData
{
    public class ProfileDataService : IProfileDataService
    {

        private readonly ILogger<ProfileDataService> _logger;
        private readonly IKioskEngineApiProfileDataClient _kioskEngineApiProfileDataClient;
        private readonly ProfileDataConfiguration _profileDataConfiguration;
        private readonly IPersistentDataCacheService _persistentDataCacheService;
        private readonly ProfileDataSettings _profileDataSettings;
        private readonly IDataTableService _dataTableService;
        /// <summary>
        /// Shared by all instances; null until the first successful GetProfileDataInstance call,
        /// and HasPendingUpdates reports true while it is null.
        /// </summary>
        private static ProfileDataInstance _profileDataInstance;

        /// <summary>
        /// Used as a set of table types whose files changed since the last snapshot rebuild; the
        /// bool value is never read, so TryAdd on a type already present changes nothing.
        /// </summary>
        private static ConcurrentDictionary<Type, bool> _pendingTableUpdates = new ConcurrentDictionary<Type, bool>();
        private const string ProfileDataUpdateStatusFileName = "ProfileDataUpdateStatus.json";
        /// <summary>
        /// A lock flag for snapshot rebuilds: 0 means free and 1 means a rebuild is running. It is
        /// taken with Interlocked.CompareExchange.
        /// </summary>
        private static int _processingProfileDataInstanceChanges = 0;

        public ProfileDataService(ILogger<ProfileDataService> logger,IKioskEngineApiProfileDataClient kioskEngineApiProfileDataClient,
                                 IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration,
                                 IApplicationSettings applicationSettings, IPersistentDataCacheService persistentDataCacheService,
                                 IDataTableService dataTableService)
        {
            _logger = logger;
            _kioskEngineApiProfileDataClient = kioskEngineApiProfileDataClient;
            _profileDataConfiguration = optionsSnapshotKioskConfiguration.ProfileData;
            _profileDataSettings = applicationSettings.AppSettings.ProfileDataSettings;
            _persistentDataCacheService = persistentDataCacheService;
            _dataTableService = dataTableService;
        }

        public GetProfileDataInstancePendingUpdateResponse HasPendingUpdates()
        {
            var response = new GetProfileDataInstancePendingUpdateResponse();
            try
            {
                // A missing snapshot counts as pending, so callers are told to fetch one even
                // before any table update has happened.
                response.HasPendingUpdate = _profileDataInstance == null || _pendingTableUpdates.Any();
            }
            catch (Exception ex)
            {
                _logger.LogErrorWithSource(ex, "Unable to get pending updates");
                response.StatusCode = HttpStatusCode.InternalServerError;
            }

            return response;
        }

        public async Task<GetProfileDataInstanceResponse> GetProfileDataInstance(bool refreshFromFiles = false)
        {
            var response = new GetProfileDataInstanceResponse();

            // CompareExchange writes 1 only if the flag is 0 and returns the old value. A result
            // of 1 means another call holds the lock, and this call fails at once with 500 instead
            // of waiting.
            if (Interlocked.CompareExchange(ref _processingProfileDataInstanceChanges, 1, 0) == 1)
            {
                _logger.LogInfoWithSource("Locking prevented getting ProfileDataInstance");
                response.StatusCode = HttpStatusCode.InternalServerError;
                return response;
            }

            try
            {
                // The snapshot is rebuilt only on first use or when asked; otherwise every caller
                // gets the same shared object.
                if (_profileDataInstance == null || refreshFromFiles)
                {
                    // Flags are cleared before the tables are read, so a table write flagged after
                    // this point stays pending and triggers another rebuild.
                    _pendingTableUpdates.Clear();

                    var tempProfileDataInstance = new ProfileDataInstance()
                    {
                        Products = (await _dataTableService.GetDataTable<Product>())?.GetData(),
                    };

                    // The finished object is assigned only after the table read succeeds, so an
                    // exception leaves the previous snapshot in place.
                    _profileDataInstance = tempProfileDataInstance;
                }

                response.ProfileDataInstance = _profileDataInstance;

            }
            catch (Exception ex)
            {
                _logger.LogErrorWithSource(ex, "Exception while getting ProfileDataInstance");
                response.StatusCode = HttpStatusCode.InternalServerError;
            }
            finally
            {
                // Reached only by the call that took the lock, because a call that failed
                // CompareExchange returns before the try block.
                _processingProfileDataInstanceChanges = 0;
            }

            return response;
        }

        /// <summary>
        /// Scheduled to run in background job.
        /// </summary>
        public async Task ExecuteScheduledDataUpdateIfNeeded()
        {
            //Only triggering Product update for now.
            var dataTableUpdateStatus = await GetDataTableUpdateStatus<Product>();
            // When no status entry exists for the Product table, or the status file could not be
            // read, the null check falls to true and an update runs.
            if (dataTableUpdateStatus?.IsDataTableUpdateNeeded(_profileDataSettings) ?? true)
            {
                _logger.LogInfoWithSource($"Scheduled DataUpdate DataTable: {dataTableUpdateStatus?.UpdateDataTable}, LastUpdateAttempt: {dataTableUpdateStatus?.LastUpdateAttempt}, NextRetryIntervalMinutes: {dataTableUpdateStatus?.NextRetryIntervalMinutes},  LastSuccessfullUpdate: {dataTableUpdateStatus?.LastSuccessfullUpdate}");
                await TriggerProductDataUpdate();
            }
        }
        /// <summary>
        /// Finds the status entry whose UpdateDataTable matches the attribute on T, or returns
        /// null. A caller that passes an already loaded status gets an entry inside that same
        /// object, so changing the entry changes what the caller later writes.
        /// </summary>
        private async Task<DataTableUpdateStatus> GetDataTableUpdateStatus<T>(ProfileDataUpdateStatus profileDataUpdateStatus = null)
        {
            var updateDataTable = _dataTableService.GetUpdateDataTableAttribute<T>();
            profileDataUpdateStatus = profileDataUpdateStatus ?? await GetProfileDataUpdateStatusFromPersistentDataCacheService();
            var dataTableUpdateStatus = profileDataUpdateStatus?.UpdateStatusList
                                                ?.FirstOrDefault(x => x.UpdateDataTable == updateDataTable);
            return dataTableUpdateStatus;
        }


        /// <summary>
        /// Returns null when the cache read gives no data. Returns an empty ProfileDataUpdateStatus
        /// when the read throws, so callers must handle both.
        /// </summary>
        private async Task<ProfileDataUpdateStatus> GetProfileDataUpdateStatusFromPersistentDataCacheService()
        {
            var result = new ProfileDataUpdateStatus();
            try
            {
                var profileDataUpdateStatus = await _persistentDataCacheService.Read<ProfileDataUpdateStatus>(ProfileDataUpdateStatusFileName, 
                                                                                            true, false);
                result = profileDataUpdateStatus?.Data;
            }
            catch (Exception ex)
            {
                _logger.LogErrorWithSource(ex, "Exception getting ProfileDataUpdateStatus");
            }
            return result;
        }

        public async Task<DataTable<Product>> GetProducts()
        {
            var products = await _dataTableService.GetDataTable<Product>();
            return products;
        }

        /// <summary>
        /// Saves the attempt time and lets the entry apply BackoffRetryInterval with the settings
        /// before any network work starts.
        /// </summary>
        private async Task<bool> RecordUpdateAttempt<T>()
        {
            var result = await WriteDataTableUpdateStatus<T>((dataTableUpdateStatus) => 
            {
                dataTableUpdateStatus.LastUpdateAttempt = DateTime.Now;
                dataTableUpdateStatus.BackoffRetryInterval(_profileDataSettings); 

            });
            return result;
        }


        /// <summary>
        /// Saves the success time and lets the entry reset its retry interval through
        /// InitializeNextRetryInterval.
        /// </summary>
        private async Task<bool> RecordUpdateSuccess<T>()
        {
            var result =  await WriteDataTableUpdateStatus<T>((dataTableUpdateStatus) => 
            {
                dataTableUpdateStatus.LastSuccessfullUpdate = DateTime.Now; 
                dataTableUpdateStatus.InitializeNextRetryInterval(_profileDataSettings);
            });
            return result;
        }


        /// <summary>
        /// A read-modify-write of the whole status file: it loads every table's entry, changes or
        /// creates the entry for T, and writes the file back. It returns false without writing when
        /// T has no valid update table attribute.
        /// </summary>
        private async Task<bool> WriteDataTableUpdateStatus<T>(Action<DataTableUpdateStatus> updateAction)
        {
            ProfileDataUpdateStatus profileDataUpdateStatus = await GetProfileDataUpdateStatusFromPersistentDataCacheService();
            profileDataUpdateStatus = profileDataUpdateStatus ?? new ProfileDataUpdateStatus();

            var updateDataTable = _dataTableService.GetUpdateDataTableAttribute<T>();
            if (!_dataTableService.IsValidUpdateDataTable(updateDataTable))
                return false;

            // The loaded object is passed in, so the entry changed below belongs to the object
            // written to the file.
            var dataTableUpdateStatus = await GetDataTableUpdateStatus<T>(profileDataUpdateStatus);
            if (dataTableUpdateStatus == null)
            {
                dataTableUpdateStatus = new DataTableUpdateStatus()
                {
                    UpdateDataTable = updateDataTable
                };
                // A new table gets an entry on its first recorded attempt, and later reads find it
                // by its UpdateDataTable.
                profileDataUpdateStatus.UpdateStatusList.Add(dataTableUpdateStatus);
            }

            updateAction?.Invoke(dataTableUpdateStatus);

            var success = await _persistentDataCacheService.Write(profileDataUpdateStatus, ProfileDataUpdateStatusFileName);
            return success;
        }

        public async Task<TriggerProductDataUpdateResponse> TriggerProductDataUpdate()
        {
            var response = new TriggerProductDataUpdateResponse();
            try
            {
                // The attempt is recorded first, so a later failure or exception still leaves its
                // time and backoff in the status file. If recording fails, the method returns
                // without contacting the Kiosk Engine.
                var success = await RecordUpdateAttempt<Product>();
                if (!success)
                {
                    _logger.LogErrorWithSource("Error while recording data update attempt for Product");
                    return response;
                }

                var productIdsForKioskResponse = await GetProductIdsForKiosk();
                if (productIdsForKioskResponse?.Success != true)
                {
                    response.StatusCode = HttpStatusCode.InternalServerError;
                    return response;
                }

                // This request covers the stored, kiosk and group ids gathered in
                // GetProductIdsForKiosk.
                var result = await RequestDataTableUpdate<Product>(productIdsForKioskResponse.RecordRequests);


                //trigger updates for any missing products found in product groups
                var missingProductIds = await GetMissingProductIdsFromProductGroups();
                if (missingProductIds.Any())
                {
                    _logger.LogInfoWithSource($"Triggering update of {missingProductIds.Count} that were found in product groups");
                    var missingProductRecordRequests = new List<RecordRequest>();
                    missingProductIds.ForEach(eachMissingProductId => missingProductRecordRequests.Add(new RecordRequest() { Id = eachMissingProductId }));
                    var missingProductResult = await RequestDataTableUpdate<Product>(missingProductRecordRequests);
                    // The two passes combine: the result succeeds only if both do, and the file
                    // counts as updated if either pass changed it. For example, true then false
                    // gives false, which returns 500 and records no success.
                    result.Success &= missingProductResult.Success;
                    result.TableFileUpdated |= missingProductResult.TableFileUpdated;
                }

                response.StatusCode = result.Success ? HttpStatusCode.OK : HttpStatusCode.InternalServerError;

                if (result.Success)
                {
                    await RecordUpdateSuccess<Product>();
                }
            }
            catch (Exception ex)
            {
                response.StatusCode = HttpStatusCode.InternalServerError;
                _logger.LogErrorWithSource(ex, "Exception while trigger product data update");
            }

            return response;
        }

        private async Task<DataUpdateResult> RequestDataTableUpdate<T>(List<RecordRequest> recordRequests)
        {
            // With updates disabled the result reports failure, so TriggerProductDataUpdate
            // returns 500 and records no success.
            if (!_profileDataConfiguration.ProfileDataUpdateEnabled)
            {
                _logger.LogWarningWithSource("DataTable update disabled by configuration setting ProfileDataUpdateEnabled");
                return new DataUpdateResult() { Success = false };
            }

            var result = await _dataTableService.RequestDataTableUpdate<T>(recordRequests);

            // Only a changed table file flags T, so HasPendingUpdates stays false for updates that
            // changed nothing.
            if (result?.TableFileUpdated == true)
                _pendingTableUpdates.TryAdd(typeof(T), true);

            return result;
        }

        /// <summary>
        /// Adds the requested products and then one further pass for products named in their
        /// product groups but absent from the table. Products added in that second pass are not
        /// searched for further group members.
        /// </summary>
        public async Task<AddDataRecordResponse<Product>> AddProducts(List<long> productIds)
        {
            var firstPassResponse = await AddDataRecords<Product>(productIds);

            //look for producy group product ids missing from the product table and add them
            if (firstPassResponse.StatusCode == HttpStatusCode.OK)
            {
                var missingProductIds = await GetMissingProductIdsFromProductGroups(firstPassResponse.DataObjects);
                if (missingProductIds != null && missingProductIds.Any())
                {
                    //call into the Kiosk Engine api to get product data for the missing product ids
                    var missingProductsResponse = await AddDataRecords<Product>(missingProductIds);
                    if (missingProductsResponse.StatusCode == HttpStatusCode.OK)
                        firstPassResponse.DataObjects.AddRange(missingProductsResponse.DataObjects);

                    firstPassResponse.StatusCode = missingProductsResponse.StatusCode;
                }
            }

            return firstPassResponse;
        }


        private async Task<AddDataRecordResponse<T>> AddDataRecords<T>(List<long> ids)
        {
            // Returns a 500 response instead of calling the table service, so AddProducts skips
            // its second pass.
            if (!_profileDataConfiguration.ProfileDataUpdateEnabled)
            {
                _logger.LogWarningWithSource("Add DataRecords disabled by configuration setting ProfileDataUpdateEnabled");
                return new AddDataRecordResponse<T>() { StatusCode = HttpStatusCode.InternalServerError };
            }

            var response = await _dataTableService.AddDataRecords<T>(ids);
            // As in RequestDataTableUpdate, only a changed table file flags the type for the next
            // snapshot rebuild.
            if (response?.TableFileUpdated == true)
                _pendingTableUpdates.TryAdd(typeof(T), true);

            return response;
        }

        /// <summary>
        /// Builds the set of product ids to request by combining stored ids, ids the Kiosk Engine
        /// lists for this kiosk, and ids missing from product groups. Example: stored {1,2}, kiosk
        /// {2,3} and missing {4} give requests for 1, 2, 3 and 4.
        /// </summary>
        private async Task<GetProductIdsForKioskResponse> GetProductIdsForKiosk()
        {
            var response = new GetProductIdsForKioskResponse();

            var productIds = new HashSet<long>();

            //Get existing Product ids to phase in missing product ids
            var existingProductIds = await _dataTableService.GetExistingDataRecordIds<Product>();
            // Stored ids are kept in the request, so products already in the table stay requested
            // alongside those reported by the kiosk.
            productIds.UnionWith(existingProductIds);

            //Get product ids from Kiosk
            var getKioskProductIdsResponse = await _kioskEngineApiProfileDataClient.GetKioskProductIds();
            if (getKioskProductIdsResponse?.StatusCode != HttpStatusCode.OK)
            {
                _logger.LogErrorWithSource("Unable to get product ids for kiosk from Kiosk Engine");
                // Success stays false here, which makes TriggerProductDataUpdate return 500.
                return response;
            }

            productIds.UnionWith(getKioskProductIdsResponse.Response.Content);

            // Counts the list as the Kiosk Engine returned it, before the HashSet removes
            // duplicates.
            var productIdStatistics = new ProductIdStatistics() { ProductsFromKiosk = getKioskProductIdsResponse.Response.Content.Count };

            var missingProductIds = await GetMissingProductIdsFromProductGroups();
            productIds.UnionWith(missingProductIds);

            foreach (var productId in productIds)
            {
                response.RecordRequests.Add(new RecordRequest() { Id = productId });
            }

            response.Success = true;

            _logger.LogInfoWithSource("Kiosk Product ids count: " + JsonConvert.SerializeObject(productIdStatistics));
            return response;
        }

        /// <summary>
        /// Reads the stored Product table and checks its product groups. An empty or missing table
        /// gives an empty list without a lookup.
        /// </summary>
        private async Task<List<long>> GetMissingProductIdsFromProductGroups()
        {
            List<long> result = new List<long>();
            var existingProducts = await GetProducts();
            if (existingProducts?.Data?.Any() == true)
            {
                var currentProducts = new List<Product>();
                // Each table entry wraps the product in Value.Data, which is unwrapped here so the
                // overload gets plain products.
                currentProducts.AddRange(existingProducts.Data.ToList().Select(x => x.Value.Data));
                result = await GetMissingProductIdsFromProductGroups(currentProducts);
            }

            return result;
        }

        /// <summary>
        /// Gathers every product id listed in the product formats of each product's group, skipping
        /// the product's own id. It then asks the table service which of those ids are not stored.
        /// </summary>
        private async Task<List<long>> GetMissingProductIdsFromProductGroups(List<Product> products)
        {
            var results = new List<long>();
            if (products?.Any() == true)
            {
                var eachProductGroupProductId = new List<long>();
                foreach (var eachProduct in products)
                {
                    if (eachProduct.ProductGroup?.ProductFormats?.Any() == true)
                    {
                        foreach (var eachProductFormat in eachProduct.ProductGroup.ProductFormats)
                        {
                            if (eachProduct.ProductId != eachProductFormat.ProductId)
                                eachProductGroupProductId.Add(eachProductFormat.ProductId);
                        }
                    }
                }

                // The id list may repeat an id when several products share a group. Only the
                // MissingIds of the returned result are used.
                var missingProductIdsFromProductTable = await _dataTableService.GetDataObjects<Product>(eachProductGroupProductId);
                results.AddRange(missingProductIdsFromProductTable.MissingIds);
            }

            return results;
        }

        /// <summary>
        /// The success flag and record requests built by GetProductIdsForKiosk; RecordRequests
        /// starts empty rather than null.
        /// </summary>
        private class GetProductIdsForKioskResponse
        {
            public bool Success { get; set; }
            public List<RecordRequest> RecordRequests { get; set; } = new List<RecordRequest>();
        }

        /// <summary>
        /// Serialized to JSON for the info log written at the end of GetProductIdsForKiosk.
        /// </summary>
        private class ProductIdStatistics
        {
            public int ProductsFromKiosk { get; set; }
            public int ProductsFromProductGroups { get; set; }
        }
    }

    public static class ProfileDataServiceExtensions{

        /// <summary>
        /// Both services are registered as scoped, but the snapshot, pending flags and lock are
        /// static, so each scope shares that state.
        /// </summary>
        public static IServiceCollection AddProfileDataService(this IServiceCollection services)
        {
            services.AddScoped<IProfileDataService, ProfileDataService>();
            services.AddScoped<IProfileDataJob, ProfileDataJob>();
            return services;
        }
    }

}
