/*
 * A preference page for the device service mode. Its checkbox switches the simulator flag as soon
 * as it changes, and saving builds a new client helper and runs card reader detection again.
 */
using System.Windows.Forms;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;

namespace Brarito.HardwareServices.KernelExtension
{
	public partial class DeviceServiceGeneralPage : UserControl, IPreferencePageHost
	{
        public DeviceServiceGeneralPage()
        {
            this.InitializeComponent();
        }

        private void cbLiveCall_CheckedChanged(object sender, System.EventArgs e)
        {
            // Checked means live, so the simulator flag stores the inverse.
            DeviceServiceClientHelperSimulator.Instance.UseSimulatedCardReader = !this.cbLiveCall.Checked;
        }

        public bool SaveValues(IPreferencePage preferencePage)
        {
            // The old helper is removed first so the instance from the factory takes its place.
            // Detection runs after that so it uses the new helper.
            ServiceLocator.Instance.RemoveService(typeof(IDeviceServiceClientHelper));
            ServiceLocator.Instance.AddService(typeof(IDeviceServiceClientHelper), DeviceServiceClientHelperFactory.Create());
            ServiceLocator.Instance.GetService<IEnvironmentNotificationService>()?.DetectCardReaderAndRegisterTrackDataService();
            return true;
        }

        public void LoadValues(IPreferencePage preferencePage)
		{
			// Setting Checked here raises CheckedChanged, which writes back the same flag value.
			this.cbLiveCall.Checked = !DeviceServiceClientHelperSimulator.Instance.UseSimulatedCardReader;
		}
	}
}
