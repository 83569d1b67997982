using System;

namespace Brarito.KioskEngine.ComponentModel
{
    public enum ShutDownReason
    {
        Kiosk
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
    }
}
