/*
 * Lets the user view and edit the shared HardwareService instance's URL and timeout. LoadValues
 * copies both values into the text boxes, and SaveValues validates them before writing them back.
 * Problems are shown through the error provider, and SaveValues returns false so the host can tell
 * the save did not happen.
 */
using System.Windows.Forms;
using Brarito.HardwareServices.Proxy;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.HardwareServices.KernelExtension
{
    public partial class GeneralPreferencePage : UserControl, IPreferencePageHost
    {
        public GeneralPreferencePage()
        {
            InitializeComponent();
        }

        public bool SaveValues(IPreferencePage preferencePage)
        {
            // Both errors are cleared first, so a message from an earlier failed save does not
            // linger once the field is fixed.
            m_errorProvider.SetError(m_hardwareServiceUrlTextBox, string.Empty);
            m_errorProvider.SetError(m_hardwareServiceTimeoutTextBox, string.Empty);
            // Checks stop at the first failure, so at most one error shows per attempt.
            if (string.IsNullOrEmpty(m_hardwareServiceUrlTextBox.Text))
            {
                m_errorProvider.SetError(m_hardwareServiceUrlTextBox, "The Hardware Service URL is a required field.");
                return false;
            }
            if (string.IsNullOrEmpty(m_hardwareServiceTimeoutTextBox.Text))
            {
                m_errorProvider.SetError(m_hardwareServiceTimeoutTextBox, "The Hardware Service Timeout is a required field.");
                return false;
            }
            if (!int.TryParse(m_hardwareServiceTimeoutTextBox.Text, out int num))
            {
                m_errorProvider.SetError(m_hardwareServiceTimeoutTextBox, "The Hardware Service Timeout must be a valid integer value.");
                return false;
            }
            // Each property is assigned only when it differs, so unchanged values never reach the
            // setters.
            if (HardwareService.Instance.Url != m_hardwareServiceUrlTextBox.Text)
            {
                HardwareService.Instance.Url = m_hardwareServiceUrlTextBox.Text;
            }
            if (HardwareService.Instance.Timeout != num)
            {
                HardwareService.Instance.Timeout = num;
            }
            return true;
        }

        public void LoadValues(IPreferencePage preferencePage)
        {
            m_hardwareServiceUrlTextBox.Text = HardwareService.Instance.Url;
            m_hardwareServiceTimeoutTextBox.Text = HardwareService.Instance.Timeout.ToString();
        }
    }
}
