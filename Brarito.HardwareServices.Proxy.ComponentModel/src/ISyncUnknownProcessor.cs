/*
 * Declares two job schedulers. The unknown-item one takes an optional force flag and handles a
 * SyncLocations job by its id.
 */
namespace Brarito.HardwareServices.Proxy.ComponentModel
{
    public interface ISyncUnknownProcessor
    {
        void ScheduleJob(bool forceSync = false);
        void ProcessSyncLocationsComplete(string jobId);
    }

    public interface ISyncEmptiesProcessor
    {
        void ScheduleJob();
    }
}
