using System;

namespace Brarito.KioskEngine.ComponentModel
{
    public enum ShutDownReason
    {
        Kiosk,
        DeviceConnection
    }

    /// <summary>
    /// Why and when the device service last shut down.
    /// </summary>
    public class DeviceServiceShutDownInfo
    {
        public ShutDownReason ShutDownReason { get; set; }
        public DateTime ShutDownTime { get; set; }
    }

    /// <summary>
    /// Whether a card is in the reader (a chip read leaves it there until removed).
    /// </summary>
    public class GetCardInsertedStatusResponseEvent
    {
        public DeviceService.ComponentModel.InsertedStatus CardInsertedStatus { get; set; }
    }

    public class ValidateVersionModel
    {
        public bool IsCompatible { get; set; }
    }

    /// <summary>
    /// The client of the local device service that drives the card reader.
    /// </summary>
    public interface IDeviceServiceClientHelper
    {
        Version DeviceServiceVersion { get; }
        Version DeviceServiceClientVersion { get; }
        bool IsConnectedToDeviceService { get; }
        bool IsCardReaderConnected { get; }
        bool SupportsEMV { get; }
        ValidateVersionModel ValidateVersion();
        bool ShutDownDeviceService(bool force, ShutDownReason reason);
        void SendTamperedCardReaderKioskAlertMessage();

        bool IsCardReaderTampered { get; set; }
        bool SupportsVas { get; }

        /// <summary>
        /// The last shut down of the device service, or null while it runs.
        /// </summary>
        DeviceServiceShutDownInfo DeviceServiceShutDownInfo { get; }

        /// <summary>
        /// Asks the device service to check the reader's activation and to report its status.
        /// </summary>
        void CheckDeviceActivation();
        void CheckDeviceStatus();

        /// <summary>
        /// Tells the device service whether the card just read was authorized.
        /// </summary>
        void ReportAuthorizeResult(bool success);

        /// <summary>
        /// The device service asks this before it shuts down; false holds it back.
        /// </summary>
        void RegisterOnDeviceServiceCanShutDownHandler(Func<bool> canShutDown);

        void GetCardInsertedStatus(Action<GetCardInsertedStatusResponseEvent> complete);
    }
}
