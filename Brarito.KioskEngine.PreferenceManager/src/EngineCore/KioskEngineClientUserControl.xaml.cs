/*
 * A preference page listed under Engine Core/Versions that acts as its own host. Loading clears
 * the bound data, shows a loading status, fetches kiosk engine versions from the API and binds
 * their content; saving does nothing and reports success.
 */
using Brarito.KioskEngine.PreferenceManager.Preferences;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Brarito.KioskEngine.PreferenceManager.EngineCore
{
    [PreferencePage(Name = "Kiosk Versions", Path = "Engine Core/Versions", TreeOrder = 105)]
    public partial class KioskEngineVersionsUserControl : UserControl, IPreferencePageHost
    {
        public KioskEngineVersionsUserControl()
        {
            InitializeComponent();
        }

        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            return await Task.Run(() =>
            {
                return true;
            });
        }

        /// <summary>
        /// Because this method is async void, callers cannot await the load, and the first status
        /// update is not awaited either.
        /// </summary>
        public async void LoadValues(IPreferencePage preferencePage)
        {
            DataContext = null;

            PreferencePageHeaderUserControl.SetStatusText("Loading...");

            var kioskEngineApiResponse = await KioskEngineApiClient.KioskEngineApiEngineCoreClient.GetKioskEngineVersions();

            DataContext = kioskEngineApiResponse?.Response?.Content;

            PreferencePageHeaderUserControl.SetStatusText(kioskEngineApiResponse);
        }
    }
}
