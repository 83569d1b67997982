using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.Rental.Model.KioskClientService.Inventory;

namespace Brarito.Rental.Services.KioskClientService.Inventory
{
    public class KioskClientServiceInventory : BaseKioskClientService, Brarito.Rental.Model.KioskClientService.Inventory.IKioskClientServiceInventory
    {
        public KioskClientServiceInventory()
        {
            // Register the message processors with the QueueService
            Brarito.KioskEngine.ComponentModel.IQueueService queueSvc = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IQueueService>();
            if (queueSvc != null)
            {
                // The queue processor is registered from the constructor, so every new instance
                // registers it again. If the QueueService is not registered yet, queued merch
                // status updates are only logged as an error here and no processor is added.
                queueSvc.RegisterMessageProcessorService(new KcsUpdateMerchStatusMessageProcessorService());
            }
            else
            {
                Brarito.Core.LogHelper.Instance.Log("Error in KioskClientServiceInventory.  Unable to find QueueService.");
            }
        }

        #region Member Variables

        const string _apiPath = "api/inventory";

        #endregion

        /// <summary>
        /// Returns a list of merchandizing orders for the kiosk station.
        /// </summary>
        /// <returns>IGetMerchandizingOrdersResponse object.</returns>
        public Brarito.Rental.Model.KioskClientService.Inventory.IGetMerchandizingOrdersResponse GetCurrentMerchandizingOrders()
        {
            // The timeout is in milliseconds. With no IConfiguration registered it falls back to
            // 60000, which is 60 s.
            BaseClientService.WebResult<GetMerchandizingOrdersResponse> apiWebRequest = ExecuteWebRequest<GetMerchandizingOrdersResponse>(new System.Uri(KioskClientServiceBaseUrl + "/" + _apiPath + "/MerchandizingOrders"), null, "GET", Brarito.Core.ServiceLocator.Instance.GetService<Brarito.Rental.Model.IConfiguration>()?.KioskClientServiceGetMerchandizingOrdersTimeout ?? 60000);
            LogResponse<GetMerchandizingOrdersResponse>("KioskClientServiceInventory.GetCurrentMerchandizingOrders", apiWebRequest);
            // This returns null when there is no web result, so callers must handle a null
            // response as well as an unsuccessful one.
            return apiWebRequest?.Response;
        }


        /// <summary>
        /// Sends a list containing the status changes for one or more discs.
        /// </summary>
        /// <param name="updates">The update list - MerchStatusUpdate containing the discs information.</param>
        /// <returns>ViewModel.MerchandizingStatusUpdateResponse containing request failure details.</returns>
        public Brarito.Rental.Model.KioskClientService.Inventory.IUpdateMerchandizingStatusResponse SendMerchandizingStatusUpdates(List<MerchStatusUpdate> updates)
        {
            // A null or empty list never reaches the service. The caller gets a failed response
            // built here, with no FailedBarcodes and no Error.
            if (updates != null && updates.Count > 0)
            {
                // This uses the merchandizing-orders timeout setting, not a separate one, and
                // falls back to 60000 ms (60 s) when no configuration is registered.
                BaseClientService.WebResult<UpdateMerchandizingStatusResponse> apiWebRequest = ExecuteWebRequest<UpdateMerchandizingStatusResponse>(new System.Uri(KioskClientServiceBaseUrl + "/" + _apiPath + "/updatemerchandizingstatus"), updates, "POST", Brarito.Core.ServiceLocator.Instance.GetService<Brarito.Rental.Model.IConfiguration>()?.KioskClientServiceGetMerchandizingOrdersTimeout ?? 60000);
                LogResponse<UpdateMerchandizingStatusResponse>("KioskClientServiceInventory.SendMerchandizingStatusUpdates", apiWebRequest);
                return apiWebRequest?.Response;
            }
            else
            {
                Brarito.Core.LogHelper.Instance.Log("Error in KioskClientServiceInventory.SendMerchandizingStatusUpdates. No updates specified.");
                return new UpdateMerchandizingStatusResponse() { Success = false };
            }
        }


        /// <summary>
        /// Processes any items in the outbound merchandiz status update queue and sends the updates to the API.
        /// </summary>
        /// <param name="payload">byte array</param>
        /// <returns>Dictionary containing merchandizing status response (if it was retrieved).</returns>
        /// <remarks>
        /// This is passed to the QueueService as a method to invoke to process queued items.  This method is defined as follows:
        /// IDictionary<string, object> KioskClientServiceInventory.ProcessQueuedMerchandStatusUpdates(byte[])
        /// </remarks>
        public IDictionary<string, object> ProcessQueuedMerchandStatusUpdates(byte[] payload)
        {
            // "success" starts false, so the exception path and any early return leave it false.
            // Callers of the queue processor read these keys by name, so the names "success",
            // "FailedUpdates", "message" and "ExceptionRaised" must stay as they are.
            Dictionary<string, object> responseDict = new Dictionary<string, object>() { { "success", false } };
            try
            {
                // Get the MerchStatusUpdate payload
                List<MerchStatusUpdate> updates = System.Text.Encoding.ASCII.GetString(payload).ToObject<List<MerchStatusUpdate>>();
                Brarito.Core.LogHelper.Instance.Log("KioskClientServiceInventory.ProcessQueuedMerchandStatusUpdates sending {0} status updates.", updates?.Count ?? 0);

                // Send to the API
                Brarito.Rental.Model.KioskClientService.Inventory.IUpdateMerchandizingStatusResponse apiResponse = SendMerchandizingStatusUpdates(updates);
                if(apiResponse != null && apiResponse.Success)
                {
                    responseDict["success"] = true;
                    // On success only the barcodes the service rejected are passed back under
                    // "FailedUpdates", so a partly accepted batch still counts as a success.
                    responseDict["FailedUpdates"] = apiResponse.FailedBarcodes;
                    responseDict["message"] = apiResponse.Error;
                }
                else
                {
                    // On any failure the whole decoded batch is reported as failed, not only the
                    // rejected barcodes. A null response or an empty batch lands here too, so the
                    // queue sees every update as unsent.
                    responseDict["FailedUpdates"] = updates;
                    responseDict["message"] = apiResponse?.Error;
                }
            }
            catch (Exception ex)
            {
                Brarito.Core.LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceInventory.ProcessQueuedMerchandStatusUpdates.", ex);
                // "FailedUpdates" is not set on this path, so callers must check "ExceptionRaised"
                // before reading it.
                responseDict["ExceptionRaised"] = true;
            }

            return responseDict;
        }

        /// <summary>
        /// Sends a snapshot of the items currently in stock for the kiosk.
        /// </summary>
        /// <param name="storeNumber">The store number.</param>
        /// <param name="items">List<InventoryItem> of the inventory</param>
        /// <returns>Brarito.KioskEngine.ComponentModel.KioskServices.IKioskClientServiceResult</returns>
        public Brarito.KioskEngine.ComponentModel.KioskServices.IKioskClientServiceResult Snapshot(string storeNumber, IEnumerable<Brarito.Rental.Model.IInventoryItem> items)
        {
            KioskClientServiceResult result = new KioskClientServiceResult();

            try
            {
                // Create the inventory snapshot message request
                var message = new { MessageId = Guid.NewGuid(), StoreNumber = Int32.Parse(storeNumber), Items = items };
                // The whole item list is serialized into the log, so the log entry grows with the
                // stock count.
                Brarito.Core.LogHelper.Instance.Log("KioskClientServiceInventory.Snapshot - sending inventory snapshot request of {0}", message.ToJson());

                // Snapshots use their own timeout, which defaults to 60000 ms because the item
                // list can be large.
                int timeout = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.Rental.Model.IConfiguration>()?.KioskClientServiceInventorySnapshotTimeout ?? 60000;

                // Execute the API request
                var apiWebRequest = ExecuteWebRequest<Brarito.Rental.Model.BaseResponse>(new System.Uri(KioskClientServiceBaseUrl + "/" + _apiPath + "/sync"), message, "POST", timeout);
                LogResponse<Brarito.Rental.Model.BaseResponse>("KioskClientServiceInventory.Snapshot", apiWebRequest);
                // Only a transport-level Success status lets the code read Response. Any other
                // status is reported with the generic "(V000)" code.
                if (apiWebRequest.ExceptionStatus == Brarito.Rental.Services.Client.ExceptionStatus.Success)
                {
                    // Check if the API returned success
                    if (apiWebRequest.Response.Success)
                    {
                        Brarito.Core.LogHelper.Instance.Log("KioskClientServiceInventory.Snapshot - Api call successful");
                        result.Success = true;
                    }
                    else
                    {
                        result.Success = false;
                        string message1error = string.Format("KioskClientServiceInventory.Snapshot - Api call failed server side with the following status code: {0}", apiWebRequest.Response.StatusCode);
                        // Only the first server error is kept. If the service returns no errors,
                        // the result fails with Error left null.
                        Brarito.Rental.Model.Error error = apiWebRequest.Response.Errors.FirstOrDefault();
                        if (error != null)
                        {
                            message1error += $", error: {error.Code}, {error.Message}";
                            result.Error = Brarito.KioskEngine.ComponentModel.Error.NewError(error.Code, message1error, string.Empty);
                        }
                        Brarito.Core.LogHelper.Instance.Log(message1error);
                    }
                }
                else
                {
                    // If we did not get a successful service status code, fail the request
                    string msgarw1err = string.Format("KioskClientServiceInventory.Snapshot - api call returned result code: {0}", apiWebRequest.ExceptionStatus);
                    Brarito.Core.LogHelper.Instance.Log(msgarw1err);
                    result.Success = false;
                    // "(V000)" is the code used for every client-side failure, both transport
                    // failures and exceptions, so it can be told apart from codes returned by the
                    // server.
                    result.Error = Brarito.KioskEngine.ComponentModel.Error.NewError("(V000)", msgarw1err, string.Empty);
                }
            }
            catch (Exception ex)
            {
                string msg = "KioskClientServiceInventory.Snapshot - An unhandled exception was raised!";
                Brarito.Core.LogHelper.Instance.Log(msg, ex);
                result.Success = false;
                result.Error = Brarito.KioskEngine.ComponentModel.Error.NewError("(V000)", msg, ex.Message);
            }
            
            return result;
        }

        /// <summary>
        /// Sends a snapshot of the items currently in stock for the kiosk.
        /// </summary>
        /// <param name="storeNumber">The store number.</param>
        /// <param name="items">List<InventoryItem> of the inventory</param>
        public async System.Threading.Tasks.Task<Brarito.KioskEngine.ComponentModel.KioskServices.IKioskClientServiceResult> SnapshotAsync(string storeNumber, IEnumerable<Brarito.Rental.Model.IInventoryItem> items)
        {
            // This only runs the blocking call on a pool thread. The web request itself still
            // blocks that thread until it finishes or times out.
            return await Task.Run(() =>
            {
                return Snapshot(storeNumber, items);
            });
        }

        /// <summary>
        /// Sends a disc action within the specified disc action job.
        /// </summary>
        /// <param name="storeNumber">The store number.</param>
        /// <param name="userName">The username executing the action.</param>
        /// <param name="jobName">The name of the job within which the action is contained.</param>
        /// <param name="jobTimestamp">The unique timestamp of the job within which the action is contained.</param>
        /// <param name="actionList">The list of property dictionaries comprising the action: "Action", "Barcode", optional "Type".</param>
        /// <returns>Brarito.KioskEngine.ComponentModel.KioskServices.IKioskClientServiceResult</returns>
        public Brarito.KioskEngine.ComponentModel.KioskServices.IKioskClientServiceResult DiscAction(string storeNumber, string userName, string jobName, DateTime jobTimestamp, List<Dictionary<string,string>> actionList)
        {
            KioskClientServiceResult result = new KioskClientServiceResult();

            try
            {
                // Create the disc action message request
                var message = new { MessageId = Guid.NewGuid(), StoreNumber = Int32.Parse(storeNumber), UserName = userName, JobName = jobName, JobTimestamp = jobTimestamp, Actions = actionList };
                Brarito.Core.LogHelper.Instance.Log("KioskClientServiceInventory.DiscAction - sending disc action request of {0}", message.ToJson());

                // Disc actions default to 10000 ms (10 s), shorter than the snapshot's 60000 ms.
                int timeout = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.Rental.Model.IConfiguration>()?.KioskClientServiceDiscActionTimeout ?? 10000;

                // Execute the API request
                var apiWebRequest = ExecuteWebRequest<Brarito.Rental.Model.BaseResponse>(new System.Uri(KioskClientServiceBaseUrl + "/" + _apiPath + "/discaction"), message, "POST", timeout);
                LogResponse<Brarito.Rental.Model.BaseResponse>("KioskClientServiceInventory.DiscAction", apiWebRequest);
                if (apiWebRequest.ExceptionStatus == Brarito.Rental.Services.Client.ExceptionStatus.Success)
                {
                    // Check if the API returned success
                    if (apiWebRequest.Response.Success)
                    {
                        Brarito.Core.LogHelper.Instance.Log("KioskClientServiceInventory.DiscAction - Api call successful");
                        result.Success = true;
                    }
                    else
                    {
                        result.Success = false;
                        string message1error = string.Format("KioskClientServiceInventory.DiscAction - Api call failed server side with the following status code: {0}", apiWebRequest.Response.StatusCode);
                        // As in Snapshot, only the first server error is kept, and with no errors
                        // the failed result has a null Error.
                        Brarito.Rental.Model.Error error = apiWebRequest.Response.Errors.FirstOrDefault();
                        if (error != null)
                        {
                            message1error += $", error: {error.Code}, {error.Message}";
                            result.Error = Brarito.KioskEngine.ComponentModel.Error.NewError(error.Code, message1error, string.Empty);
                        }
                        Brarito.Core.LogHelper.Instance.Log(message1error);
                    }
                }
                else
                {
                    // If we did not get a successful service status code, fail the request
                    string msgarw1err = string.Format("KioskClientServiceInventory.DiscAction - api call returned result code: {0}", apiWebRequest.ExceptionStatus);
                    Brarito.Core.LogHelper.Instance.Log(msgarw1err);
                    result.Success = false;
                    result.Error = Brarito.KioskEngine.ComponentModel.Error.NewError("(V000)", msgarw1err, string.Empty);
                }
            }
            catch (Exception ex)
            {
                string msg = "KioskClientServiceInventory.DiscAction - An unhandled exception was raised!";
                Brarito.Core.LogHelper.Instance.Log(msg, ex);
                result.Success = false;
                result.Error = Brarito.KioskEngine.ComponentModel.Error.NewError("(V000)", msg, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Sends a disc action within the specified disc action job.
        /// </summary>
        /// <param name="storeNumber">The store number.</param>
        /// <param name="userName">The username executing the action.</param>
        /// <param name="jobName">The name of the job within which the action is contained.</param>
        /// <param name="jobTimestamp">The unique timestamp of the job within which the action is contained.</param>
        /// <param name="actionList">The list of property dictionaries comprising the action: "Action", "Barcode", optional "Type".</param>
        public async System.Threading.Tasks.Task<Brarito.KioskEngine.ComponentModel.KioskServices.IKioskClientServiceResult> DiscActionAsync(string storeNumber, string userName, string jobName, DateTime jobTimestamp, List<Dictionary<string, string>> actionList)
        {
            return await Task.Run(() =>
            {
                return DiscAction(storeNumber, userName, jobName, jobTimestamp, actionList);
            });
        }


        /// <summary>
        /// Sends a disc fraud event.
        /// </summary>
        /// <param name="storeNumber">The store number.</param>
        /// <param name="barcode">The concerned barcode.</param>
        /// <param name="readTime">The timestamp of when the read occurred.</param>
        /// <param name="properties">The read data containing X,Y,Z read coordinates.</param>
        /// <returns>Brarito.KioskEngine.ComponentModel.KioskServices.IKioskClientServiceResult</returns>
        public Brarito.KioskEngine.ComponentModel.KioskServices.IKioskClientServiceResult DiscFraud(string storeNumber, string barcode, DateTime readTime, Dictionary<string, string> properties)
        {
            KioskClientServiceResult result = new KioskClientServiceResult();

            try
            {
                // Create the disc fraud message request
                var message = new { MessageId = Guid.NewGuid(), StoreNumber = Int32.Parse(storeNumber), Barcode = barcode, ReadTime = readTime, Properties = properties };
                Brarito.Core.LogHelper.Instance.Log("KioskClientServiceInventory.DiscFraud - sending disc fraud request of {0}", message.ToJson());

                // Fraud reports default to a 10000 ms timeout when no configuration is registered.
                int timeout = Brarito.Core.ServiceLocator.Instance.GetService<Brarito.Rental.Model.IConfiguration>()?.KioskClientServiceDiscFraudTimeout ?? 10000;

                // Execute the API request
                var apiWebRequest = ExecuteWebRequest<Brarito.Rental.Model.BaseResponse>(new System.Uri(KioskClientServiceBaseUrl + "/" + _apiPath + "/discfraud"), message, "POST", timeout);
                LogResponse<Brarito.Rental.Model.BaseResponse>("KioskClientServiceInventory.DiscFraud", apiWebRequest);
                if (apiWebRequest.ExceptionStatus == Brarito.Rental.Services.Client.ExceptionStatus.Success)
                {
                    // Check if the API returned success
                    if (apiWebRequest.Response.Success)
                    {
                        Brarito.Core.LogHelper.Instance.Log("KioskClientServiceInventory.DiscFraud - Api call successful");
                        result.Success = true;
                    }
                    else
                    {
                        result.Success = false;
                        string message1error = string.Format("KioskClientServiceInventory.DiscFraud - Api call failed server side with the following status code: {0}", apiWebRequest.Response.StatusCode);
                        Brarito.Rental.Model.Error error = apiWebRequest.Response.Errors.FirstOrDefault();
                        if (error != null)
                        {
                            message1error += $", error: {error.Code}, {error.Message}";
                            result.Error = Brarito.KioskEngine.ComponentModel.Error.NewError(error.Code, message1error, string.Empty);
                        }
                        Brarito.Core.LogHelper.Instance.Log(message1error);
                    }
                }
                else
                {
                    // If we did not get a successful service status code, fail the request
                    string msgarw1err = string.Format("KioskClientServiceInventory.DiscFraud - api call returned result code: {0}", apiWebRequest.ExceptionStatus);
                    Brarito.Core.LogHelper.Instance.Log(msgarw1err);
                    result.Success = false;
                    result.Error = Brarito.KioskEngine.ComponentModel.Error.NewError("(V000)", msgarw1err, string.Empty);
                }
            }
            catch (Exception ex)
            {
                string msg = "KioskClientServiceInventory.DiscFraud - An unhandled exception was raised!";
                Brarito.Core.LogHelper.Instance.Log(msg, ex);
                result.Success = false;
                result.Error = Brarito.KioskEngine.ComponentModel.Error.NewError("(V000)", msg, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Sends a disc fraud event.
        /// </summary>
        /// <param name="storeNumber">The store number.</param>
        /// <param name="barcode">The concerned barcode.</param>
        /// <param name="readDate">The timestamp of when the read occurred.</param>
        /// <param name="properties">The read data containing X,Y,Z read coordinates.</param>
        public async System.Threading.Tasks.Task<Brarito.KioskEngine.ComponentModel.KioskServices.IKioskClientServiceResult> DiscFraudAsync(string storeNumber, string barcode, DateTime readDate, Dictionary<string, string> properties)
        {
            return await Task.Run(() =>
            {
                return DiscFraud(storeNumber, barcode, readDate, properties);
            });
        }

        /// <summary>
        /// Returns the count of disc associated to the specified series title per kiosk per title that are currently in stock.
        /// </summary>
        /// <param name="sourceKioskId">The identity of the kiosk from which is originating the request.</param>
        /// <param name="kioskIds">The list of kiosk identities to process the request for.</param>
        /// <param name="titleIds">The list of series title identities to enumerate the counts for.</param>
        /// <returns></returns>
        public Brarito.Rental.Model.KioskClientService.Inventory.IKioskTitlesCountResponse KioskTitlesCount(long sourceKioskId, List<long> kioskIds, List<long> titleIds)
        {
            var result = new KioskTitlesCountResponse();

            try
            {
                // Create the count message request
                var message = new { MessageId = Guid.NewGuid(), SourceKioskId = sourceKioskId, KioskIds = kioskIds, TitleIds = titleIds };
                Brarito.Core.LogHelper.Instance.Log("KioskClientServiceInventory.KioskTitlesCount - sending request of {0}", message.ToJson());               
                
                // Execute the API request
                var apiWebRequest = ExecuteWebRequest<KioskTitlesCountResponse>(new System.Uri(KioskClientServiceBaseUrl + "/" + _apiPath + "/kiosktitlescount"), message, "POST", Services.Configuration.Configuration.Instance.KioskSession.Inventory.KioskTitlesCountTimeout);
                // The raw web result object is logged here, not the request or response JSON as in
                // the other calls.
                Brarito.Core.LogHelper.Instance.Log("KioskClientServiceInventory.KioskTitlesCount - api response: {0}", apiWebRequest);

                if (apiWebRequest.ExceptionStatus == Brarito.Rental.Services.Client.ExceptionStatus.Success)
                {
                    Brarito.Core.LogHelper.Instance.Log("KioskClientServiceInventory.KioskTitlesCount - api call successful");
                    // The counts are appended to the list the response already starts with. On any
                    // failure the list stays empty and only Error is set.
                    result.KioskTitlesCount.AddRange(apiWebRequest.Response.KioskTitlesCount);
                }
                else
                {
                    // If we did not get a successful service status code, fail the request
                    var msgErr = string.Format("api call returned result code: {0}", apiWebRequest.ExceptionStatus);
                    Brarito.Core.LogHelper.Instance.Log("KioskClientServiceInventory.KioskTitlesCount - " + msgErr);
                    result.Error = msgErr;
                }
            }
            catch (Exception ex)
            {
                Brarito.Core.LogHelper.Instance.Log("KioskClientServiceInventory.KioskTitlesCount - An unhandled exception was raised!", ex);
                // Only the exception message is returned. The full exception goes to the log.
                result.Error = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Returns, asynchronously, the count of disc associated to the specified series title per kiosk per title that are currently in stock.
        /// </summary>
        /// <param name="sourceKioskId">The identity of the kiosk from which is originating the request.</param>
        /// <param name="kioskIds">The list of kiosk identities to process the request for.</param>
        /// <param name="titleIds">The list of series title identities to enumerate the counts for.</param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<Brarito.Rental.Model.KioskClientService.Inventory.IKioskTitlesCountResponse> KioskTitlesCountAsync(long sourceKioskId, List<long> kioskIds, List<long> titleIds)
        {
            return await Task.Run(() =>
            {
                return KioskTitlesCount(sourceKioskId, kioskIds, titleIds);
            });
        }

        /// <summary>
        /// The return result of a KioskClientService call.
        /// </summary>
        private class KioskClientServiceResult : Brarito.KioskEngine.ComponentModel.KioskServices.IKioskClientServiceResult
        {
            /// <summary>
            /// The setters are internal, so only this assembly fills in results. StatusCode is
            /// never set by the calls in this class, so it stays 0.
            /// </summary>
            public bool Success { get; internal set; }
            public int StatusCode { get; internal set; }
            public Brarito.KioskEngine.ComponentModel.Error Error { get; internal set; }
        }
    }

    /// <summary>
    /// Helper class for response to title count api method
    /// </summary>
    public class KioskTitlesCountResponse : Brarito.Rental.Services.App.ApiBaseResponse, Brarito.Rental.Model.KioskClientService.Inventory.IKioskTitlesCountResponse
    {
        public Guid MessageId { get; set; }

        /// <summary>
        /// The list starts empty rather than null, so AddRange and callers can use it without a
        /// null check.
        /// </summary>
        public List<Brarito.Rental.Model.KioskClientService.Inventory._KioskTitlesCount> KioskTitlesCount { get; set; } = new List<Brarito.Rental.Model.KioskClientService.Inventory._KioskTitlesCount>();
    }

    /// <summary>
    /// Helper class for response to send merched updates method.
    /// </summary>
    public class UpdateMerchandizingStatusResponse : Brarito.Rental.Model.BaseResponse, Brarito.Rental.Model.KioskClientService.Inventory.IUpdateMerchandizingStatusResponse
    {
        public List<MerchStatusUpdate> FailedBarcodes { get; set; }
        public string Error { get; set; }
    }
}
