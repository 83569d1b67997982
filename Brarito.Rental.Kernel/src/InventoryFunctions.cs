/*
 * Exposes inventory-service operations to the kiosk's Lua scripts as named kernel functions. Each
 * function looks up IInventoryService through ServiceLocator at call time and gives back a neutral
 * value (nil, 0 or an empty table) when the service is missing. The query functions copy catalog
 * Inventory records into string-keyed dictionaries and turn them into Lua tables with ToLuaTable;
 * they also catch and log exceptions rather than throwing into Lua. The status text is the enum
 * name, except that WrongTitle becomes "Wrong Title", and status filters are matched against that
 * text. The Return, Snapshot, fraud and disc-action functions turn Lua arguments into service
 * calls, and where a Lua callback is given, its result is queued on ICallbackService as a
 * ResultCallbackEntry.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.Rental.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using ICallbackService=Brarito.KioskEngine.ComponentModel.ICallbackService;
using ICallbackEntry=Brarito.KioskEngine.ComponentModel.ICallbackEntry;
using RemoteServiceCallback=Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback;

namespace Brarito.Rental.Kernel
{
    /// <summary>
    /// Provides common kernel functions to the global LUA interpreter for the Inventory service.
    /// </summary>
    public static class InventoryFunctions
    {
        /// <summary>
        /// Passes a null filter, so every catalog barcode is returned in a table keyed by barcode.
        /// Lua gets nil if the service or catalog is unavailable or anything throws.
        /// </summary>
        [KernelFunction(Name = "kernel.rental_inventory_get_rapidstatus_all")]
        internal static LuaTable GetRapidStatus()
        {
            try
            {
                Dictionary<string, object> rapidStatus = GetAllRapidStatusAsLuaFormat(null);
                if(rapidStatus == null)
                    return null;
                return rapidStatus.ToLuaTable();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("InventoryFunctions.GetRapidStatus - an unhanded exception occurred.", ex);
                return null;
            }
        }

        /// <summary>
        /// The status is compared case-insensitively with the rendered status text, so "wrong
        /// title" selects WrongTitle items while "WrongTitle" selects none. A null or empty status
        /// returns the same table as get_rapidstatus_all.
        /// </summary>
        [KernelFunction(Name = "kernel.rental_inventory_get_rapidstatus_by_status")]
        internal static LuaTable GetRapidStatusByStatus(string status)
        {
            try
            {
                Dictionary<string, object> rapidStatus = GetAllRapidStatusAsLuaFormat(status);
                if (rapidStatus == null)
                    return null;
                return rapidStatus.ToLuaTable();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("InventoryFunctions.GetRapidStatusByStatus - an unhanded exception occurred.", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns a flat array of barcode strings, not records. With orderByTitle, items are
        /// sorted by TitleId, and items that share a title keep catalog order because OrderBy is a
        /// stable sort; otherwise they are sorted by barcode.
        /// </summary>
        [KernelFunction(Name = "kernel.rental_inventory_get_barcodes_by_status")]
        internal static LuaTable GetBarcodesByStatus(string status, bool orderByTitle)
        {
            try
            {
                List<Inventory> allInventory = GetAllInventory(status);
                if (allInventory == null)
                    return null;
                if (orderByTitle)
                    return allInventory.OrderBy(a => a.TitleId).Select(a => a.Barcode).ToList().ToLuaTable();
                return allInventory.OrderBy(a => a.Barcode).Select(a => a.Barcode).ToList().ToLuaTable();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("InventoryFunctions.GetBarcodesByStatus - an unhanded exception occurred.", ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up one barcode and returns a table with the same four fields used in the
        /// all-status table, or nil if the barcode is unknown.
        /// </summary>
        [KernelFunction(Name = "kernel.rental_inventory_get_rapidstatus")]
        internal static LuaTable GetRapidStatus(string barcode)
        {
            try
            {
                Dictionary<string, object> inventory = GetRapidStatusAsLuaFormat(barcode);
                if (inventory == null)
                    return null;
                return inventory.ToLuaTable();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("InventoryFunctions.GetRapidStatus - an unhanded exception occurred.", ex);
                return null;
            }
        }

        /// <summary>
        /// Unlike the other queries, this returns an empty table rather than nil when the service
        /// is missing, gives no data or throws, so a Lua caller always receives something it can
        /// iterate.
        /// </summary>
        [KernelFunction(Name = "kernel.rental_inventory_get_rebalancesin")]
        internal static LuaTable GetRebalancesIn()
        {
            // Built before the try block so that the catch path can return it as well.
            LuaTable emptyResults = (new List<Dictionary<string, object>>()).ToLuaTable();
            try
            {
                List<Dictionary<string, object>> rebalancesIn = GetRebalancesInAsLuaFormat();
                if (rebalancesIn == null)
                    return emptyResults;
                return rebalancesIn.ToLuaTable();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("InventoryFunctions.GetRebalancesIn - an unhanded exception occurred.", ex);
                return emptyResults;
            }
        }

        /// <summary>
        /// Returns 0 both when the service is missing and when it throws, so Lua cannot tell a
        /// failure apart from a real fill quantity of zero.
        /// </summary>
        [KernelFunction(Name = "kernel.rental_inventory_get_fill_quantity")]
        internal static int GetFillQuantity()
        {
            try
            {
                IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
                if(inventoryService == null)
                    return 0;
                return inventoryService.GetFillQuantity();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("InventoryFunctions.GetFillQuantity - an unhanded exception occurred.", ex);
                return 0;
            }
        }

        /// <summary>
        /// Hands both Lua delegates to the service unchanged; if the service is missing, this code
        /// invokes neither of them.
        /// </summary>
        [KernelFunction(Name = "kernel.rental_inventory_check_for_new_files")]
        internal static void CheckForNewFiles(Action inventoryCompletion, Action newRapidStatus)
        {
            try
            {
                IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
                if(inventoryService == null)
                    return;
                inventoryService.CheckForNewFiles(inventoryCompletion, newRapidStatus);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("InventoryFunctions.CheckForNewFiles - an unhanded exception occurred.", ex);
            }
        }

        [KernelFunction(Name = "kernel.rental_inventory_get_inventory_action_modification_time")]
        internal static string GetInventoryActionModificationTime(string format)
        {
            try
            {
                IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
                if (inventoryService == null)
                    return null;
                if(!inventoryService.InventoryActionModificationTime.HasValue)
                    return null;
                // Converts the stored time to local time and then formats it; a null format gives
                // the general "G" pattern, and an invalid pattern throws FormatException, which
                // the catch turns into nil.
                return inventoryService.InventoryActionModificationTime.Value.ToLocalTime().ToString(format);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("InventoryFunctions.GetInventoryActionModificationTime - an unhanded exception occurred.", ex);
                return null;
            }
        }

        /// <summary>
        /// Follows the same local-time formatting and nil rules as the inventory action time, but
        /// uses the rapid-status timestamp.
        /// </summary>
        [KernelFunction(Name = "kernel.rental_inventory_get_rapid_status_modification_time")]
        internal static string GetRadpidStatusModificationTime(string format)
        {
            try
            {
                IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
                if (inventoryService == null)
                    return null;
                if (!inventoryService.RapidStatusModificationTime.HasValue)
                    return null;
                return inventoryService.RapidStatusModificationTime.Value.ToLocalTime().ToString(format);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("InventoryFunctions.GetRapidStatusModificationTime - an unhanded exception occurred.", ex);
                return null;
            }
        }

        /// <summary>
        /// Expects an array of row tables, each with a "barcode" field. A row that is not a
        /// LuaTable, or that has no barcode, throws before the service is called, so nothing is
        /// reported and the error is only logged.
        /// </summary>
        [KernelFunction(Name = "kernel.report_unmerchandized_barcodes")]
        internal static void ReportUnmerchandizedBarcodes(LuaTable unmerchandizedBarcodesTable)
        {
            try
            {
                IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();

                // The list is built before the service check, so with no service the barcodes are
                // collected and then discarded.
                List<string> barcodes = new List<string>();

                foreach (LuaTable barcodeRow in unmerchandizedBarcodesTable.Values)
                {
                    barcodes.Add(barcodeRow["barcode"].ToString());
                }

                if (inventoryService != null)
                    inventoryService.ReportUnmerchandizedBarcodes(barcodes);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("InventoryFunctions.ReportUnmerchandizedBarcodes - an unhanded exception occurred.", ex);
            }
        }

        #region Private Methods

        /// <summary>
        /// Builds the barcode-keyed table that both the all-status and by-status functions return.
        /// Assigning through the indexer means that a barcode appearing twice in the catalog keeps
        /// only its last entry.
        /// </summary>
        private static Dictionary<string, object> GetAllRapidStatusAsLuaFormat(string filter)
        {
            IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
            if (inventoryService == null)
                return null;
            ProductLookupCatalogModel inventoryCatalog = inventoryService.GetRapidStatus();
            if (inventoryCatalog == null)
                return null;
            // Dict is barcode with values in a dictionary, more detailed LUA is:
            // {"BARCODE1" = {"barcode"="BARCODE1", "product_id"=NUM, "status"=STATUS, "total_rental_count"=N}}
            Dictionary<string, object> dict = new Dictionary<string, object>();
            inventoryCatalog.Barcodes.ForEach(item =>
            {
                // The enum name is the status text, and WrongTitle is turned into a label with a
                // space; the filter below compares against this final text.
                string s = item.Value.Code.ToString();
                if (item.Value.Code == InventoryStatusCode.WrongTitle)
                    s = "Wrong Title";
                if (!string.IsNullOrEmpty(filter))
                {
                    // A return inside the ForEach lambda skips only the current item, just as
                    // continue would.
                    if (!s.Equals(filter, StringComparison.CurrentCultureIgnoreCase))
                        return;
                }
                dict[item.Value.Barcode] = new Dictionary<string, object>
                {
                    {"barcode", item.Value.Barcode},
                    {"product_id", item.Value.TitleId},
                    {"status", s},
                    {"total_rental_count", item.Value.TotalRentalCount}
                };
            });
            return dict;
        }

        /// <summary>
        /// Applies the same status filter as the rapid-status table but keeps the Inventory objects
        /// in a list, so duplicate barcodes are kept and the caller can sort by either field.
        /// </summary>
        private static List<Inventory> GetAllInventory(string filter)
        {
            IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
            if (inventoryService == null)
                return null;
            ProductLookupCatalogModel inventoryCatalog = inventoryService.GetRapidStatus();
            if (inventoryCatalog == null)
                return null;
            // inventories is a flat list, preserving the modeled data.
            List<Inventory> inventories = new List<Inventory>();
            inventoryCatalog.Barcodes.ForEach(item =>
            {
                string s = item.Value.Code.ToString();
                if (item.Value.Code == InventoryStatusCode.WrongTitle)
                    s = "Wrong Title";
                if (!string.IsNullOrEmpty(filter))
                {
                    if (!s.Equals(filter, StringComparison.CurrentCultureIgnoreCase))
                        return;
                }
                inventories.Add(item.Value);
            });
            return inventories;
        }

        /// <summary>
        /// Builds one record with the same keys and WrongTitle label as the catalog-wide version,
        /// so single and bulk lookups have the same shape in Lua.
        /// </summary>
        private static Dictionary<string, object> GetRapidStatusAsLuaFormat(string barcode)
        {
            IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
            if (inventoryService == null)
                return null;
            Inventory inventory = inventoryService.GetRapidStatus(barcode);
            if (inventory == null)
                return null;
            string s = inventory.Code.ToString();
            if (inventory.Code == InventoryStatusCode.WrongTitle)
                s = "Wrong Title";
            return new Dictionary<string, object>
                {
                    {"barcode", inventory.Barcode},
                    {"product_id", inventory.TitleId},
                    {"status", s},
                    {"total_rental_count", inventory.TotalRentalCount}
                };
        }

        /// <summary>
        /// Unlike the snake_case rapid-status fields, these keys are PascalCase TitleId and
        /// Quantity; for example, {TitleId=12, Quantity=3}.
        /// </summary>
        private static List<Dictionary<string, object>> GetRebalancesInAsLuaFormat()
        {
            IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
            if (inventoryService == null)
                return null;
            List<RebalancesInModel> rebalancesIn = inventoryService.GetRebalancesIn();
            if (rebalancesIn == null)
                return null;
            // Each item in the list is a Dict with TitleId and Quantity as keys, translates to a LUA table
            // This will translate into LUA language as
            // {{TitleId=X, Quantity=Y}}
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            rebalancesIn.ForEach(item =>
            {
                Dictionary<string, object> sub = new Dictionary<string, object>();
                sub["TitleId"] = item.TitleId;
                sub["Quantity"] = item.Quantity;
                result.Add(sub);
            });
            return result;
        }

        /// <summary>
        /// Uses the basic return form: not a failed security read, no file name, and no completion
        /// callback.
        /// </summary>
        [KernelFunction(Name = "kernel.invsvcs_return")]
        internal static void Return(string storeNumber, string returnType, string barcode, int deck, int slot, string returnTime)
        {
            InnerReturn(storeNumber, returnType, barcode, deck, slot, returnTime, false, null, null);
        }

        /// <summary>
        /// Like Return, but it also passes the security-read flag and file name through; no
        /// completion callback is given.
        /// </summary>
        [KernelFunction(Name = "kernel.invsvcs_return2")]
        internal static void Return2(string storeNumber, string returnType, string barcode, int deck, int slot, string returnTime, bool failedSecurityRead, string fileName)
        {
            InnerReturn(storeNumber, returnType, barcode, deck, slot, returnTime, failedSecurityRead, fileName, null);
        }

        /// <summary>
        /// The checks run in order (inventory service, non-empty barcode, callback service), and
        /// any failure ends the call silently. Only the empty barcode is logged.
        /// </summary>
        private static void InnerReturn(string storeNumber, string returnType, string barcode, int deck, int slot,
                                        string returnTime, bool failedSecurityRead, string fileName,
                                        LuaFunction callback)
        {
            IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
            if (inventoryService == null)
                return;
            if (string.IsNullOrEmpty(barcode))
            {
                LogHelper.Instance.Log("A null or empty string was passed for barcode in InventoryFunctions.Return; skipping message enqueue.",
                                        LogEntryType.ErrorAudit);
                return;
            }
            ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            if(callbackService == null)
                return;
            RemoteServiceCallback remoteServiceCallback = null;
            if (callback != null)
            {
                // Wraps the Lua function so the service's result is queued on the callback service
                // as a table, rather than being handed to the Lua function on the service's own
                // call path.
                remoteServiceCallback = r =>
                    {
                        callbackService.EnqueueCallback(new ResultCallbackEntry
                            {
                                Function = callback,
                                Parameters = new object[] { r.AsTable() }
                            });
                    };
            }
            DateTime dtReturn;
            // Parses the time with the current culture, and a value without a time zone is treated
            // as local. An unparsable or null value is logged and replaced with the current time,
            // so the return is still sent.
            if (!DateTime.TryParse(returnTime, null, System.Globalization.DateTimeStyles.AssumeLocal, out dtReturn))
            {
                LogHelper.Instance.Log("Invalid date time passed to InnerReturn : {0}.", returnTime);
                dtReturn = DateTime.Now;
            }
            // The time is sent again as a string using DateTime's default current-culture format,
            // not the caller's original text. The return type is parsed case-insensitively, with
            // ReturnType.Unknown passed as the fallback.
            inventoryService.Return(storeNumber, Enum<ReturnType>.ParseIgnoringCase(returnType, ReturnType.Unknown), barcode, deck, slot, dtReturn.ToString(),
                                    failedSecurityRead, fileName, remoteServiceCallback);
        }

        /// <summary>
        /// Passes a read-only view of the converted items to the service with no callback. A null
        /// items table gives an empty snapshot instead of an error.
        /// </summary>
        [KernelFunction(Name = "kernel.invsvcs_snapshot")]
        internal static void Snapshot(string storeNumber, LuaTable items)
        {
            List<IInventoryItem> inventoryItems = new List<IInventoryItem>();
            IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
            if(inventoryService == null)
                return;
            InnerSnapshot(items, inventoryItems);
            inventoryService.Snapshot(storeNumber, inventoryItems.AsReadOnly(), null);
        }

        /// <summary>
        /// Turns each Lua item into an IInventoryItem. Entries that are not tables, or that have no
        /// barcode, are logged and skipped. Each item table, and then the outer table, is disposed,
        /// so the Lua tables must not be used after this returns.
        /// </summary>
        private static void InnerSnapshot(LuaTable items, List<IInventoryItem> inventoryItems)
        {
            IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
            if (inventoryService == null || items == null)
                return;
            foreach (object key in items.Keys)
            {
                LuaTable item = items[key] as LuaTable;
                if (item == null)
                {
                    LogHelper.Instance.Log(string.Format("InventoryFunctions.InnerShapshot unable to cast item key {0} to a LuaTable; skipping this item.", key),
                        LogEntryType.ErrorAudit);
                    continue;
                }
                object dk = item["deck"];
                int? deck = null;
                if (dk != null)
                    deck = Convert.ToInt32(dk);
                object sl = item["slot"];
                int? slot = null;
                if (sl != null)
                    slot = Convert.ToInt32(sl);
                // Convert.ToString turns a missing barcode (null) into an empty string, which the
                // next check catches.
                string barcode = Convert.ToString(item["barcode"]);
                if (string.IsNullOrEmpty(barcode))
                {
                    LogHelper.Instance.Log(string.Format("A null or empty barcode was passed into InventoryFunctions.Snapshot where deck = {0} and slot = {1}; skipping this item.", deck, slot),
                                LogEntryType.ErrorAudit);
                    continue;
                }
                // The status is parsed case-insensitively, with the enum default passed as the
                // fallback for a missing or unknown status.
                inventoryItems.Add(inventoryService.CreateInventoryItem(barcode, deck,
                                    slot, Enum<InventoryItemStatus>.ParseIgnoringCase(Convert.ToString(item["status"]), default(InventoryItemStatus))
                                    ));
                item.Dispose();
            }
            items.Dispose();
        }

        /// <summary>
        /// Has no try/catch, so a service exception reaches the Lua caller. The isFraud and
        /// readTime strings are passed through unparsed, and the result is queued as a table for
        /// completeCallback.
        /// </summary>
        [KernelFunction(Name = "kernel.updatefraudstatus")]
        internal static void UpdateFraudStatus(string storeNumber, string barcode, string isFraud, string readTime, LuaFunction completeCallback)
        {
            IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
            if(inventoryService == null)
                return;
            ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            if(callbackService == null)
                return;
            inventoryService.UpdateFraudStatus(storeNumber, barcode, isFraud, readTime, r => callbackService.EnqueueCallback(new ResultCallbackEntry
            {
                Function = completeCallback,
                Parameters = new object[] { r.AsTable() }
            }));
        }


        /// <summary>
        /// barcode_list must be a Lua array indexed 1..n, where each element is a two-item array
        /// {barcode, action}. For example, {{"A1","Remove"}} becomes one dictionary {Barcode="A1",
        /// Action="Remove"}. The loop reads indexes up to the key count, so the array must have no
        /// gaps.
        /// </summary>
        [KernelFunction(Name = "kernel.fmadiscaction")]
        internal static void FmaDiscAction(
            string storeNumber,
            string username,
            string jobName,
            string jobTimeStamp,
            LuaTable barcode_list,
            LuaFunction completeCallback)
        {
            IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
            if (inventoryService == null)
                return;
            ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
            if(callbackService == null)
                return;
            List<Dictionary<string, string>> dataCartItems = new List<Dictionary<string, string>>();
            for (int i = 1; i <= barcode_list.Keys.Count; i++)
            {
                LuaTable thisBarcode = barcode_list[i] as LuaTable;
                Dictionary<string, string> workingDictionary = new Dictionary<string, string>();
                // The "as string" casts turn a non-string element into null instead of throwing.
                workingDictionary.Add("Barcode", thisBarcode[1] as string);
                workingDictionary.Add("Action", thisBarcode[2] as string);
                dataCartItems.Add(workingDictionary);
            }
            inventoryService.FmaDiscAction(
                storeNumber,
                username,
                jobName,
                jobTimeStamp,
                dataCartItems,
                r => callbackService.EnqueueCallback(new ResultCallbackEntry
                {
                    Function = completeCallback,
                    Parameters = new object[] { r.AsTable() }
                }));
        }

        #endregion
    }
}
