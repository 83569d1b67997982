/*
 * Shows the kiosk's ping service information from the KioskEngine API and lets the user send a
 * test ping when the service reports itself enabled. LoadValues fetches the info, reports status
 * in the header, sets whether the send button is enabled and binds the page to the info. The send
 * handler tells a failed call to the API apart from a ping whose own result status is not 200.
 */
using Brarito.KioskEngine.PreferenceManager.Controls;
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.KioskHealth;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.KioskEngine.PreferenceManager.UpdateClientService
{
    /// <summary>
    /// This preference page is used for the kiosk's Ping service
    /// </summary>
    [PreferencePage(Name = "Ping Service", Path = "Update Client Service/Kiosk Health/Ping Service", TreeOrder = 220)]
    public partial class PingUserControl : UserControl, IPreferencePageHost
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PingUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Saves the values.
        /// </summary>
        /// <param name="preferencePage">The preference page to save.</param>
        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            // Nothing on this page is editable, so the save is a task that always yields true.
            return await Task<bool>.Run(() =>
            {
                return true;
            });
        }

        /// <summary>
        /// Loads the values.
        /// </summary>
        /// <param name="preferencePage">The preference page associated with this host.</param>
        public async void LoadValues(IPreferencePage preferencePage)
        {
            PreferencePageHeaderUserControl.SetStatusText("Loading...");
            // Disabled before the request so no ping can be sent while the enabled state is
            // unknown.
            SendPingButton.IsEnabled = false;
            var response = await KioskEngineApiKioskHealthClient.GetPingServerInfo();
            PreferencePageHeaderUserControl.SetStatusText<Rental.Model.UpdateClientService.KioskHealth.PingServiceInfo>(response);
            // A missing response or payload counts as disabled.
            SendPingButton.IsEnabled = response?.Response?.Enabled ?? false;
            this.DataContext = response?.Response;
        }

        private async void SendPingButton_Click(object sender, RoutedEventArgs e)
        {
            PreferencePageHeaderUserControl.SetStatusText("Sending ping...");
            var pingResponse = await KioskEngineApiKioskHealthClient.SendPing();
            PreferencePageHeaderUserControl.SetStatusText(null);

            string message = $"Ping sent successfully.";
            // The HTTP call to the API is checked first; only if it succeeded is the ping result's
            // own status inspected, so an API success whose payload carries 500 still reports
            // "Ping failed.  StatusCode=500".
            if(!pingResponse.IsSuccessStatusCode)
            {
                message = $"Ping failed.  Error sending message to KioskEngine API.  StatusCode={pingResponse?.StatusCode.ToString()}";
            }
            else if (pingResponse?.Response?.StatusCode != 200)
            {
                message = $"Ping failed.  StatusCode={pingResponse?.Response?.StatusCode}";
            }
            SimpleMessageWindow.Show(ControlUtilities.GetParentWindow(this), "Send Ping", message);
        }

        private Window GetParentWindow()
        {
            Window parentWindow = null;
            FrameworkElement current = this;
            // Walks up the logical Parent chain until a Window is found, returning null when a
            // parent is missing or is not a FrameworkElement.
            while (parentWindow == null && current?.Parent != null)
            {
                current = current.Parent as FrameworkElement;
                if (current as Window != null)
                {
                    parentWindow = current as Window;
                }
            }
            return parentWindow;
        }
    }
}
