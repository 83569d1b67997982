/*
 * Records card read attempts and hands them back for lookups. CardReadAttempt is a plain settable
 * record. The collection keeps attempts in the order they were added, so "most recent" means the
 * last one added. Every member, including the fallback checks, scans or changes the list under the
 * same lock that Add takes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.ComponentModel.TrackData;

namespace Brarito.KioskEngine.Environment.CardDataReader
{
    public class CardReadAttempt : ICardReadAttempt
    {
        public Guid? CardReadJobCommandRequestId { get; set; }
        public CardReadAttemptStatus CardReadAttemptStatus { get; set; }
        public DateTime? EndDateTime { get; set; }
        public bool AttemptedCancel { get; set; }
        public ITrackData TrackData { get; set; }
        public IAuthorizeResult AuthorizeResult { get; set; }
        /// <summary>
        /// A flags value: SupportsTechnicalFallbackTracking tests it for the EMV bit with HasFlag,
        /// so a value combining EMV with other inputs still counts.
        /// </summary>
        public DeviceService.ComponentModel.DeviceInputType DeviceInputType { get; set; }
        public DateTime? StartDateTime { get; set; }
    }

    /// <summary>
    /// Card reads are added from the reader's callbacks and read from the UI, so each call takes the
    /// lock and enumeration runs over a copy.
    /// </summary>
    public class CardReadAttemptCollection : ICardReadAttemptCollection
    {
        private readonly List<ICardReadAttempt> _attempts = new List<ICardReadAttempt>();

        public void Add(ICardReadAttempt attempt)
        {
            lock (_attempts)
            {
                _attempts.Add(attempt);
            }
        }

        public ICardReadAttempt GetMostRecent()
        {
            lock (_attempts)
            {
                // Null when nothing has been added yet.
                return _attempts.LastOrDefault();
            }
        }

        public ICardReadAttempt GetByCardReadJobCommandRequestId(Guid? requestId)
        {
            lock (_attempts)
            {
                // When several attempts share an id, the last one added wins. A null requestId
                // matches attempts whose id was never set, because == on two null Guid? values is
                // true.
                return _attempts.LastOrDefault(a => a.CardReadJobCommandRequestId == requestId);
            }
        }

        public bool SupportsTechnicalFallbackTracking
        {
            // OfType counts only the concrete CardReadAttempt class, so other ICardReadAttempt
            // implementations never make this true.
            get { lock (_attempts) return _attempts.OfType<CardReadAttempt>().Any(a => a.DeviceInputType.HasFlag(DeviceService.ComponentModel.DeviceInputType.EMV)); }
        }

        public bool IsInTrackableTechnicalFallback
        {
            // An attempt with no TrackData counts as not in fallback, so an empty collection gives
            // false.
            get { lock (_attempts) return _attempts.Any(a => a.TrackData?.IsInTechnicalFallback ?? false); }
        }

        public IEnumerator<ICardReadAttempt> GetEnumerator()
        {
            lock (_attempts)
            {
                // ToList copies the list under the lock, so the caller walks a snapshot, and a
                // later Add neither appears in it nor breaks the enumeration.
                return _attempts.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
