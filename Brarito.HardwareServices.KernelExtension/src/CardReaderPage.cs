/*
 * Shows the device service and card reader state on a preference page. LoadValues fills the page
 * in two phases: quick property reads fill the version fields and connection boxes right away, and
 * a background task runs the slower version check, whose results a continuation writes on the UI
 * scheduler. The Refresh button runs the same load again.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DeviceService.ComponentModel.Responses;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.KioskEngine.Environment.CardDataReader;

namespace Brarito.HardwareServices.KernelExtension
{
    public partial class CardReaderPage : UserControl, IPreferencePageHost
    {
        public CardReaderPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The page has nothing to store, so saving always reports success.
        /// </summary>
        public bool SaveValues(IPreferencePage preferencePage)
        {
            return true;
        }

        public void LoadValues(IPreferencePage preferencePage)
        {
            var viewService = ServiceLocator.Instance.GetService<IViewService>();
            var deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();

            ValidateVersionModel validateVersionModel = null;
            var supportsEMV = false;

            // The loading panel covers the checkboxes that the continuation fills, and the
            // continuation hides it again.
            this.panelLoadingData.Visible = true;

            // Both locals are written only inside this task and read only in the continuation,
            // which runs after the task ends. Because the continuation also runs when the task
            // faults, a failed check leaves them null and false and the panel still hides.
            Task.Factory.StartNew(() =>
            {
                validateVersionModel = deviceServiceClientHelper?.ValidateVersion();
                supportsEMV = deviceServiceClientHelper?.SupportsEMV ?? false;
            }).ContinueWith(task =>
            {
                this.checkBoxDeviceServiceClientCompatible.Checked = validateVersionModel?.IsCompatible ?? false;
                this.checkBoxDeviceServiceCardReaderConnected.Checked = deviceServiceClientHelper?.IsCardReaderConnected ?? false;
                this.checkBoxSupportsEMV.Checked = supportsEMV;

                this.panelLoadingData.Visible = false;
            }, CancellationToken.None, TaskContinuationOptions.None, viewService?.UITaskScheduler);

            // These synchronous reads run straight away, usually before the background task
            // finishes.
            this.textBoxDeviceServiceVersion.Text = deviceServiceClientHelper?.DeviceServiceVersion?.ToString();
            this.textBoxDeviceServiceClientVersion.Text = deviceServiceClientHelper?.DeviceServiceClientVersion?.ToString();

            this.checkBoxDeviceServiceConnected.Checked = deviceServiceClientHelper?.IsConnectedToDeviceService
                                                          ?? false;

            this.checkBoxUSBCardReaderConnected.Checked = CardReaderDetector.IsUSBCardReaderAttached();

            var trackDataService = ServiceLocator.Instance.GetService<ITrackDataService>();
            // The full type name is cut to its last dotted segment, so a name such as "A.B.Reader"
            // shows as "Reader". When no service is registered, the label shows an empty string.
            var typeName                     = trackDataService?.GetType()?.ToString();
            if (!string.IsNullOrEmpty(typeName) && typeName.Contains("."))
            {
                typeName = typeName.Split('.').Last();
            }
            this.labelRegisteredServiceValue.Text = typeName ?? "";
        }

        private void buttonRefresh_Click(object sender, System.EventArgs e)
        {
            // LoadValues ignores its argument, so passing null is enough for a reload.
            this.LoadValues(null);
        }
    }
}
