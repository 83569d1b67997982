using System.Collections.Generic;
using System.Security;
using Brarito.Core;
using DeviceService.ComponentModel;

namespace Brarito.KioskEngine.ComponentModel.TrackData
{
    /// <summary>
    /// The data of one card read, as the rental session keeps it.
    /// </summary>
    public interface ITrackData
    {
        ResponseStatus ReadStatus { get; }
        List<TrackDataError> Errors { get; }
        CardSourceType CardSourceType { get; }
        CardType CardType { get; }
        WalletType WalletType { get; }
        bool CardHasChip { get; }
        string CardHashId { get; }
        string ReservationHashId { get; }
        string FirstName { get; }
        string LastName { get; }
        string FirstSix { get; }
        string LastFour { get; }
        string ExpiryYear { get; }
        string ExpiryMonth { get; }
        bool EmvEnabled { get; }
        bool ContactlessEnabledAndSupportsEmv { get; }
        bool IsInTechnicalFallback { get; }
        bool NextCardReadIsInTechnicalFallback { get; }
        bool HasVas { get; }
        string VasIdentifier { get; }
        bool HasValidData();
        bool HasErrors();
        bool HasTamperedError();
        bool HasSwipedCardIsChipEnabledError();
        bool HasReservationMobileDeviceError();
        bool CardSourceTypeIsEMVContactOrQuickChip();
        bool CardSourceTypeIsEMVContactlessOrMobileOrMSDContactless();
        bool CardSourceTypeIsMobileAndHasPayAndNotVas();
        bool WalletTypeIsGoogleAndHasPayAndHasVas();
        bool WalletTypeIsGoogleAndNotVas();
    }

    /// <summary>
    /// An error the reader reported for a read (e.g. "TimeOut", "READERDISCONNECT").
    /// </summary>
    public class TrackDataError
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A read whose account number and track 2 are encrypted with the kiosk's certificate.
    /// </summary>
    public interface IUnencryptedTrackData : ITrackData
    {
        int? EncryptionCerificateKeyId { get; }
        string EncryptedAccountNumber { get; }
        SecureString EncryptedTrack2 { get; }
    }

    /// <summary>
    /// A read encrypted by the reader itself (its key serial number and encrypted data).
    /// </summary>
    public interface IEncryptedTrackData : ITrackData
    {
        string KSN { get; }
        string ICEncData { get; }
        string MfgSerialNumber { get; }
    }

    /// <summary>
    /// A chip read with its EMV tags.
    /// </summary>
    public interface IEMVTrackData : ITrackData
    {
        IDictionary<string, string> Tags { get; }
    }
}
