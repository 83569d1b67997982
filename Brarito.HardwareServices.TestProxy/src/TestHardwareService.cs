/*
 * Holds the settings of the simulated hardware service: the vend outcome, whether router reset is
 * supported and which resets succeed, the correction statistics and camera read figures. One
 * shared instance carries them all through settable properties.
 */
using System.ComponentModel;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.HardwareServices.TestProxy.Common;

namespace Brarito.HardwareServices.TestProxy
{
    /// <summary>
    /// The simulated hardware: the outcomes its jobs give and the camera and correction statistics it reports.
    /// </summary>
    public class TestHardwareService
    {
        /// <summary>
        /// The single shared instance, created through Singleton.
        /// </summary>
        public static TestHardwareService Instance { get { return Singleton<TestHardwareService>.Instance; } }

        public PreposResultType VendResult { get; set; }
        public bool IsRouterResetEnabled { get; set; }
        public bool RouterResetSuccessful { get; set; }
        public bool TouchScreenResetSuccessful { get; set; }
        public bool ArcusResetSuccessful { get; set; }
        public bool ArcusResetOnVend { get; set; }
        public bool ArcusResetOnReturn { get; set; }
        /// <summary>
        /// A BindingList, so controls bound to it see statistics added or removed.
        /// </summary>
        public BindingList<IHardwareCorrectionStatistic> HardwareCorrectionStatistics { get; } = new BindingList<IHardwareCorrectionStatistic>();
        public int CurrentCameraGeneration { get; set; }
        public int BarcodeDecoder { get; set; }
        public int CameraReadStatsBarcodesRead { get; set; }
        /// <summary>
        /// The name is spelled ReadAttemps; callers must use it as it stands.
        /// </summary>
        public int CameraReadStatsReadAttemps { get; set; }
        public int CameraReadStatsSecureBarcodesRead { get; set; }

        /// <summary>
        /// Private, so code outside the class reaches the settings only through Instance.
        /// </summary>
        private TestHardwareService()
        {
        }
    }
}
