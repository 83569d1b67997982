/*
 * Shows the reservation service status fetched from the kiosk engine API as a preference page, and
 * lets the user register or unregister with the broker service. LoadValues fetches the status and
 * binds its content as the DataContext. Each button handler calls the API, then builds a message
 * from the HTTP status code and any errors parsed from the raw response body, shows it in a
 * message window, and finally calls LoadValues so the page shows the status after the change.
 */
using Newtonsoft.Json;
using Brarito.KioskEngine.PreferenceManager.Controls;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Model.UpdateClientService.Reservation;
using Brarito.Rental.Services.App;
using Error = Brarito.Rental.Model.Error;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.KioskEngine.PreferenceManager.UpdateClientService
{
    /// <summary>
    /// View for the reservation service status page
    /// </summary>
    [PreferencePage(Name = "Reservation Service Status", Path = "Update Client Service/Reservations/Reservation Service Status", TreeOrder = 230)]
    public partial class ReservationServiceStatusUserControl : UserControl, IPreferencePageHost
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ReservationServiceStatusUserControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// save
        /// </summary>
        /// <param name="preferencePage"></param>
        /// <returns></returns>
        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            // Completes with true without reading the page or sending anything, so saving never
            // fails.
            return await Task.Run(() =>
            {
                return true;
            });
        }

        /// <summary>
        /// load
        /// </summary>
        /// <param name="preferencePage"></param>
        public async void LoadValues(IPreferencePage preferencePage)
        {
            // Clearing the DataContext first means the bindings show nothing while the request
            // runs, not the previous status.
            DataContext = null;
            PreferencePageHeaderUserControl.SetStatusText("Loading...");
            APIResponse<GetReservationServiceStatusResponse> apiResponse = await KioskEngineApiClient.KioskEngineApiReservationClient.GetReservationServiceStatus();
            // If the response or its Response part is null, the DataContext stays null and the
            // page shows no values.
            this.DataContext = apiResponse?.Response?.Content;
            PreferencePageHeaderUserControl.SetStatusText(apiResponse);

        }

        /// <summary>
        /// RegisterButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            PreferencePageHeaderUserControl.SetStatusText("Registering with broker service...");
            APIResponse<RegisterWithBrokerServiceResponse> apiResponse = await KioskEngineApiClient.KioskEngineApiReservationClient.RegisterWithBrokerService();
            // The retry suffix appears only when a response exists and its status is neither OK
            // nor Conflict. For example, ServiceUnavailable adds " Retry timer started.", while
            // Conflict adds nothing.
            string retryMessage = (apiResponse != null && apiResponse.StatusCode != System.Net.HttpStatusCode.OK && apiResponse.StatusCode != System.Net.HttpStatusCode.Conflict) ?
                " Retry timer started." : string.Empty;
            RegisterWithBrokerServiceResponse content = null;
            // On a non-OK status the raw body is parsed as the response type only to read its
            // Errors list. If parsing fails, content stays null and no error details are added.
            if (apiResponse.StatusCode != System.Net.HttpStatusCode.OK)
            {
                try
                {
                    content = Newtonsoft.Json.JsonConvert.DeserializeObject<RegisterWithBrokerServiceResponse>(apiResponse.ResponseContent);
                }
                catch
                {
                    //shrug, nothing we can do
                }
            }
            // A null response counts as InternalServerError, so it yields the failure text. For
            // example, Conflict with one error of code A and message B gives "register failed.
            // Status code: Conflict.  Errors: A B".
            string responseMessage = (apiResponse?.StatusCode ?? System.Net.HttpStatusCode.InternalServerError) == System.Net.HttpStatusCode.OK ? "Register successful" : "register failed.  Status code: " + apiResponse?.StatusCode + ". " + retryMessage + GetErrorMessage(content?.Errors);
            SimpleMessageWindow.Show(ControlUtilities.GetParentWindow(this), "Register with broker service.", responseMessage);
            // Reloads with a null page, which works because LoadValues never reads its argument.
            LoadValues(null);
        }
        /// <summary>
        /// UnregisterButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void UnregisterButton_Click(object sender, RoutedEventArgs e)
        {
            PreferencePageHeaderUserControl.SetStatusText("Unregistering from broker service...");
            APIResponse<UnregisterFromBrokerServiceResponse> apiResponse = await KioskEngineApiClient.KioskEngineApiReservationClient.UnregisterFromBrokerService();
            UnregisterFromBrokerServiceResponse content = null;
            if (apiResponse.StatusCode != System.Net.HttpStatusCode.OK)
            {
                try
                {
                    content = Newtonsoft.Json.JsonConvert.DeserializeObject<UnregisterFromBrokerServiceResponse>(apiResponse.ResponseContent);
                }
                catch
                {
                    //shrug, nothing we can do
                }
            }
            // Unlike registration, no retry suffix is added, and the error text follows the status
            // code with no separator between them.
            string responseMessage = apiResponse.StatusCode == System.Net.HttpStatusCode.OK ? "Unregister successful" : "Unregister failed.  Status code: " + apiResponse?.StatusCode + GetErrorMessage(content?.Errors);
            SimpleMessageWindow.Show(ControlUtilities.GetParentWindow(this), "Unregister from broker service", responseMessage);
            LoadValues(null);
        }

        /// <summary>
        /// returns a formatted error message string listing the code and message of each error
        /// </summary>
        /// <param name="errorList"></param>
        /// <returns></returns>
        private string GetErrorMessage(List<Error> errorList)
        {
            // Returns null for a null or empty list, and concatenating null adds nothing to the
            // caller's message.
            string error = null;
            if (errorList != null && errorList.Count > 0)
            {
                // Each error becomes its code and message joined by a space, and the errors are
                // then separated by commas.
                string[] errorCodes = errorList.Select(x => x.Code + " " + x.Message).ToArray();
                error = " Errors: " + string.Join(", ", errorCodes);
            }
            return error;
        }

    }
}
