/*
 * A WPF wizard that walks the user through picking a state, then a banner, then a store, and then
 * writes that store's settings to the machine. Each step is entered by swapping which handlers are
 * attached to the Click events of next_button and previous_button, not by separate pages. Banner,
 * store and ops-market data come back through callbacks handed to ProcessFunctions. The selection
 * handlers store the chosen ids in fields, which later steps read. Finish writes the settings and
 * requests the ops market, and that callback runs an installer and offers a reboot.
 * ResetConfigureKiosk puts the wizard back at the state step.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.ControlPanel.UI.Views
{
    /// <summary>
    /// Interaction logic for ConfigureKioskViewUserControl.xaml
    /// </summary>
    public partial class ConfigureKioskViewUserControl : UserControl
    {
        /// <summary>
        /// Also compared by reference against listvStates.ItemsSource to tell whether the shared
        /// list is showing states or banners.
        /// </summary>
        private List<IState> _stateSource;
        /// <summary>
        /// Sorted by name when set; null after a reset until the first banner result arrives.
        /// </summary>
        private List<IBanner> _bannerSource;
        private List<IStore> _storeSource;
        /// <summary>
        /// -1 means nothing chosen; the next-button handlers refuse to advance while the id for
        /// their step is below zero. _selectedStateInd is kept so going back to the state step can
        /// reselect the same row.
        /// </summary>
        private int _selectedStateInd, _selectedStateId, _selectedBannerId, _selectedStoreId;
        /// <summary>
        /// Copied from the selected store row and written to machine settings only when Finish is
        /// clicked.
        /// </summary>
        private string _selectedBannerName, _marketName, _kaseyaMarketName, _dueTime;

        public ConfigureKioskViewUserControl()
        {
            InitializeComponent();
            ProcessFunctions.GetPendingStates();
            _stateSource = ProcessFunctions.tableStates;
            // With no states, lblNotfound replaces the list, but the empty list is still bound so
            // later code sees a non-null source.
            if (_stateSource.Count() == 0)
            {
                lblNotfound.Visibility = Visibility.Visible;
                listvStates.Visibility = Visibility.Hidden;
            }
            listvStates.ItemsSource = _stateSource;
            // The state step has no earlier step, so Back starts hidden.
            previous_button.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns the wizard to the state step, rereading ProcessFunctions.tableStates and
        /// clearing every selection, list and cached store value.
        /// </summary>
        public void ResetConfigureKiosk()
        {
            _stateSource = ProcessFunctions.tableStates;
            // With no states the control shows only the network error and returns before any
            // handler or field is reset, so Continue stays disabled.
            if (_stateSource.Count() == 0)
            {
                title_area.Content = "Error downloading data. Please Check Network Connection."; ;
                scrol1.Visibility = Visibility.Hidden;
                scrol2.Visibility = Visibility.Hidden;
                next_button.IsEnabled = false; //set forground to gray
                next_button.Foreground = System.Windows.Media.Brushes.Gray;
                cancel_button.Visibility = Visibility.Hidden;
                backGroundTop.Visibility = Visibility.Visible;
                Col0Caption.Visibility = Visibility.Hidden;
                Col1Caption.Visibility = Visibility.Hidden;
                Col2Caption.Visibility = Visibility.Hidden;
                Col3Caption.Visibility = Visibility.Hidden;
                Col4Caption.Visibility = Visibility.Hidden;
                listvStates.Visibility = Visibility.Hidden;
                Spinner.Visibility = Visibility.Hidden;
                lblNotfound.Visibility = Visibility.Hidden;
                return;
            }
            
            listvStates.ItemsSource = _stateSource;            
            listvStates.SelectedIndex = -1;           
            title_area.Content = "Select State";
            Col0Caption.Content = "State Id";
            Col2Caption.Content = "Name";
            Col0Caption.Visibility = Visibility.Visible;
            Col1Caption.Visibility = Visibility.Hidden;
            Col2Caption.Visibility = Visibility.Visible;
            Col3Caption.Visibility = Visibility.Hidden;
            Col4Caption.Visibility = Visibility.Hidden;
            listvStates.Visibility = Visibility.Visible;
            lblNotfound.Visibility = Visibility.Hidden;
            scrol1.Visibility = Visibility.Visible;
            scrol2.Visibility = Visibility.Hidden;
            previous_button.Visibility = Visibility.Hidden;
            // Removing a handler that isn't attached does nothing, so detaching every step handler
            // first lets this reset work from whichever step the wizard was on before
            // nextButtonClick1 is attached.
            previous_button.Click -= previousButtonClick2;
            previous_button.Click -= previousButtonClick3;
            previous_button.Click -= previousButtonClick1;
            next_button.Click -= nextButtonClick2;
            next_button.Click -= nextButtonClick1;
            next_button.Click -= nextButtonClick3;
            next_button.Click -= FinishButtonClick;
            next_button.Click += nextButtonClick1;
            lblConfirmState.Visibility = Visibility.Hidden;
            lblConfirmBanner.Visibility = Visibility.Hidden;
            lblConfirmStore.Visibility = Visibility.Hidden;
            backGroundTop.Visibility = Visibility.Visible;
            cancel_button.Visibility = Visibility.Hidden;
            _selectedStateId = -1;
            _selectedBannerId = -1;
            _selectedBannerName = string.Empty;
            _kaseyaMarketName = string.Empty;
            _marketName = string.Empty;
            _dueTime = string.Empty;
            
            next_button.Content = "Continue";
            _storeSource = null;
            _bannerSource = null;
            Spinner.Visibility = Visibility.Hidden;
            _selectedStoreId = -1;
            _selectedStateInd = -1;
            // Continue stays disabled until StateBannersSelectedRowHandle sees a selected row.
            next_button.IsEnabled = false; //set forground to gray
            next_button.Foreground = System.Windows.Media.Brushes.Gray;
        }

        /// <summary>
        /// Callback for the banner request. The banners replace the states in the same listvStates
        /// control, so the selection handler then records banner ids instead of state ids.
        /// </summary>
        public void GetPendingBannersResult(IRemoteServiceResult result)
        {
            _bannerSource = (List<IBanner>)result.Properties["banners"];
            _bannerSource = _bannerSource.OrderBy(x => x.Name).ToList();
            listvStates.ItemsSource = _bannerSource;
            previous_button.Visibility = Visibility.Visible;
            Spinner.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Callback for the ops-market request made by FinishButtonClick; runs the installer named
        /// by the result and then offers a reboot.
        /// </summary>
        public void GetOpsMarketResult(IRemoteServiceResult result)
        {
            try
            {
                string installersDir = Path.GetFullPath("C:\\Program Files\\Brarito\\Reds\\Installers\\");
                // A null kaseya_server becomes an empty string in the concatenation, giving
                // "...\Installers\Install.exe"; a value such as "abc" gives
                // "...\Installers\abcInstall.exe".
                string kaseyaPath = Path.GetFullPath(installersDir + result.Properties["kaseya_server"]?.ToString() + "Install.exe");
                LogHelper.Instance.Log("Configuring Kiosk, Kaseya Path: " + kaseyaPath);
                // GetFullPath has already resolved any ".." segments, so a server value that
                // climbs out of the folder fails this prefix test and no installer runs.
                if (!kaseyaPath.StartsWith(installersDir, StringComparison.OrdinalIgnoreCase))
                {
                    Spinner.Visibility = Visibility.Hidden;
                    LogHelper.Instance.Log("Configuring Kiosk, Kaseya Path is outside the installers folder: " + kaseyaPath);
                    return;
                }
                string opsMarket = result.Properties["ops_market"]?.ToString();
                // The market is joined into a space-separated argument string, so a space or quote
                // would split or end the /g= switch. A null market passes and gives "/g=brarito."
                // with an empty suffix.
                if (opsMarket != null && opsMarket.Any(c => char.IsWhiteSpace(c) || c == '"'))
                {
                    Spinner.Visibility = Visibility.Hidden;
                    LogHelper.Instance.Log("Configuring Kiosk, invalid ops market: " + opsMarket);
                    return;
                }
                // Store 1234 with market "east" gives "/s /w /r /v /g=brarito.east
                // /m=brarito-1234".
                string kaseyaParams = "/s /w /r /v /g=brarito." + opsMarket + " /m=brarito-" + _selectedStoreId.ToString();
                // The spinner is hidden and the reboot prompt shown only after this call returns.
                ProcessFunctions.StartProcessWaitForExit(kaseyaPath, kaseyaParams, 20000);
                Spinner.Visibility = Visibility.Hidden;
                MessageBoxResult finishResult = MessageBox.Show("Do you want to reboot the kiosk now?", "Brarito Control Panel", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (finishResult == MessageBoxResult.Yes)
                {
                    // Detaching Finish here means a later click on the button won't run the
                    // configuration again while the restart begins.
                    this.next_button.Click -= FinishButtonClick;
                    ProcessFunctions.LaunchProcess("shutdown.exe", "-r -t 0", false);
                }
            }
            catch (Exception e)
            {
                // Errors here are only logged; unlike FinishButtonClick, no message box is shown.
                LogHelper.Instance.Log("Unexpected exception in Configure Kiosk, Fisnish Button Processing. ", e.Message);

            }
            finally
            {
                // Runs on the early returns above as well, so Continue is re-enabled however this
                // callback ends.
                next_button.IsEnabled = true;
            }
        }

        /// <summary>
        /// Callback for the store request. The stores go into listvStores inside scrol2, which
        /// replaces the state/banner list in scrol1, and all five column captions are shown.
        /// </summary>
        public void GetStoresResult(IRemoteServiceResult result)
        {
            _storeSource = (List<IStore>)result.Properties["stores"];
            _storeSource = _storeSource.OrderBy(x => x.Id).ToList();
            scrol2.Visibility = Visibility.Visible;
            scrol1.Visibility = Visibility.Hidden;
            listvStores.ItemsSource = _storeSource;
            Spinner.Visibility = Visibility.Hidden;
            Col0Caption.Content = "Store Id";
            Col1Caption.Visibility = Visibility.Visible;
            Col2Caption.Visibility = Visibility.Visible;
            Col2Caption.Content = "City";
            Col3Caption.Visibility = Visibility.Visible;
            Col4Caption.Visibility = Visibility.Visible;
            title_area.Content = "Select State > Select Banner > Select Store";
        }

        private void closeButtonClick(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Serves both the state and banner steps. Continue is disabled first and enabled only when
        /// a row is selected, so clearing the selection leaves it gray.
        /// </summary>
        private void StateBannersSelectedRowHandle(object sender, SelectionChangedEventArgs e)
        {
            int selectedind = listvStates.SelectedIndex;
            next_button.IsEnabled = false;
            next_button.Foreground = System.Windows.Media.Brushes.Gray;
            if (selectedind >= 0)
            {
                next_button.IsEnabled = true;
                next_button.Foreground = System.Windows.Media.Brushes.White;
                if(listvStates.ItemsSource == _stateSource)
                {
                    _selectedStateInd = selectedind;
                    _selectedStateId = _stateSource[selectedind].Id;                   
                }
                else  if(listvStates.ItemsSource == _bannerSource)
                {
                    _selectedBannerId = _bannerSource[selectedind].Id;
                    _selectedBannerName = _bannerSource[selectedind].Name;
                }
            }
        }

        /// <summary>
        /// Fills the confirm labels ahead of time and caches the store values Finish will write.
        /// The State label comes from the store row, not from the state picked in step one.
        /// </summary>
        private void StoresSelectedRowHandle(object sender, SelectionChangedEventArgs e)
        {
            int selectedind = listvStores.SelectedIndex;
            next_button.IsEnabled = false; //set forground to gray
            next_button.Foreground = System.Windows.Media.Brushes.Gray;
            if (selectedind >= 0)
            {
                next_button.IsEnabled = true;
                next_button.Foreground = System.Windows.Media.Brushes.White;
                lblConfirmState.Content = "State: " + _storeSource[selectedind].State;
                lblConfirmBanner.Content = "Banner: " + _selectedBannerName;
                lblConfirmStore.Content = "Store: " + _storeSource[selectedind].Id.ToString();                
                _selectedStoreId = _storeSource[selectedind].Id;
                _marketName = _storeSource[selectedind].MarketName;
                _kaseyaMarketName = _storeSource[selectedind].KaseyaMarketName;
                _dueTime = _storeSource[selectedind].DueTime;
            }
        }

        /// <summary>
        /// Leaves the state step. The title changes at once, but the list changes only when
        /// GetPendingBannersResult runs. The handler swap makes the next click go to
        /// nextButtonClick2.
        /// </summary>
        private void nextButtonClick1(object sender, RoutedEventArgs e)
        {
            if (_selectedStateId < 0)
            {
                MessageBox.Show("Please Select the State!", "Configure Kiosk", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            Spinner.Visibility = Visibility.Visible;
            Spinner.IsAnimated = true;
            RemoteServiceCallback callback = GetPendingBannersResult;
            ProcessFunctions.GetPendingBanners(_selectedStateId, callback);
            Col0Caption.Content = "Banner Id";
            title_area.Content = "Select State > Select Banner";
            previous_button.Visibility = Visibility.Visible;
            previous_button.Click += previousButtonClick1;           
            next_button.Click -= nextButtonClick1;
            next_button.Click += nextButtonClick2;
        }

        /// <summary>
        /// Leaves the banner step. Handlers are swapped before the store request, so the next click
        /// reaches nextButtonClick3 even while the stores are still loading.
        /// </summary>
        private void nextButtonClick2(object sender, RoutedEventArgs e)
        {
            if (_selectedBannerId < 0)
            {
                MessageBox.Show("Please Select the Banner!", "Configure Kiosk", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            Spinner.Visibility = Visibility.Visible;
            Spinner.IsAnimated = true;
           
            previous_button.Click -= previousButtonClick1;
            previous_button.Click += previousButtonClick2;
            next_button.Click -= nextButtonClick1;
            next_button.Click -= nextButtonClick2;
            next_button.Click += nextButtonClick3;
            RemoteServiceCallback callback = GetStoresResult;
            ProcessFunctions.GetPendingStores(_selectedBannerId, _selectedStateId, callback);
        }

        /// <summary>
        /// Moves to the confirm step. It checks the store list's selection directly rather than
        /// _selectedStoreId.
        /// </summary>
        private void nextButtonClick3(object sender, RoutedEventArgs e)
        {
            next_button.Click -= nextButtonClick2;
            if (listvStores.SelectedIndex < 0)
            {
                MessageBox.Show("Please Select the Store!", "Configure Kiosk", MessageBoxButton.OK);
                return;
            }
            title_area.Content = "Select State > Select Banner > Select Store > Confirm";
            scrol2.Visibility = Visibility.Hidden;
            scrol1.Visibility = Visibility.Hidden;
            cancel_button.Visibility = Visibility.Visible;
            lblConfirmState.Visibility = Visibility.Visible;
            lblConfirmBanner.Visibility = Visibility.Visible;
            lblConfirmStore.Visibility = Visibility.Visible;
            cancel_button.Visibility = Visibility.Visible;
            next_button.Content = "Finish";
            previous_button.Click -= previousButtonClick2;
            previous_button.Click += previousButtonClick3;
            backGroundTop.Visibility = Visibility.Hidden;
            Col1Caption.Visibility = Visibility.Hidden;
            Col2Caption.Visibility = Visibility.Hidden;
            Col3Caption.Visibility = Visibility.Hidden;
            Col4Caption.Visibility = Visibility.Hidden;
            Col0Caption.Visibility = Visibility.Hidden;
            // From here the button is labelled Finish and runs FinishButtonClick.
            next_button.Click -= nextButtonClick3;
            next_button.Click += FinishButtonClick;
        }

        /// <summary>
        /// Back from banners to states. Reassigning SelectedIndex to the saved row raises
        /// SelectionChanged, which records the state id again and re-enables Continue.
        /// </summary>
        private void previousButtonClick1(object sender, RoutedEventArgs e)
        {
            title_area.Content = "Select State";
            previous_button.Visibility = Visibility.Hidden;
            listvStates.ItemsSource = _stateSource;
            listvStates.SelectedIndex = _selectedStateInd;
            next_button.Click += nextButtonClick1;
            next_button.Click -= nextButtonClick2;
            Col0Caption.Content = "State Id";
            Col2Caption.Content = "Name";
            Col3Caption.Visibility = Visibility.Hidden;
            Col4Caption.Visibility = Visibility.Hidden;
            Col1Caption.Visibility = Visibility.Hidden;
            previous_button.Click -= previousButtonClick1;
        }

        /// <summary>
        /// Back from stores to banners: the store list is hidden and listvStates is bound to the
        /// cached banners again, with no new request.
        /// </summary>
        private void previousButtonClick2(object sender, RoutedEventArgs e)
        {
            title_area.Content = "Select State > Select Banner";
            Col0Caption.Content = "Banner Id";
            Col2Caption.Content = "Name";
            Col3Caption.Visibility = Visibility.Hidden;
            Col4Caption.Visibility = Visibility.Hidden;
            Col1Caption.Visibility = Visibility.Hidden;
            lblConfirmState.Visibility = Visibility.Hidden;
            lblConfirmBanner.Visibility = Visibility.Hidden;
            lblConfirmStore.Visibility = Visibility.Hidden;
            scrol2.Visibility = Visibility.Hidden;
            scrol1.Visibility = Visibility.Visible;
            listvStates.ItemsSource = _bannerSource;           
            previous_button.Click += previousButtonClick1;
            previous_button.Click -= previousButtonClick2;
            next_button.Click += nextButtonClick2;
            next_button.Click -= nextButtonClick3;
        }

        /// <summary>
        /// Back from confirm to the store list: Finish is detached, nextButtonClick3 is restored
        /// and the button is labelled Continue again.
        /// </summary>
        private void previousButtonClick3(object sender, RoutedEventArgs e)
        {
            title_area.Content = "Select State > Select Banner > Select Store";
            Col0Caption.Content = "Store Id";
            previous_button.Visibility = Visibility.Visible;
            scrol2.Visibility = Visibility.Visible;
            scrol1.Visibility = Visibility.Hidden;          
            previous_button.Click += previousButtonClick2;
            previous_button.Click -= previousButtonClick3;
            previous_button.Click -= previousButtonClick1;
            next_button.Click += nextButtonClick3;
            next_button.Click -= FinishButtonClick;
            next_button.Content = "Continue";
            cancel_button.Visibility = Visibility.Hidden;
            lblConfirmState.Visibility = Visibility.Hidden;
            lblConfirmBanner.Visibility = Visibility.Hidden;
            lblConfirmStore.Visibility = Visibility.Hidden;
            Col1Caption.Visibility = Visibility.Visible;
            Col2Caption.Visibility = Visibility.Visible;
            Col3Caption.Visibility = Visibility.Visible;
            Col4Caption.Visibility = Visibility.Visible;
            Col0Caption.Visibility = Visibility.Visible;
            backGroundTop.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Applies the chosen store to this machine and then asks for the ops market. Continue
        /// stays disabled until GetOpsMarketResult re-enables it in its finally block, or until the
        /// catch below does.
        /// </summary>
        private void FinishButtonClick(object sender, RoutedEventArgs e)
        {
            next_button.Click -= nextButtonClick3;
            next_button.IsEnabled = false;
            string eventType = string.Empty;
            Spinner.Visibility = Visibility.Visible;
            Spinner.IsAnimated = true;
            try
            {
                string kaseyaPath = KaseyaMethods.GetKaseyaIniDPath();
                // The store id and Kaseya market name are joined with no separator, e.g. store
                // 1234 and "East" give "Brarito-1234East".
                string kasayaId = "Brarito-" + _selectedStoreId.ToString() + _kaseyaMarketName;
                // Replaces the value after "User_Name" and whitespace (word characters, '-', '.'
                // or '|'), captured as the KaseyaId group, with the new id.
                ProcessFunctions.ReplaceInFile(kaseyaPath, @"User_Name\s+(?<KaseyaId>[\w|\-|\.]+)", "KaseyaId", kasayaId);
                ProcessFunctions.SetMachineSettingValue("Store", "ID", _selectedStoreId.ToString());
                LogHelper.Instance.Log("Configuring Kiosk, " + "prior_kiosk_id: " + ProcessFunctions.kioskId.ToString());
                LogHelper.Instance.Log("Configuring Kiosk, " + "new_kiosk_id: " + _selectedStoreId.ToString());                
                // Prior id 1 or a different store gives open_kiosk; prior 5 and new 5 gives
                // configure_kiosk. The prior id is read after Store/ID has already been written
                // above.
                if(ProcessFunctions.kioskId == 1 || ProcessFunctions.kioskId != _selectedStoreId)
                {
                    eventType = "open_kiosk";
                }
                else
                {
                    eventType = "configure_kiosk";
                }
                // The null-conditional covers the whole chain, so a missing service gives a null
                // username rather than an exception.
                string username = ServiceLocator.Instance.GetService<IControlPanelService>()?.LoggedInUser.CheckNotAvailable();
                ProcessFunctions.SendAuditEvent(_selectedStoreId.ToString(), eventType, username, "CP Bundle", "Activate Control Panel function.");
                ProcessFunctions.RenameComputer("brarito-" + _selectedStoreId.ToString());
                ProcessFunctions.SetMachineSettingValue("Store", "Banner", _selectedBannerName);                
                ProcessFunctions.SetMachineSettingValue("Store", "Market", _marketName);
                ProcessFunctions.SetMachineSettingValue("Store", "Duetime", _dueTime);
                RemoteServiceCallback callback = GetOpsMarketResult;
                // The ops-market reply continues in GetOpsMarketResult, which runs the installer
                // and offers the reboot.
                ProcessFunctions.GetOpsMarket(_selectedStoreId.ToString(), callback);
            } 
            catch (Exception ex)
            {
                // Settings written before the failing step stay applied; the catch only reports
                // the error and re-enables Continue.
                Spinner.Visibility = Visibility.Hidden;
                LogHelper.Instance.Log("Unexpected exception in Configure Kiosk, Fisnish Button Processing. ", ex.Message);
                next_button.IsEnabled = true;
                MessageBox.Show("Unexpected exception in Configure Kiosk, Finish Button Click. Please review the log file", "Configure Kiosk", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
