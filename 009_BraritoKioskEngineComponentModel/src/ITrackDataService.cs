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
    }
}
