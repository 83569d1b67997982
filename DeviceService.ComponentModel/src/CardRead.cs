using System;

namespace DeviceService.ComponentModel
{
    /// <summary>
    /// The phone wallet a contactless read came from; Default for a card.
    /// </summary>
    public enum WalletType
    {
        Default,
        Apple,
        Google
    }

    /// <summary>
    /// The ways the card reader is asked to accept a card.
    /// </summary>
    [Flags]
    public enum DeviceInputType
    {
        None = 0,
        MagStripe = 1,
        EMV = 2,
        Contactless = 4,
        MobilePinpad4DigitOr8DigitPin = 8
    }

    /// <summary>
    /// How the card of a read was presented.
    /// </summary>
    public enum CardSourceType
    {
        Unknown,
        Magnetic,
        EMV,
        ContactQuickChip,
        EMVContactless,
        MSDContactless,
        Mobile
    }

    /// <summary>
    /// The outcome of a card read.
    /// </summary>
    public enum ResponseStatus
    {
        Null,
        Success,
        Error,
        Timeout,
        Cancelled,
        UserCancel
    }

    public enum InsertedStatus
    {
        Unknown,
        Inserted,
        Removed
    }

    /// <summary>
    /// Why a card read is stopped.
    /// </summary>
    public enum CancelReason
    {
        ZeroTouchReset,
        Suspending,
        PoweredDown,
        SessionEnded
    }
}

namespace DeviceService.ComponentModel.Requests
{
    /// <summary>
    /// Whether a read asks the phone for its value-added-service (loyalty) pass.
    /// </summary>
    public enum VasMode
    {
        VasNotRequired,
        VasRequiredButCannotBeChecked,
        Swipe
    }
}

namespace DeviceService.ComponentModel.Commands
{
    /// <summary>
    /// A card read started on the reader, known by its request id.
    /// </summary>
    public interface IReadCardJob
    {
        Guid RequestId { get; }
    }
}
