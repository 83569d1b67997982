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

        /// <summary>
        /// Shuts the simulated service down unless the registered check holds it back (force overrides it).
        /// </summary>
        public bool ShutDownDeviceService(bool force, ShutDownReason reason)
        {
            if (!force && m_canShutDown != null && !m_canShutDown())
                return false;
            IsConnectedToDeviceService = false;
            DeviceServiceShutDownInfo = new DeviceServiceShutDownInfo { ShutDownReason = reason, ShutDownTime = DateTime.Now };
            return true;
        }

        public bool SupportsVas { get; set; }

        public DeviceServiceShutDownInfo DeviceServiceShutDownInfo { get; private set; }

        /// <summary>
        /// Whether the simulated card is still in the reader.
        /// </summary>
        public bool CardInserted { get; set; }

        public void CheckDeviceActivation()
        {
        }

        public void CheckDeviceStatus()
        {
        }

        public void ReportAuthorizeResult(bool success)
        {
            LogHelper.Instance.Log("Simulated device service: authorize result {0}.", success);
        }

        public void RegisterOnDeviceServiceCanShutDownHandler(Func<bool> canShutDown)
        {
            m_canShutDown = canShutDown;
        }

        public void GetCardInsertedStatus(Action<GetCardInsertedStatusResponseEvent> complete)
        {
            complete?.Invoke(new GetCardInsertedStatusResponseEvent { CardInsertedStatus = CardInserted ? DeviceService.ComponentModel.InsertedStatus.Inserted : DeviceService.ComponentModel.InsertedStatus.Removed });
        }

        private Func<bool> m_canShutDown;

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
