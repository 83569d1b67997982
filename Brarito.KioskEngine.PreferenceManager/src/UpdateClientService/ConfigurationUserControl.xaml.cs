/*
 * Provides a preference page whose one real action is a button that asks the kiosk engine API for
 * configuration changes and reports the outcome in a message window. SaveValues and LoadValues
 * satisfy the page-host contract without doing any work, and SaveValues always reports success.
 */
using Brarito.KioskEngine.PreferenceManager.Controls;
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.Configuration;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using Brarito.Rental.Model.UpdateClientService.Configuration;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.KioskEngine.PreferenceManager.UpdateClientService
{
    /// <summary>
    /// Interaction logic for ConfigurationUserControl.xaml
    /// </summary>
    [PreferencePage(Name = "Get Configuration Changes",
        Path = "Update Client Service/Configuration/Get Configuration Changes", TreeOrder = 210)]
    public partial class ConfigurationUserControl : UserControl, IPreferencePageHost
    {
        public ConfigurationUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing on this page is persisted, so the task just returns true.
        /// </summary>
        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            return await Task.Run(() =>
            {
                return true;
            });
        }

        public async void LoadValues(IPreferencePage preferencePage)
        {
            await Task.Run(() =>
            {
            });
        }

        /// <summary>
        /// The status line is shown while the request is awaited and cleared as soon as it returns,
        /// before the result message is built.
        /// </summary>
        private async void GetConfigChangesButton_Click(object sender, RoutedEventArgs e)
        {
            PreferencePageHeaderUserControl.SetStatusText("Getting Configuration Setting Changes via Update Client Service...");

            var restResponse = await KioskEngineApiConfigurationClient.GetConfigurationChanges();

            PreferencePageHeaderUserControl.SetStatusText(null);

            var messageText = $"Get Configuration Changes succeeded.";

            // A null response also takes this branch, because the lifted comparison against OK is
            // then true, and the status code prints as empty text.
            if (restResponse?.StatusCode != HttpStatusCode.OK)
            {
                messageText = $"Get Configuration Changes failed. Status code: {restResponse?.StatusCode}";
            }

            SimpleMessageWindow.Show(this.GetParentWindow(), "Get Configuration Changes", messageText);
        }
    }
}
