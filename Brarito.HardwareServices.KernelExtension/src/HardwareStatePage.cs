/*
 * Preference page that shows and edits the camera generation, the barcode decoder and three camera
 * read counters. LoadValues binds each combo box to every value of its enum type. It selects the
 * current setting, read as an int from IHardwareState through the service locator, and fills the
 * counter boxes from TestHardwareService. SaveValues writes all values to TestHardwareService, not
 * to IHardwareState.
 */
using Brarito.Core;
using Brarito.HardwareServices.TestProxy;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.FraudServices;
using System;
using System.Windows.Forms;

namespace Brarito.HardwareServices.KernelExtension
{
    public partial class HardwareStatePage : UserControl, IPreferencePageHost
    {
        #region Ctor

        public HardwareStatePage()
        {
            InitializeComponent();
        }

        #endregion

        #region IPreferencePageHost Members

        public void LoadValues(IPreferencePage preferencePage)
        {
            var hardwareState = ServiceLocator.Instance.GetService<IHardwareState>();
            cmb_cameraGeneration.DataSource = Enum.GetValues(typeof(CameraGeneration));
            // The stored int is cast to the enum so that it matches the boxed enum values in the
            // DataSource and can become the selected item.
            cmb_cameraGeneration.SelectedItem = (CameraGeneration)hardwareState.CurrentCameraGeneration;

            cmb_barcodeDecoder.DataSource = Enum.GetValues(typeof(BarcodeServices));
            cmb_barcodeDecoder.SelectedItem = (BarcodeServices)hardwareState.BarcodeDecoder;

            textBoxBarcodesRead.Text = TestHardwareService.Instance.CameraReadStatsBarcodesRead.ToString();
            textBoxReadAttempts.Text = TestHardwareService.Instance.CameraReadStatsReadAttemps.ToString();
            textBoxSecureBarcodesRead.Text = TestHardwareService.Instance.CameraReadStatsSecureBarcodesRead.ToString();
        }

        public bool SaveValues(IPreferencePage preferencePage)
        {
            // A null selection leaves the stored value untouched.
            if (cmb_cameraGeneration.SelectedItem != null)
            {
                TestHardwareService.Instance.CurrentCameraGeneration = (int)cmb_cameraGeneration.SelectedItem;
            }
            if (cmb_barcodeDecoder.SelectedItem != null)
            {
                TestHardwareService.Instance.BarcodeDecoder = (int)cmb_barcodeDecoder.SelectedItem;
            }

            // Only text that parses as an int is saved. For example, "12" stores 12, while "abc"
            // or an empty box keeps the old counter. SaveValues always returns true.
            if (int.TryParse(textBoxSecureBarcodesRead.Text, out int sbrResult))
            {
                TestHardwareService.Instance.CameraReadStatsSecureBarcodesRead = sbrResult;
            }
            if (int.TryParse(textBoxBarcodesRead.Text, out int brResult))
            {
                TestHardwareService.Instance.CameraReadStatsBarcodesRead = brResult;
            }
            if (int.TryParse(textBoxReadAttempts.Text, out int rrResult))
            {
                TestHardwareService.Instance.CameraReadStatsReadAttemps = rrResult;
            }
            return true;
        }

        #endregion
    }
}
