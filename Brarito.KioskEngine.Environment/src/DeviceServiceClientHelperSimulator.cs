using System;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// A device service and card reader simulated in the engine, set from the Device Service Simulator page.
    /// </summary>
    public class DeviceServiceClientHelperSimulator : IDeviceServiceClientHelper
    {
        public static DeviceServiceClientHelperSimulator Instance { get { return Singleton<DeviceServiceClientHelperSimulator>.Instance; } }

        /// <summary>
        /// Whether the factory hands out this simulator instead of the live device service client.
        /// </summary>
        public bool UseSimulatedCardReader { get; set; }

        public bool IsConnectedToDeviceService { get; set; }
        public bool IsCardReaderConnected { get; set; }
        public bool IsCardReaderTampered { get; set; }
        public bool SupportsEMV { get; set; }

        public Version DeviceServiceVersion { get { return DeviceServiceClientVersion; } }
        public Version DeviceServiceClientVersion { get { return typeof(DeviceServiceClientHelperSimulator).Assembly.GetName().Version; } }

        public ValidateVersionModel ValidateVersion()
        {
            return new ValidateVersionModel { IsCompatible = IsConnectedToDeviceService };
        }

        public bool ShutDownDeviceService(bool force, ShutDownReason reason)
        {
            IsConnectedToDeviceService = false;
            return true;
        }

        public void SendTamperedCardReaderKioskAlertMessage()
        {
            LogHelper.Instance.Log("Simulated device service: tampered card reader alert (reader tampered: {0}).", IsCardReaderTampered);
        }

        private DeviceServiceClientHelperSimulator()
        {
        }
    }

    public static class DeviceServiceClientHelperFactory
    {
        /// <summary>
        /// The simulator when it is chosen; the live device service client is not in the tree, so null otherwise.
        /// </summary>
        public static IDeviceServiceClientHelper Create()
        {
            return DeviceServiceClientHelperSimulator.Instance.UseSimulatedCardReader ? DeviceServiceClientHelperSimulator.Instance : null;
        }
    }
}
