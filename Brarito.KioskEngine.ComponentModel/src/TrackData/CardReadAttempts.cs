using System;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel.KioskServices;

namespace Brarito.KioskEngine.ComponentModel.TrackData
{
    public enum CardReadAttemptStatus
    {
        InProgress,
        Success,
        Error
    }

    /// <summary>
    /// The kind of technical fallback the card reader last reported; sent to the back end as its
    /// byte value.
    /// </summary>
    public enum FallbackType : byte
    {
    }

    /// <summary>
    /// One card read of a session, from the start of the read job to its authorization.
    /// </summary>
    public interface ICardReadAttempt
    {
        Guid? CardReadJobCommandRequestId { get; set; }
        CardReadAttemptStatus CardReadAttemptStatus { get; set; }
        DateTime? EndDateTime { get; set; }
        bool AttemptedCancel { get; set; }
        ITrackData TrackData { get; set; }
        IAuthorizeResult AuthorizeResult { get; set; }
    }

    /// <summary>
    /// The card reads of a session, oldest first.
    /// </summary>
    public interface ICardReadAttemptCollection : IEnumerable<ICardReadAttempt>
    {
        void Add(ICardReadAttempt attempt);
        ICardReadAttempt GetMostRecent();
        ICardReadAttempt GetByCardReadJobCommandRequestId(Guid? requestId);

        /// <summary>
        /// Whether the session's reads tell a chip read from a fallback swipe (a chip read was asked for).
        /// </summary>
        bool SupportsTechnicalFallbackTracking { get; }

        /// <summary>
        /// Whether a read of the session fell back from the chip to the stripe.
        /// </summary>
        bool IsInTrackableTechnicalFallback { get; }
    }
}
