/*
 * Lets a user view and edit the broker proxy's URL and timeout. LoadValues copies the proxy's
 * current values into the two text boxes, and each box writes its value back to the proxy when
 * focus leaves it, so SaveValues has nothing left to do and always reports success.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using Brarito.BrokerServices.Proxy;
using Brarito.KioskEngine.ComponentModel;

#endregion

namespace Brarito.BrokerServices.KernelExtension
{
    public partial class GeneralPreferencePage : UserControl, IPreferencePageHost
    {
        public GeneralPreferencePage()
        {
            InitializeComponent();
        }

        #region IPreferencePageHost Members

        public bool SaveValues(IPreferencePage preferencePage)
        {
            return true;
        }

        public void LoadValues(IPreferencePage preferencePage)
        {
            m_brokerServicesUrlTextBox.Text = BrokerServicesProxy.Instance.Url;
            m_brokerServicesTimeoutTextBox.Text = BrokerServicesProxy.Instance.Timeout.ToString();
        }

        #endregion IPreferencePageHost Members

        private void OnLeaveBrokerServicesUrlTextBox(object sender, EventArgs e)
        {
            var brokerServicesUrl = BrokerServicesProxy.Instance.Url;
            // An empty box keeps the proxy's existing URL rather than clearing it.
            if (!String.IsNullOrEmpty(m_brokerServicesUrlTextBox.Text))
                brokerServicesUrl = m_brokerServicesUrlTextBox.Text;
            BrokerServicesProxy.Instance.Url = brokerServicesUrl;
        }

        private void OnLeaveBrokerServicesTimeoutTextBox(object sender, EventArgs e)
        {
            int val;
            // Text that does not parse, such as "12a", leaves the timeout unchanged.
            if (!Int32.TryParse(m_brokerServicesTimeoutTextBox.Text, out val))
                return;
            BrokerServicesProxy.Instance.Timeout = val;
        }
    }
}
