/*
 * A read-only view of one download job on the engine side. It has the same fields as the update
 * manager's Download, with the id named Id.
 */
using System;

namespace Brarito.UpdateServices.Proxy.ComponentModel
{
    public interface IDownloadData
    {
        Guid Id { get; }
        string Name { get; }
        string Owner { get; }
        string Status { get; }
        string JobType { get; }
        ulong TotalBytes { get; }
        DateTime StartTime { get; }
        DateTime? FinishTime { get; }
        DateTime ModifiedTime { get; }
        ulong TotalBytesTransferred { get; }
    }
}
