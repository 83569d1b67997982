using System;
using Brarito.Core;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Notify is raised by the service; ClearNotify detaches its handlers.
    /// </summary>
    public interface ITrackDataService
    {
        event EventHandler Notify;
        int GetKeyId();
        void ClearData();
        void ClearNotify();
        string GetNumber();
        string GetTrack1();
        string GetTrack2();
        bool HasValidData();
        string GetLastFour();
        string GetLastName();
        CardType? GetCardType();
        string GetFirstName();
        string GetExpiryYear();
        string GetExpiryMonth();
        void StopTrackParsing();
        void StartTrackParsing();
        ErrorList GetTrackErrors();

        /// <summary>
        /// Yields a hash to identify a card without handing out its full number.
        /// </summary>
        string GenerateCardHashId();

        /// <summary>
        /// True for a reader that only swipes (no chip, contactless or card-read jobs).
        /// </summary>
        bool IsOlderReader { get; }

        /// <summary>
        /// Starts a card read: started gets the job, interactionStarted the request id once a card is presented,
        /// complete the request and its outcome.
        /// </summary>
        void StartCardRead(TrackData.CardReadRequestInfo request, Action<DeviceService.ComponentModel.Commands.IReadCardJob> started, Action<Guid> interactionStarted, Action<TrackData.CardReadRequestInfo, TrackData.CardReadCompleteDetails> complete);

        void StopCardRead(DeviceService.ComponentModel.CancelReason reason);

        void StopAllSessionCardReads(Guid sessionId, DeviceService.ComponentModel.CancelReason reason);
    }
}
