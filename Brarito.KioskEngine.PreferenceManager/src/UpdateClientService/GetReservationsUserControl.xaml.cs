/*
 * Loads the kiosk's reservations from the KioskEngine API into a grid, shows details for the
 * selected row, and lets the user cancel the selected reservation. LoadValues binds the page to
 * the response content and keeps the preference page so RefreshData can repeat the load after a
 * successful cancel. Nothing is persisted.
 */
using Brarito.KioskEngine.PreferenceManager.Controls;
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient;
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.Reservation;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.KioskEngine.PreferenceManager.UpdateClientService
{
    /// <summary>
    /// This preference page shows the kiosk's current reservations
    /// </summary>
    [PreferencePage(Name = "Current Reservations", Path = "Update Client Service/Reservations/Current Reservations", TreeOrder = 235)]
    public partial class GetReservationsUserControl : UserControl, IPreferencePageHost
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GetReservationsUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Saves the values.
        /// </summary>
        /// <param name="preferencePage">The preference page to save.</param>
        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            // Nothing on this page is editable, so the save is a thread-pool task that always
            // yields true.
            return await Task<bool>.Run(() =>
            {
                return true;
            });
        }

        /// <summary>
        /// Set by LoadValues and reused by RefreshData; it stays null until the host has loaded the
        /// page once.
        /// </summary>
        IPreferencePage _preferencePage = null;
        /// <summary>
        /// Loads the values.
        /// </summary>
        /// <param name="preferencePage">The preference page associated with this host.</param>
        public async void LoadValues(IPreferencePage preferencePage)
        {
            // LoadValues is async void, so callers such as RefreshData cannot await it and get
            // control back at the first await.
            _preferencePage = preferencePage;
            // Clearing the data context first blanks the grid while the request is in flight, so
            // stale reservations are not shown.
            this.DataContext = (object)null;
            PreferencePageHeaderUserControl.SetStatusText("Loading...");

            var response = await KioskEngineApiReservationClient.GetReservations();
            this.DataContext = response?.Response?.Content;

            // A 404 from the API is shown as an empty reservation list rather than an error; other
            // statuses go to the header's response-based status text.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                PreferencePageHeaderUserControl.SetStatusText("There are no existing reservations.");
            }
            else
            {
                PreferencePageHeaderUserControl.SetStatusText<GetReservationsResponse>(response);
            }
        }

        private void ReservationsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var reservation = ReservationsDataGrid.SelectedItem as Reservation;
            // Any selection that is not a Reservation, including none after a reload, hides the
            // details panel and clears its binding.
            ReservationDetailsStackPanel.Visibility = reservation == null
                                                    ? Visibility.Collapsed 
                                                    : Visibility.Visible;
            ReservationDetailsStackPanel.DataContext = reservation?.ReservationDetails;
        }

        private void RefreshData()
        {
            LoadValues(_preferencePage);
        }

        private async void CancelReservationButton_Click(object sender, RoutedEventArgs e)
        {
            var reservation = ReservationsDataGrid.SelectedItem as Reservation;
            if (reservation != null)
            {
                // The API is called only after the user confirms with OK.
                if ((MessageBox.Show(
                        $"Are you sure you want to cancel reservation {reservation?.ReferenceNumber}?",
                        "Cancel Reservation Confirmation",
                        MessageBoxButton.OKCancel, MessageBoxImage.Warning)) == MessageBoxResult.OK)
                {
                    var cancelResponse = await KioskEngineApiReservationClient.CancelReservations(reservation.ReferenceNumber);
                    // On failure this reads, for example, "Cancel failed.  StatusCode: 404
                    // NotFound", giving both the numeric and named status.
                    var message = cancelResponse.IsSuccessStatusCode
                                ? "Succeeded."
                                : $"failed.  StatusCode: { (int)cancelResponse.StatusCode } {cancelResponse.StatusCode}";
                    SimpleMessageWindow.Show(ControlUtilities.GetParentWindow(this), "Cancel Reservation Confirmation", $"Cancel {message}");

                    // Only a successful cancel refetches the list; after a failure the current
                    // rows and selection stay as they were.
                    if (cancelResponse.IsSuccessStatusCode)
                    {
                        RefreshData();
                    }
                }
            }
        }
    }
}
