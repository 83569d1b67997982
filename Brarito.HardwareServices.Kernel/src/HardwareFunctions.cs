/*
 * Exposes hardware operations to Lua scripts as kernel functions, each registered under the script
 * name given in its KernelFunction attribute. Most functions look up IHardwareService through the
 * ServiceLocator and return nil when it is absent. Otherwise they turn Lua tables and Lua numbers
 * into .NET arrays, lists and ints, call the service, and pass its ErrorList and job id through
 * CreateResultTable, which builds a table with success, job_id and errors fields. Long-running
 * operations return a job id and hand the script's eventHandler and statusChangeHandler delegates
 * to the service. Job-control and query functions take that id back to suspend, resume, trash or
 * terminate a job, or to read its results and errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.Rental.Model.Health;

namespace Brarito.HardwareServices.Kernel
{
    /// <summary>
    /// Defines a container class that houses hardware-specific kernel functions used in scripting.
    /// </summary>
    public static class HardwareFunctions
    {
        /// <summary>
        /// Starts the hardware init job. The job id comes back in the table's job_id field, and
        /// scripts pass it to the job-control and result functions further down. Unlike the other
        /// wrappers, Init takes the out job id first and the two callbacks after it.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareinint")]
        internal static LuaTable HardwareInit(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            // A missing hardware service gives the script nil rather than a result table, so
            // callers must treat nil separately from success being false.
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string jobId;
            var errors = service.Init(out jobId, eventHandler, statusChangeHandler);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Wrapper for the picker check. It has the same shape as HardwareInit, except that the out
        /// job id is the last argument to the service.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwarecheckpicker")]
        internal static LuaTable HardwareCheckPicker(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;
            string jobId;

            var errors = service.CheckPicker(eventHandler, statusChangeHandler, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Takes no script input besides the two callbacks. The service call's job id and error
        /// list are packed into the usual result table.
        /// </summary>
        [KernelFunction(Name = "kernel.getnonthinsinvmz")]
        internal static LuaTable GetNonThinsInVMZ(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string jobId;
            var errors = service.GetNonThinsInVMZ(eventHandler, statusChangeHandler, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Same wrapper shape as the other callback-only functions: the script gets nil without a
        /// service, and otherwise a result table carrying the job id.
        /// </summary>
        [KernelFunction(Name = "kernel.vmzremovedthins")]
        internal static LuaTable VMZRemovedThins(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string jobId;
            var errors = service.VMZRemovedThins(eventHandler, statusChangeHandler, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Callback-only wrapper whose result table carries the job id, which a script can later
        /// pass to kernel.hardwaregetprogramresults.
        /// </summary>
        [KernelFunction(Name = "kernel.getbarcodesinbin")]
        internal static LuaTable GetBarcodesInBin(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string jobId;
            var errors = service.GetBarcodesInBin(eventHandler, statusChangeHandler, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Callback-only wrapper around the service's inventory statistics job.
        /// </summary>
        [KernelFunction(Name = "kernel.getinventorystats")]
        internal static LuaTable GetInventoryStats(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string jobId;
            var errors = service.GetInventoryStats(eventHandler, statusChangeHandler, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Callback-only wrapper around the service's VMZ merchandise summary job.
        /// </summary>
        [KernelFunction(Name = "kernel.vmzmerchsummary")]
        internal static LuaTable VMZMerchSummary(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string jobId;
            var errors = service.VMZMerchSummary(eventHandler, statusChangeHandler, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Deck and slot arrive as loose Lua values so that a script may omit either one. An
        /// omitted value reaches the service as -1 rather than as null.
        /// </summary>
        [KernelFunction(Name = "kernel.filemarkerdisk")]
        internal static LuaTable FileMarkerDisk(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, object markerDeck, object markerSlot)
        {
            // Logs the raw script values before conversion, so a mismatch between what Lua sent
            // and what the service gets can be seen next to the second log line.
            LogHelper.Instance.Log(String.Format("KernelFunction filemarkerdisk| markerDeck:{0} markerSlot:{1}", markerDeck, markerSlot));

            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;
            // -1 marks "not supplied" for the service. A Lua nil leaves the sentinel in place.
            int deck = -1;
            int slot = -1;

            // Lua numbers arrive as doubles. Convert.ToInt32 rounds half to even, so 2.5 becomes 2
            // and 3.5 becomes 4.
            if(markerDeck != null)
                deck = Convert.ToInt32(markerDeck);

            if(markerSlot != null)
                slot = Convert.ToInt32(markerSlot);

            LogHelper.Instance.Log(string.Format("KernelFunction filemarkerdisk| deck:{0} slot:{1}",deck,slot));

            string jobId;
            var errors = service.FileMarkerDisk(eventHandler, statusChangeHandler, deck, slot, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Expects a Lua array of tables, each with a string "barcode" field. An element that is
        /// not a table, or a barcode stored as a number, throws an invalid cast exception.
        /// </summary>
        [KernelFunction(Name = "kernel.clearmerchstatus")]
        internal static LuaTable ClearMerchStatus(LuaTable barcodes, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;

            // The list keeps first-seen order and drops repeats, so { {barcode="A"},
            // {barcode="B"}, {barcode="A"} } becomes ["A","B"]. A missing barcode field yields
            // null, which is likewise added only once.
            List<string> query = new List<string>();

            // Convert a lua table of a DVD types to a c# array
            foreach (var barcode in barcodes.Values)
            {
                var b = (LuaTable)barcode;
                var str = (string)b["barcode"];

                if(!query.Contains(str))
                    query.Add(str);
            }

            string jobId;
            // The deduplicated barcodes go to the service as an array. The barcodes table is not
            // disposed here, unlike in the vend functions.
            var errors = service.ClearMerchStatus(query.ToArray(), eventHandler, statusChangeHandler, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Uses the same barcode-table conversion as ClearMerchStatus: each element must be a table
        /// with a string "barcode" field, and repeats are dropped.
        /// </summary>
        [KernelFunction(Name = "kernel.getbarcodevmzposition")]
        internal static LuaTable GetBarcodeVMZPosition(LuaTable barcodes, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;

            List<string> query = new List<string>();

            // Convert a lua table of a DVD types to a c# array
            foreach (var barcode in barcodes.Values)
            {
                var b = (LuaTable)barcode;
                var str = (string)b["barcode"];

                if (!query.Contains(str))
                    query.Add(str);
            }

            string jobId;
            var errors = service.GetBarcodeVMZPosition(query.ToArray(), eventHandler, statusChangeHandler, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// The barcodes table is read by key rather than as a sequence. The optional prepositioned
        /// deck and slot become nullable ints, so an omitted value reaches the service as null, not
        /// -1.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwarevend")]
        internal static LuaTable HardwareVend(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, object prepositionedDeck, object prepositionedSlot, LuaTable barcodes)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;
            var barcodeList = new List<String>();
            // Walking Keys and indexing back in accepts any key type. Nil values are skipped, and
            // ToString turns a numeric barcode into text, so a Lua number 12345 becomes "12345".
            foreach (var key in barcodes.Keys)
            {
                object barcodeO = barcodes[key];
                if(barcodeO != null)
                {
                    var barcode=barcodeO.ToString();
                    if(!barcodeList.Contains(barcode))
                        barcodeList.Add(barcode);
                }
            }
            // The table is disposed as soon as its values are copied. Nothing below touches it,
            // which also holds on the early error return.
            barcodes.Dispose();

            // When the table had no usable barcodes, the service is never called. The script gets
            // success false, a null job_id and error H034.
            if(barcodeList.Count == 0)
            {
                var err = new ErrorList();
                err.Add(Error.NewError("H034", "No barcodes specified to vend.", "The vend command requires barcodes on the stack to vend."));
                return CreateResultTable(null, err);
            }

            // Sorting with the default string comparer means the service receives barcodes in
            // sorted order, not script order: ["B2","A1","B2"] becomes ["A1","B2"].
            barcodeList.Sort();

            // Only supplied values are converted, so a script can give a deck without a slot and
            // the slot stays null.
            int? prepoDeck =null, prepoSlot=null;
            if(prepositionedDeck != null)
                prepoDeck = Convert.ToInt32(prepositionedDeck);

            if(prepositionedSlot != null)
                prepoSlot = Convert.ToInt32(prepositionedSlot);
            
            string jobId;
            var errors = service.Vend(eventHandler, statusChangeHandler, barcodeList.ToArray(), prepoDeck, prepoSlot, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Same barcode collection, disposal, empty check and sorting as HardwareVend, but without
        /// the prepositioned deck and slot.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwarepreposvend")]
        internal static LuaTable HardwarePreposVend(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, LuaTable barcodes)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;
            var barcodeList = new List<String>();
            foreach (var key in barcodes.Keys)
            {
                object barcodeO = barcodes[key];
                if (barcodeO != null)
                {
                    var barcode = barcodeO.ToString();
                    if (!barcodeList.Contains(barcode))
                        barcodeList.Add(barcode);
                }
            }
            barcodes.Dispose();

            if (barcodeList.Count == 0)
            {
                var err = new ErrorList();
                err.Add(Error.NewError("H034", "No barcodes specified to preposvend.", "The preposvend command requires barcodes on the stack to vend."));
                return CreateResultTable(null, err);
            }

            barcodeList.Sort();

            string jobId;
            var errors = service.PreposVend(eventHandler, statusChangeHandler, barcodeList.ToArray(), out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Flattens a Lua array of {deck=, slot=} tables into one list of ints in deck, slot order.
        /// For example, {{deck=3,slot=12},{deck=5,slot=1}} becomes [3,12,5,1].
        /// </summary>
        [KernelFunction(Name = "kernel.hardwarevendlocations")]
        internal static LuaTable HardwareVendLocations(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, LuaTable locationTable)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;

            var locationList = new List<int>();
            foreach(var key in locationTable.Values)
            {
                // A missing deck or slot field converts to 0, because Convert.ToInt32 maps a null
                // object to 0. Such an entry is still added rather than rejected.
                locationList.Add(Convert.ToInt32(((LuaTable)key)["deck"]));
                locationList.Add(Convert.ToInt32(((LuaTable)key)["slot"]));
            }
            // Disposed right after copying, before the empty check, so it is released on both the
            // error path and the success path.
            locationTable.Dispose();

            // The list is empty only when the table had no entries, since every entry adds two
            // numbers.
            if(locationList.Count == 0)
            {
                var err = new ErrorList();
                err.Add(Error.NewError("H034", "No locations specified to vendlocation.", "The vendlocation command requires locations on the stack to vend."));
                return CreateResultTable(null, err);
            }

            string jobId;
            var errors = service.VendLocations(eventHandler, statusChangeHandler, locationList, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Uses the same deck, slot flattening, disposal and H034 empty check as
        /// HardwareVendLocations, but calls ResetLocations.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareresetlocations")]
        internal static LuaTable HardwareResetLocations(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, LuaTable locationTable)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;

            var locationList = new List<int>();
            foreach (var key in locationTable.Values)
            {
                locationList.Add(Convert.ToInt32(((LuaTable)key)["deck"]));
                locationList.Add(Convert.ToInt32(((LuaTable)key)["slot"]));
            }
            locationTable.Dispose();

            if (locationList.Count == 0)
            {
                var err = new ErrorList();
                err.Add(Error.NewError("H034", "No locations specified to resetlocation.", "The resetlocation command requires locations on the stack to vend."));
                return CreateResultTable(null, err);
            }

            string jobId;
            var errors = service.ResetLocations(eventHandler, statusChangeHandler, locationList, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Deck and slot arrive already typed as ints, so there is no conversion step here.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwarevendunknown")]
        internal static LuaTable HardwareVendUnknown(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, int deck, int slot)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            // A zero in either value counts as "no location". Deck 4 with slot 0 is rejected with
            // H034 and never reaches the service, while negative values pass through.
            if(deck == 0 || slot == 0)
            {
                var err = new ErrorList();
                err.Add(Error.NewError("H034", "No locations specified to vendunknown.", "The vendunknown command requires locations on the stack to vend."));
                return CreateResultTable(null, err);
            }

            string jobId;
            var errors = service.VendUnknown(eventHandler, statusChangeHandler, deck, slot, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Callback-only wrapper around the return job.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwarereturn")]
        internal static LuaTable HardwareReturn(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
               return null;

            string jobId;
            var errors = service.Return(eventHandler, statusChangeHandler, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// The return time string is forwarded to the service without being parsed here.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwarereturnunknown")]
        internal static LuaTable HardwareReturnUnknown(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string returnTime)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string jobId;
            var errors = service.ReturnUnknown(eventHandler, statusChangeHandler, returnTime, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// The scheduler status comes back in the job_id field of the result. HardwareNotifyIdle
        /// treats the value "Idle" as meaning nothing is running.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareisbusy")]
        internal static LuaTable HardwareIsBusy()
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;

            string jobId;
            var errors = service.GetSchedulerStatus(out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Polls the scheduler on a timer and calls idleHandler once the condition below is met.
        /// The function returns at once, and the handler runs later from the timer callback.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwarenotifyidle")]
        internal static void HardwareNotifyIdle(string jobid, HardwareNotifyIdleHandler idleHandler)
        {
            // Without a timer service the function returns silently, and idleHandler is never
            // called.
            var timerService = ServiceLocator.Instance.GetService<ITimerService>();
            if (timerService == null)
                return;

            //need a timer here so that we dont check too quickly and give a false positive on the idle
            timerService.CreateTimer(jobid, 1500, 250, delegate (object state)
            {
                var service = ServiceLocator.Instance.GetService<IHardwareService>();
                if (service == null)
                    return;

                string idJobId;
                var errors = service.GetSchedulerStatus(out idJobId);
                // Polling stops in three cases: the status call reports an error, the scheduler
                // reports the watched job id itself, or it reports "Idle".
                if (errors.ContainsError() || idJobId == jobid || idJobId == "Idle")
                {
                    // The timer is removed before the handler runs, so later ticks stop calling
                    // it. The handler receives the scheduler's reported value rather than the
                    // original job id.
                    timerService.RemoveTimer(jobid);
                    idleHandler(idJobId);
                }
            }).Start();
        }

        /// <summary>
        /// Forwards the maintenance mode flag. No job is started, so the result's job_id is an
        /// empty string.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwarenotifymaintmodestate")]
        internal static LuaTable HardwareNotifyMaintModeState(bool goingIntoMM)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;

            var errors = service.NotifyMaintModeState(goingIntoMM);
            return CreateResultTable(String.Empty, errors);
        }

        /// <summary>
        /// Callback-only wrapper around the soft sync job.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaresoftsync")]
        internal static LuaTable HardwareSoftSync(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string jobId;
            var errors = service.SoftSync(eventHandler, statusChangeHandler, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Unlike the other functions, this one has no null checks and returns a plain table of
        /// machine facts with no success or errors fields.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaregetmachineinfo")]
        internal static LuaTable HardwareGetMachineInfo()
        {
            var hardwareService = ServiceLocator.Instance.GetService<IHardwareState>();
            var settings = ServiceLocator.Instance.GetService<IMachineSettingsStore>();

            // Stored settings are overwritten only with meaningful values. A MaxDeck of 0 leaves
            // the stored MaxDecks as it was, but the returned table still reports 0 because it
            // reads the live state.
            if (!String.IsNullOrEmpty(hardwareService.QlmDeckAsString))
                settings.SetValue("Store", "QlmDeck", hardwareService.QlmDeckAsString);
            if (hardwareService.MaxDeck > 0)
                settings.SetValue("Store", "MaxDecks", hardwareService.MaxDeck.ToString());
            if (hardwareService.MaxSlot > 0)
                settings.SetValue("Store", "MaxSlots", hardwareService.MaxSlot.ToString());

            // The table is created through the kernel service, so it belongs to the script runtime
            // that receives it.
            var table = ServiceLocator.Instance.GetService<IKernelService>().NewTable() as LuaTable;


            table[(object)"QlmDeck"] = (object)hardwareService.QlmDeckAsString;
            table[(object)"MaxDecks"] = (object)hardwareService.MaxDeck;
            table[(object)"MaxSlots"] = (object)hardwareService.MaxSlot;
            table[(object) "MerchType"] = (object)hardwareService.MerchandizeType;
            table[(object)"BufferSlot"] = (object)hardwareService.BufferSlot;

            return table;
        }

        /// <summary>
        /// The Lua start-time table is turned into a DateTime before the call and disposed after
        /// it, so the service never sees the Lua table itself.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaregethardwarestatus")]
        internal static LuaTable HardwareGetHardwareStatus(LuaTable startTime, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string jobId;
            var errors = service.GetHardwareStatus(startTime.ToDateTime(), eventHandler, statusChangeHandler, out jobId);
            startTime.Dispose();
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// The start and end deck and slot range is forwarded unchanged, and startTime is converted
        /// and then disposed as in HardwareGetHardwareStatus.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaresync")]
        internal static LuaTable HardwareSync(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string label, LuaTable startTime, int startDeck, int startSlot, int endDeck, int endSlot)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string jobId;
            var errors = service.Sync(eventHandler, statusChangeHandler, label, startTime.ToDateTime(), startDeck, startSlot, endDeck, endSlot, out jobId);
            startTime.Dispose();
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// There is no empty check here, unlike HardwareVendLocations, so an empty location table
        /// reaches the service as an empty list.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaresynclocations")]
        internal static LuaTable HardwareSyncLocations(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string label, LuaTable startTime, LuaTable locationTable)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;

            var locationList = new List<int>();
            foreach (var key in locationTable.Values)
            {
                locationList.Add(Convert.ToInt32(((LuaTable)key)["slot"]));
                locationList.Add(Convert.ToInt32(((LuaTable)key)["deck"]));
            }

            string jobId;
            var errors = service.SyncLocations(eventHandler, statusChangeHandler, label, startTime.ToDateTime(), locationList, out jobId);
            // Both Lua tables are disposed only after the service call returns.
            startTime.Dispose();
            locationTable.Dispose();
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Requires a non-null startTime table, because it is converted before the service is
        /// called.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareqlmunload")]
        internal static LuaTable QlmUnload(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string label, LuaTable startTime)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string jobId;
            var errors = service.QlmUnload(label, startTime.ToDateTime(), eventHandler, statusChangeHandler, out jobId);
            startTime.Dispose();
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// The inventory is reduced to distinct barcodes in first-seen order, as in
        /// ClearMerchStatus, before being sent with the label and start time.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareqlmthin")]
        internal static LuaTable QlmThin(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string label, LuaTable startTime, LuaTable inventory)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            List<string> query = new List<string>(); 

            // Convert a lua table of a DVD types to a c# array
            foreach (var barcode in inventory.Values)
            {
                var b = (LuaTable)barcode;
                var str = (string)b["barcode"];

                if(!query.Contains(str))
                    query.Add(str);
            }


            string jobId;
            var errors = service.QlmThin(label, startTime.ToDateTime(), query.ToArray(), eventHandler, statusChangeHandler, out jobId);
            // Both input tables are released after the service call has its copied data.
            startTime.Dispose();
            inventory.Dispose();
            return CreateResultTable(jobId, errors);
        }


        /// <summary>
        /// Only startTime is required. Each of the four barcode tables may be nil, in which case
        /// the service gets an empty array for that list.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwarevmzthin")]
        internal static LuaTable VmzThin(HardwareEventHandler eventHandler,
                                        HardwareStatusChangeHandler statusChangeHandler,
                                        string label,
                                        LuaTable startTime,
                                        LuaTable barcodesToBin,
                                        LuaTable rebalances,
                                        LuaTable redeployments,
                                        LuaTable barcodesToVmz)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            // Every entry must be a Lua table, or Cast throws. Null entries are filtered out, and
            // Distinct keeps each barcode's first position, so {A,B,A} becomes [A,B].
            string[] barcodeListToBin = barcodesToBin != null ? barcodesToBin.Values.Cast<LuaTable>().Where(r => r != null).Select(r => (string)r["barcode"]).Distinct().ToArray() : new string[0];
            string[] rebalanceList = rebalances != null ? rebalances.Values.Cast<LuaTable>().Where(r => r != null).Select(r => (string)r["barcode"]).Distinct().ToArray() : new string[0];
            string[] redeployList = redeployments != null ? redeployments.Values.Cast<LuaTable>().Where(r => r != null).Select(r => (string)r["barcode"]).Distinct().ToArray() : new string[0];
            string[] barcodeListToVmz = barcodesToVmz != null ? barcodesToVmz.Values.Cast<LuaTable>().Where(r => r != null).Select(r => (string)r["barcode"]).Distinct().ToArray() : new string[0];
            
            string jobId;
            var errors = service.VmzThin(label, startTime.ToDateTime(), barcodeListToBin, rebalanceList, redeployList, barcodeListToVmz, eventHandler, statusChangeHandler, out jobId);
            // startTime is disposed unconditionally, while the optional tables use ?. so that a
            // nil argument causes no exception at cleanup.
            startTime.Dispose();
            barcodesToBin?.Dispose();
            rebalances?.Dispose();
            redeployments?.Dispose();
            barcodesToVmz?.Dispose();

            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Uses the same inventory conversion as QlmThin, but calls the combined unload-and-thin
        /// service operation.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareqlmunloadandthin")]
        internal static LuaTable QlmUnloadAndThin(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string label, LuaTable startTime, LuaTable inventory)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            List<string> query = new List<string>();

            // Convert a lua table of a DVD types to a c# array
            foreach (var barcode in inventory.Values)
            {
                var b = (LuaTable)barcode;
                var str = (string)b["barcode"];

                if (!query.Contains(str))
                    query.Add(str);
            }

            string jobId;
            var errors = service.QlmUnloadAndThin(label, startTime.ToDateTime(), query.ToArray(), eventHandler, statusChangeHandler, out jobId);
            startTime.Dispose();
            inventory.Dispose();
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Each element must be a table whose "deck" field is a Lua string. A numeric deck throws
        /// an invalid cast exception.
        /// </summary>
        [KernelFunction(Name = "kernel.prepforredeploy")]
        internal static LuaTable PrepForRedeploy(LuaTable decksToChange, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;

            List<string> query = new List<string>();

            foreach (var deckAndPart in decksToChange.Values)
            {
                var deck = (string)((LuaTable)deckAndPart)["deck"];
                // Entries with a missing or empty deck are skipped rather than rejected, so a
                // table containing only such entries sends an empty array.
                if(String.IsNullOrEmpty(deck))
                    continue;

                if (!query.Contains(deck))
                    query.Add(deck);
            }

            string jobId;
            // The table is disposed after the call, so it is still intact if the service call
            // throws.
            var errors = service.PrepForRedeploy(query.ToArray(), eventHandler, statusChangeHandler, out jobId);
            decksToChange.Dispose();

            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Schedules a named script as a hardware job. The optional stack table becomes a read-only
        /// list of arguments, and allowMultiple is forwarded to the service.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareschedulejob")]
        internal static LuaTable ScheduleJob(string scriptName, string label, bool enableDebugging, string priority, string startTimeString, object stack, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, bool allowMultiple)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            List<object> objectStack = new List<object>();
            // A stack value that is not a Lua table (for example nil) produces an empty argument
            // list rather than an error.
            LuaTable table = stack as LuaTable;
            
            if (table != null)
            {
                // Reads indices 1 through the total key count, so the table is expected to be a
                // plain 1-based sequence.
                for (int i = 1; i <= table.Keys.Count; i++)
                {
                    object o = table[i];

                    // Lua numbers are doubles. They are converted to int so that 7.0 arrives as 7,
                    // while strings and other values pass unchanged. Convert rounds 2.5 down to 2.
                    if (o is double)
                        o = Convert.ToInt32(o);

                    objectStack.Add(o);
                }
            }

            string jobId;
            var errors = service.ScheduleJob(scriptName, label, enableDebugging, priority, startTimeString, objectStack.AsReadOnly(), eventHandler, statusChangeHandler, allowMultiple, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// The caller's job id is echoed back in the result table so the script can match the
        /// outcome to the job.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaresuspendjob")]
        internal static LuaTable HardwareSuspendJob(string jobId)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            var errors = service.Suspend(jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Echoes the job id back in the result, as HardwareSuspendJob does.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareresumejob")]
        internal static LuaTable HardwareResumeJob(string jobId)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            var errors = service.Resume(jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Echoes the job id back in the result table.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaretrashjob")]
        internal static LuaTable HardwareTrashJob(string jobId)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            var errors = service.Trash(jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Echoes the job id back in the result table.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareterminatejob")]
        internal static LuaTable HardwareTerminateJob(string jobId)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            var errors = service.Terminate(jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Acts on all jobs at once, so the result carries an empty job_id.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareresumealljobs")]
        internal static LuaTable HardwareResumeAllJobs()
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            var errors = service.ResumeAll();
            return CreateResultTable(String.Empty, errors);
        }

        [KernelFunction(Name = "kernel.hardwaresuspendalljobs")]
        internal static LuaTable HardwareSuspendAllJobs()
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;

            var errors = service.SuspendAll();
            return CreateResultTable(String.Empty, errors);
        }

        /// <summary>
        /// This suspend goes through the service's maintenance-specific call, and
        /// HardwareMaintenanceModeResumeJobs calls its matching resume.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaremaintenancemodesuspendjobs")]
        internal static LuaTable HardwareMaintenanceModeSuspendJobs()
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;

            var errors = service.SuspendAllJobsForMaintenance();
            return CreateResultTable(String.Empty, errors);
        }

        /// <summary>
        /// Pairs with HardwareMaintenanceModeSuspendJobs.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaremaintenancemoderesumejobs")]
        internal static LuaTable HardwareMaintenanceModeResumeJobs()
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;

            var errors = service.ResumeAllMaintenanceSuspendedJobs();
            return CreateResultTable(String.Empty, errors);
        }

        /// <summary>
        /// Runs a command directly, with the clearStack flag and the current resource bundle name.
        /// The result has an empty job_id because no job id is returned.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareexecuteimmediate")]
        internal static LuaTable HardwareExecuteImmediate(string command, HardwareImmediateExecutionHandler eventHandler, bool clearStack)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            // The resource bundle service is optional. When it is absent, the ?. operator passes
            // null as the bundle name.
            var resourceService = ServiceLocator.Instance.GetService<IResourceBundleService>();

            var errors = service.ExecuteImmediate(command, eventHandler, clearStack, resourceService?.CurrentBundleName);
            return CreateResultTable(String.Empty, errors);
        }

        /// <summary>
        /// Builds the standard result table and adds a "results" array with one table per hardware
        /// result, indexed from 1 as Lua arrays expect.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaregetprogramresults")]
        internal static LuaTable HardwareGetProgramResults(string jobId)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            ReadOnlyCollection<IHardwareResult> results;
            var errors = service.GetProgramResults(jobId, out results);

            LuaTable retValue = CreateResultTable(jobId, errors);

            var kernelService = ServiceLocator.Instance.GetService<IKernelService>();
            var resultTable = (LuaTable)kernelService.NewTable();
            // The results table is attached before it is filled. Because it is the same object,
            // entries added in the loop appear in the returned table.
            retValue["results"] = resultTable;

            int i = 1;
            foreach (IHardwareResult hardwareResult in results)
            {
                var hardwareResultTable = (LuaTable)kernelService.NewTable();

                hardwareResultTable["id"] = hardwareResult.ID;
                hardwareResultTable["code"] = hardwareResult.Code;
                hardwareResultTable["deck"] = hardwareResult.Deck;
                hardwareResultTable["slot"] = hardwareResult.Slot;
                hardwareResultTable["item_id"] = hardwareResult.ItemID;
                hardwareResultTable["message"] = hardwareResult.Message;
                hardwareResultTable["meta_data"] = hardwareResult.MetaData;
                // DateTime.Parse reads the stored timestamp text using the current culture's date
                // rules.
                var _timeStamp = DateTime.Parse(hardwareResult.Timestamp);
                // "hh" is the 12-hour clock with no AM/PM marker, and "HH" is the 24-hour clock. A
                // 14:05 timestamp ends in 0205 in time_stamp and 1405 in time_stamp24.
                hardwareResultTable["time_stamp"] = _timeStamp.ToString("yyyyMMddhhmm");
                hardwareResultTable["time_stamp24"] = _timeStamp.ToString("yyyyMMddHHmm");
                hardwareResultTable["previous_item"] = hardwareResult.PreviousItem;
                hardwareResultTable["return_time"] = hardwareResult.ReturnTime;

                resultTable[i] = hardwareResultTable;

                i++;
            }

            return retValue;
        }

        /// <summary>
        /// Returns the standard result table plus a "results" array of the job's own script errors,
        /// separate from errors in the service call itself.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaregetjoberrors")]
        internal static LuaTable HardwareGetJobErrors(string jobId)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if (service == null)
                return null;

            ErrorList scriptErrors;
            var errors = service.GetJobErrors(jobId, out scriptErrors);
            var retValue = CreateResultTable(jobId, errors);

            var kernelService = ServiceLocator.Instance.GetService<IKernelService>();
            var errorsTable = (LuaTable)kernelService.NewTable();
            retValue["results"] = errorsTable;

            int i = 1;

            // A null script error list leaves "results" as an empty table rather than omitting it.
            if (scriptErrors != null)
            {
                foreach (Error scriptError in scriptErrors)
                {
                    var jobTable = (LuaTable)kernelService.NewTable();

                    jobTable["code"] = scriptError.Code;
                    jobTable["details"] = scriptError.Details;
                    // Warnings are included in the array, marked by is_warning, so scripts can
                    // tell them from real errors.
                    jobTable["is_warning"] = scriptError.IsWarning;
                    jobTable["description"] = scriptError.Description;

                    errorsTable[i] = jobTable;

                    i++;
                }
            }

            return retValue;
        }

        
        /// <summary>
        /// Returns false when there is no hardware service, no job list, or no job with this id in
        /// one of three states: Pending, Running or Suspended.
        /// </summary>
        [KernelFunction(Name = "kernel.is_active_hardware_job")]
        internal static bool IsActiveHardwareJob(string jobId)
        {
            IHardwareService service = ServiceLocator.Instance.GetService<IHardwareService>();
            ReadOnlyCollection<IHardwareJob> jobs = null;
            // With no service, the out value is never assigned and jobs stays null, which leads to
            // the false result below.
            service?.GetHardwareJobs(out jobs);

            var isJobActive = jobs != null && jobs.Any(x => x.ID == jobId && (x.Status == "Pending" || x.Status == "Running" || x.Status == "Suspended"));
            // Logs the decision along with every job's id and status, which helps trace why a job
            // was or was not considered active.
            LogHelper.Instance.Log(
                $"IsActiveHardwareJob {jobId}: {isJobActive};  Job count: {jobs?.Count}, jobs: {string.Join(", ", jobs?.Select(x => x.ID + ":" + x.Status).ToArray() ?? new string[0])} ");
            return isJobActive;
        }
        

        /// <summary>
        /// Lists all hardware jobs as a 1-based "results" array of tables with id, status, label,
        /// program, start time, execution time and priority.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaregetjobs")]
        internal static LuaTable HardwareGetJobs()
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            ReadOnlyCollection<IHardwareJob> jobs;
            var errors = service.GetHardwareJobs(out jobs);

            LuaTable retValue = CreateResultTable(String.Empty, errors);

            var kernelService = ServiceLocator.Instance.GetService<IKernelService>();
            var jobTable = (LuaTable)kernelService.NewTable();
            retValue["results"] = jobTable;

            int i = 1;
            foreach (IHardwareJob job in jobs)
            {
                var singleJobTable = (LuaTable)kernelService.NewTable();

                singleJobTable["id"] = job.ID;
                singleJobTable["status"] = job.Status;
                singleJobTable["label"] = job.Label;
                singleJobTable["program"] = job.ProgramName;
                singleJobTable["starttime"] = job.StartTime;
                singleJobTable["executiontime"] = job.ExecutionTime;
                singleJobTable["priority"] = job.Priority;

                jobTable[i] = singleJobTable;

                i++;
            }

            return retValue;
        }

        /// <summary>
        /// Builds the same job table layout as HardwareGetJobs, but only for jobs suspended by
        /// maintenance mode.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaregetsuspendedmaintenancemodejobs")]
        internal static LuaTable HardwareGetSuspendedMaintenanceModeJobs()
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            ReadOnlyCollection<IHardwareJob> jobs;
            var errors = service.GetSuspendedMaintenanceModeJobs(out jobs);

            LuaTable retValue = CreateResultTable(String.Empty, errors);

            var kernelService = ServiceLocator.Instance.GetService<IKernelService>();
            var jobTable = (LuaTable)kernelService.NewTable();
            retValue["results"] = jobTable;

            int i = 1;
            foreach (IHardwareJob job in jobs)
            {
                var singleJobTable = (LuaTable)kernelService.NewTable();

                singleJobTable["id"] = job.ID;
                singleJobTable["status"] = job.Status;
                singleJobTable["label"] = job.Label;
                singleJobTable["program"] = job.ProgramName;
                singleJobTable["starttime"] = job.StartTime;
                singleJobTable["executiontime"] = job.ExecutionTime;
                singleJobTable["priority"] = job.Priority;

                jobTable[i] = singleJobTable;

                i++;
            }

            return retValue;
        }

        /// <summary>
        /// Forwards a service command string and returns only the success and errors fields, with
        /// an empty job_id.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareexecuteservicecommand")]
        internal static LuaTable HardwareExecuteServiceCommand(string command)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            var errors = service.ExecuteServiceCommand(command);
            return CreateResultTable(String.Empty, errors);
        }

        /// <summary>
        /// The init status string is added next to the standard success and errors fields as
        /// "status".
        /// </summary>
        [KernelFunction(Name = "kernel.hardwaregetinitstatus")]
        internal static LuaTable HardwareGetInitStatus()
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string status;
            var errors = service.GetInitStatus(out status);
            var retValue = CreateResultTable(String.Empty, errors);

            retValue["status"] = status;
            return retValue;
        }

        /// <summary>
        /// Callback-only wrapper around the fraud disc read job.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwarereadfrauddisc")]
        internal static LuaTable HardwareReadFraudDisc(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            string jobId;
            var errors = service.ReadFraudDisc(eventHandler, statusChangeHandler, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Logs rotation and last_deck before forwarding them unchanged to PrepUnloadZone.
        /// </summary>
        [KernelFunction(Name = "kernel.hardwareprepunloadzone")]
        internal static LuaTable HardwarePrepUnloadZone(int rotation, int last_deck, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            LogHelper.Instance.Log(string.Format("kernel.hardwareprepunloadzone| rotation:{0} last_deck:{1}",rotation,last_deck));

            string jobId;
            var errors = service.PrepUnloadZone(rotation, last_deck, eventHandler, statusChangeHandler, out jobId);
            return CreateResultTable(jobId, errors);
        }

        /// <summary>
        /// Returns "True" or "False", from bool.ToString, or nil without a hardware service. Only
        /// the out flag from the service call is used.
        /// </summary>
        [KernelFunction(Name = "kernel.hasabedevice")]
        internal static string HasAbeDevice()
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;

            bool hasAbeDevice;
            service.HasAbeDevice(out hasAbeDevice);;
            return hasAbeDevice.ToString() ;
        }

        /// <summary>
        /// Returns the install date as a round-trip "o" string, or nil when there is no service or
        /// no date.
        /// </summary>
        [KernelFunction(Name = "kernel.irhardwareinstalled")]
        internal static string IRHardwareInstalled()
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            if(service == null)
                return null;
            DateTime? installDate;
            service.IRHardwareInstalled(out installDate);
            string retDate = null;
            if(installDate != null && installDate.HasValue)
                retDate = installDate.Value.ToString("o");
            return retDate ;
        }

        /// <summary>
        /// Logs the camera generation and barcode decoder, then enqueues a CameraType health
        /// property.
        /// </summary>
        [KernelFunction(Name = "kernel.enqueue_hardware_properties")]
        internal static void EnqueueHardwareProperties()
        {
            var state = ServiceLocator.Instance.GetService<IHardwareState>();
            var health = ServiceLocator.Instance.GetService<IHealthServices>();
            if (state == null)
            {
                LogHelper.Instance.Log("Hardware State was not found.");
            }
            if (health == null)
            {
                LogHelper.Instance.Log("Health Service was not found.");
            }
            LogHelper.Instance.Log("Enqueue Hardware State properties.", LogEntryType.Debug);
            LogHelper.Instance.Log("Camera: " + state.CurrentCameraGeneration + ", Decoder: " + state.BarcodeDecoder);
            // Only generation 3 or higher is enqueued, so a generation of 2 logs its values but
            // sends nothing to the health service.
            if(state.CurrentCameraGeneration >= 3)
            {
                health.EnqueueProperty("CameraType", state.CurrentCameraGeneration.ToString());
            }
        }

        /// <summary>
        /// forceSync defaults to false when the script omits it, and the processor is then asked to
        /// schedule its job.
        /// </summary>
        [KernelFunction(Name = "kernel.sync_unknowns")]
        internal static void SyncUnknowns(Boolean forceSync = false)
        {
            LogHelper.Instance.Log("HardwareFunctions.SyncUnknowns called with forceSync = " + forceSync);
            var syncUnknownProcessor = ServiceLocator.Instance.GetService<ISyncUnknownProcessor>();
            syncUnknownProcessor.ScheduleJob(forceSync);
        }

        /// <summary>
        /// Passes a finished sync job's id to the processor, which handles the job's completion.
        /// </summary>
        [KernelFunction(Name = "kernel.sync_unknowns_complete")]
        internal static void SyncUnknownsComplete(String jobId)
        {
            LogHelper.Instance.Log("HardwareFunctions.SyncUnknownsComplete called for jobId = " + jobId);
            var syncUnknownProcessor = ServiceLocator.Instance.GetService<ISyncUnknownProcessor>();
            syncUnknownProcessor.ProcessSyncLocationsComplete(jobId);
        }

        /// <summary>
        /// Asks the empties processor to schedule its job. Nothing is returned to the script.
        /// </summary>
        [KernelFunction(Name = "kernel.sync_empties")]
        internal static void SyncEmpties()
        {
            LogHelper.Instance.Log("HardwareFunctions.SyncEmpties Called.");
            var syncEmptiesProcessor = ServiceLocator.Instance.GetService<ISyncEmptiesProcessor>();
            syncEmptiesProcessor.ScheduleJob();
        }

        /// <summary>
        /// Builds the table every job-style function returns: success is true when the list holds
        /// no error, job_id is whatever the caller passed (possibly null or empty), and errors maps
        /// each error code to its description.
        /// </summary>
        private static LuaTable CreateResultTable(string jobId, ErrorList errors)
        {
            var kernelService = ServiceLocator.Instance.GetService<IKernelService>();
            var retValue = (LuaTable)kernelService.NewTable();
            retValue["success"] = (object)!errors.ContainsError();
            retValue["job_id"] = (object)(jobId);

            var errorTable = (LuaTable)kernelService.NewTable();
            // Every entry is logged before it goes into the table, including entries in a
            // successful result.
            foreach (var e in errors)
            {
                LogHelper.Instance.Log("HardwareFunctions.CreateResultTable contains error " + e);
                // Keying by code means duplicate codes collapse into one entry. With two H034
                // errors, the later description replaces the earlier one.
                errorTable[e.Code] = e.Description;
            }

            retValue["errors"] = errorTable;
            return retValue;
        }
    }
}
