/*
 * Declares the engine's contract with the hardware layer. Nearly every call returns an ErrorList,
 * and the calls with an out jobId hand back a job id that Trash, Resume, Suspend, Terminate,
 * GetProgramResults and GetJobErrors take afterwards. The event handler passed along receives the
 * job id, a timestamp and a message, and the status handler receives the job id and a status
 * string. Queries such as GetSchedulerStatus or HasAbeDevice return their answer through an out
 * parameter instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.HardwareServices.Proxy.ComponentModel
{
    /// <summary>
    /// The HAL as the engine sees it: jobs are scheduled by name and reported through the handlers.
    /// </summary>
    public interface IHardwareService
    {
        bool CanSwitch();
        /// <summary>
        /// Takes a status as a string, the form the status handler and IHardwareJob.Status carry.
        /// </summary>
        bool IsComplete(string status);
        bool IsTest();
        ErrorList Initialize();
        /// <summary>
        /// Unlike the other job calls, the out jobId comes first, before the handlers.
        /// </summary>
        ErrorList Init(out string jobId, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler);
        /// <summary>
        /// Priority and start time are passed as strings here, whereas Sync and the QLM calls take
        /// a nullable DateTime; the stack values are read-only.
        /// </summary>
        ErrorList ScheduleJob(string scriptName, string label, bool enableDebugging, string priority, string startTimeString, ReadOnlyCollection<object> stackValues, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, bool allowMultiple, out string jobId);
        /// <summary>
        /// Either prepositioned location may be null.
        /// </summary>
        ErrorList Vend(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string[] barcodes, int? prepositionedDeck, int? prepositionedSlot, out string jobId);
        ErrorList PreposVend(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string[] barcodes, out string jobId);
        ErrorList CheckPicker(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        /// <summary>
        /// Locations are given as single integers rather than deck and slot pairs.
        /// </summary>
        ErrorList VendLocations(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, IList<int> locations, out string jobId);
        ErrorList ResetLocations(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, IList<int> locations, out string jobId);
        /// <summary>
        /// Takes one explicit deck and slot.
        /// </summary>
        ErrorList VendUnknown(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, int deck, int slot, out string jobId);
        ErrorList Return(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        /// <summary>
        /// The return time is passed as a string.
        /// </summary>
        ErrorList ReturnUnknown(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string returnTime, out string jobId);
        /// <summary>
        /// Covers the range from startDeck/startSlot to endDeck/endSlot; label and an optional
        /// start time come first.
        /// </summary>
        ErrorList Sync(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string label, DateTime? startTime, int startDeck, int startSlot, int endDeck, int endSlot, out string jobId);
        ErrorList SyncLocations(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, string label, DateTime? startTime, IList<int> locations, out string jobId);
        ErrorList GetHardwareStatus(DateTime? startTime, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList SoftSync(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        /// <summary>
        /// This overload also takes a start time and label, in the opposite order to Sync.
        /// </summary>
        ErrorList SoftSync(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, DateTime? startTime, string label, out string jobId);
        /// <summary>
        /// In this group, label and start time lead and the handlers follow, the reverse of the
        /// vend calls, so the argument order needs care.
        /// </summary>
        ErrorList QlmUnload(string label, DateTime? startTime, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList QlmThin(string label, DateTime? startTime, string[] ids, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        /// <summary>
        /// Takes four separate string arrays, in this fixed order.
        /// </summary>
        ErrorList VmzThin(string label, DateTime? startTime, string[] barcodesToBin, string[] rebalances, string[] redeployments, string[] barcodesToVmz, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList QlmUnloadAndThin(string label, DateTime? startTime, string[] ids, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList GetBarcodesInBin(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList GetInventoryStats(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList VMZRemovedThins(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList GetNonThinsInVMZ(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList VMZMerchSummary(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList FileMarkerDisk(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, int markerDeck, int markerSlot, out string jobId);
        ErrorList ClearMerchStatus(string[] ids, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList GetBarcodeVMZPosition(string[] ids, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        /// <summary>
        /// These job controls take the id handed back by the scheduling calls.
        /// </summary>
        ErrorList Trash(string jobId);
        ErrorList Resume(string jobId);
        ErrorList Suspend(string jobId);
        ErrorList Terminate(string jobId);
        /// <summary>
        /// Acts on all jobs, with no id.
        /// </summary>
        ErrorList ResumeAll();
        ErrorList SuspendAll();
        ErrorList GetProgramResults(string jobId, out ReadOnlyCollection<IHardwareResult> hardwareResults);
        /// <summary>
        /// Two error lists: the return value reports the call itself, the out list holds the job's
        /// recorded errors.
        /// </summary>
        ErrorList GetJobErrors(string jobId, out ErrorList errors);
        /// <summary>
        /// Reports through HardwareImmediateExecutionHandler with the command, a success flag, the
        /// stack and the errors; bundleName may be omitted.
        /// </summary>
        ErrorList ExecuteImmediate(string command, HardwareImmediateExecutionHandler eventHandler, bool clearStack, string bundleName = null);
        ErrorList ExecuteServiceCommand(string command);
        ErrorList GetSchedulerStatus(out string status);
        ErrorList GetHardwareJobs(out ReadOnlyCollection<IHardwareJob> hardwareJobs);
        /// <summary>
        /// SuspendAllJobsForMaintenance, GetSuspendedMaintenanceModeJobs and
        /// ResumeAllMaintenanceSuspendedJobs act on the same set of jobs.
        /// </summary>
        ErrorList SuspendAllJobsForMaintenance();
        ErrorList GetSuspendedMaintenanceModeJobs(out ReadOnlyCollection<IHardwareJob> suspendedJobs);
        ErrorList ResumeAllMaintenanceSuspendedJobs();
        ErrorList GetInitStatus(out string status);
        ErrorList NotifyMaintModeState(bool goingIntoMM);
        ErrorList ReadFraudDisc(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList PrepForRedeploy(string[] decksToChange, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        /// <summary>
        /// Rotation and last deck are plain integers.
        /// </summary>
        ErrorList PrepUnloadZone(int rotation, int last_deck, HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList HasAbeDevice(out bool hasAbeDevice);
        /// <summary>
        /// HardwareServiceExtensions offers this and PowerCycleRouter with a ref job id for callers
        /// that use ref.
        /// </summary>
        ErrorList ResetTouchScreenController(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        ErrorList PowerCycleRouter(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
        /// <summary>
        /// The install date may come back null.
        /// </summary>
        ErrorList IRHardwareInstalled(out DateTime? installDate);
        ErrorList SupportsRouterReset(out bool isSupported);
        /// <summary>
        /// The same ReadOnlyCollection type as the imported one, named in full.
        /// </summary>
        ErrorList GetHardwareCorrectionStats(out System.Collections.ObjectModel.ReadOnlyCollection<IHardwareCorrectionStatistic> stats);
        ErrorList RemoveHardwareCorrectionStats(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler, out string jobId);
    }
}
