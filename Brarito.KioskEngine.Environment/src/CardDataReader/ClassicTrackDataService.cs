// Stand-in for the engine's track data service of a USB magnetic-stripe reader (a device): no reader is attached
// here, so a read started waits until it is stopped, and no card data is ever held.
using System;
using System.Collections.Generic;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TrackData;
using DeviceService.ComponentModel;
using DeviceService.ComponentModel.Commands;

namespace Brarito.KioskEngine.Environment.CardDataReader
{
    /// <summary>
    /// Every card-data getter answers null, false, zero or an empty ErrorList, so callers always
    /// see no usable card. Only the bookkeeping of started reads does anything.
    /// </summary>
    public class ClassicTrackDataService : IClassicTrackDataService
    {
        /// <summary>
        /// Reads started and not yet stopped. Every access takes a lock on this list.
        /// </summary>
        private readonly List<Read> m_reads = new List<Read>();

        public event EventHandler Notify;

        public bool IsOlderReader => true;

        public int GetKeyId() => 0;
        public void ClearData() { }
        /// <summary>
        /// Setting the event field to null drops every subscriber at once.
        /// </summary>
        public void ClearNotify() => Notify = null;
        public string GetNumber() => null;
        public string GetTrack1() => null;
        public string GetTrack2() => null;
        public bool HasValidData() => false;
        public string GetLastFour() => null;
        public string GetLastName() => null;
        public CardType? GetCardType() => null;
        public string GetFirstName() => null;
        public string GetExpiryYear() => null;
        public string GetExpiryMonth() => null;
        public void StopTrackParsing() { }
        public void StartTrackParsing() { }
        public ErrorList GetTrackErrors() => new ErrorList();
        public string GenerateCardHashId() => null;

        public void StartCardRead(CardReadRequestInfo request, Action<IReadCardJob> started, Action<Guid> interactionStarted, Action<CardReadRequestInfo, CardReadCompleteDetails> complete)
        {
            // Each read gets a fresh RequestId, and the Read object itself is the IReadCardJob
            // handed to started. complete is stored and not called until a stop ends the read.
            var read = new Read { RequestId = Guid.NewGuid(), Request = request, Complete = complete };
            lock (m_reads)
                m_reads.Add(read);
            // started runs after the lock is released, so it can start or stop reads itself.
            started?.Invoke(read);
        }

        /// <summary>
        /// Ends every read in progress as cancelled.
        /// </summary>
        public void StopCardRead(CancelReason reason)
        {
            // The reason is not used: the always-true predicate ends every pending read.
            StopReads(read => true);
        }

        public void StopAllSessionCardReads(Guid sessionId, CancelReason reason)
        {
            // A read whose Request is null never matches, because null compared with a Guid is
            // false.
            StopReads(read => read.Request?.SessionId == sessionId);
        }

        private void StopReads(Predicate<Read> match)
        {
            List<Read> stopped;
            lock (m_reads)
            {
                // FindAll and RemoveAll use the same predicate inside one lock, so the reads
                // completed below are exactly the ones removed.
                stopped = m_reads.FindAll(match);
                m_reads.RemoveAll(match);
            }
            // Completion runs outside the lock and reports each read by its own RequestId with
            // Success false. A read started from inside a callback is not in this list, so it is
            // left pending.
            foreach (var read in stopped)
                read.Complete?.Invoke(read.Request, new CardReadCompleteDetails { RequestId = read.RequestId, Success = false });
        }

        private class Read : IReadCardJob
        {
            public Guid RequestId { get; set; }
            public CardReadRequestInfo Request { get; set; }
            public Action<CardReadRequestInfo, CardReadCompleteDetails> Complete { get; set; }
        }
    }
}
