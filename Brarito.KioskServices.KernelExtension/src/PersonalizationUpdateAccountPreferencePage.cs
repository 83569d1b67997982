/*
 * A test page for the personalization simulator. LoadValues fills the error combo with every
 * UpdateAccountResponseErrors value and selects the simulator's current code. Changing the
 * selection writes the chosen code back to the simulator. The button calls UpdateAccount on the
 * located service with the simulator's profile number, email and phone, the typed PIN and the two
 * checkbox states, and the callback reports the result in a message box.
 */
using System;

using System.Windows.Forms;

using Brarito.Core;

using Brarito.KioskEngine.ComponentModel;

using Brarito.KioskServices.Proxy;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model.Personalization;

using Brarito.KioskEngine.Environment.CardDataReader;

namespace Brarito.KioskServices.KernelExtension
{
    public partial class PersonalizationUpdateAccountPreferencePage : UserControl, IPreferencePageHost
    {
        public PersonalizationUpdateAccountPreferencePage()
        {
            InitializeComponent();
        }

        public bool SaveValues(IPreferencePage preferencePage)
        {
            // Nothing needs saving here, because combo changes are already written to the
            // simulator as they happen.
            return true;
        }

        public void LoadValues(IPreferencePage preferencePage)
        {
            PersonalizationServicesProxySimulator proxySim = PersonalizationServicesProxySimulator.Instance;
            if (proxySim == null)
                return;
            // Binding the DataSource can raise SelectedIndexChanged and write the first enum value
            // to the simulator, so the next line restores the stored code afterwards.
            this.cbUpdateAccountError.DataSource = Enum.GetValues(typeof(UpdateAccountResponseErrors));
            this.cbUpdateAccountError.SelectedItem = proxySim.UpdateAccountResponseCode;
        }

        private void cbUpdateAccountError_SelectedIndexChanged(object sender, EventArgs e)
        {
            PersonalizationServicesProxySimulator proxySim = PersonalizationServicesProxySimulator.Instance;
            
            // The cast relies on the combo holding only the enum values bound in LoadValues.
            if (proxySim != null)           
                proxySim.UpdateAccountResponseCode = (UpdateAccountResponseErrors)this.cbUpdateAccountError.SelectedItem;         
        }

        private void btnUpdateAccount_Click(object sender, EventArgs e)
        {
            IPersonalizationService updateService = ServiceLocator.Instance.GetService<IPersonalizationService>();
            Action<IUpdateAccountResult> updateCallback = updateAcountCallback;

            // The PIN is trimmed and then copied into a SecureString before the call.
            System.Security.SecureString securePin = CardHelper.CopyToSecure(this.tb_Pin.Text.Trim());
            
            PersonalizationServicesProxySimulator proxySim = PersonalizationServicesProxySimulator.Instance;
            
            if (proxySim == null)
                return;

            // The three identity strings come trimmed from the simulator, and the outcome arrives
            // later through updateCallback.
            updateService.UpdateAccount(proxySim.CustomerProfileNumber.Trim(), proxySim.LoginEmail.Trim(), proxySim.MobilePhoneNumber.Trim(), securePin, this.cbPunchCardOptIn.Checked, this.cbTextClubOptIn.Checked, updateCallback, false, AccountSourceType.Service);        
        }

        private void updateAcountCallback(IUpdateAccountResult result)
        {
            // On failure, both the response error code and the message are shown.
            if (result.Success)
            {
                MessageBox.Show("Call was successful");
            }
            else
            {
                MessageBox.Show(string.Format("Call was unsuccessful: {0} {1} ", result.UpdateAccountResponseError, result.ErrorMessage));
            }
        }             
    }
}
