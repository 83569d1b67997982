/*
 * One update-manager download job in the form the client reads from the service's JSON answers.
 * FinishTime is nullable, unlike StartTime and ModifiedTime.
 */
using System;

namespace Brarito.UpdateManager.ComponentModel
{
    /// <summary>
    /// A download job of the update manager.
    /// </summary>
    public class Download
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Owner { get; set; }
        public string Status { get; set; }
        public string JobType { get; set; }
        public ulong TotalBytes { get; set; }
        public ulong TotalBytesTransfered { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? FinishTime { get; set; }
        public DateTime ModifiedTime { get; set; }
    }
}
