using System;
using DeviceService.ComponentModel;
using DeviceService.ComponentModel.Requests;

namespace Brarito.KioskEngine.ComponentModel.TrackData
{
    /// <summary>
    /// What a card read asks of the reader.
    /// </summary>
    public class CardReadRequestInfo
    {
        public int Timeout { get; set; }
        public bool IsZeroTouchRead { get; set; }
        public DeviceInputType InputType { get; set; }
        public VasMode VasMode { get; set; }
        public Guid SessionId { get; set; }
    }

    /// <summary>
    /// The end of a card read: its data, the VAS pass read with it (the customer's profile number), and whether
    /// the card has left the reader.
    /// </summary>
    public class CardReadCompleteDetails
    {
        public Guid? RequestId { get; set; }
        public bool Success { get; set; }
        public ITrackData TrackData { get; set; }
        public string VasData { get; set; }
        public bool CardRemoved { get; set; }
    }

    /// <summary>
    /// The track data service of the device service's card reader (card reads by request).
    /// </summary>
    public interface IDeviceServiceTrackDataService : ITrackDataService
    {
    }

    /// <summary>
    /// The track data service of a plain USB magnetic reader.
    /// </summary>
    public interface IClassicTrackDataService : ITrackDataService
    {
    }
}

namespace Brarito.KioskEngine.ComponentModel.TrackData
{
    /// <summary>
    /// The certificate card data is encrypted with; RefreshCertificate fetches the current one.
    /// </summary>
    public interface ITrackDataEncryptionService
    {
        void RefreshCertificate();
    }
}
