/*
 * Lets a user build a reservation request by hand and send it to the kiosk engine reservation API.
 * LoadValues starts a reset that fetches store info for the tax and fee defaults, derives the next
 * reference number from existing reservations, and binds the new request as the DataContext.
 * Titles are added through a dialog that lists reservable titles. Edits to the tax rate or service
 * fee rerun ComputeTotals, which rewrites the totals and rebinds. The create button hashes the
 * card prefix, parses the history title IDs, posts the request and shows the result, and it resets
 * the form only when the request succeeds.
 */
using Brarito.KioskEngine.ComponentModel.ApiService.EngineCore;
using Brarito.KioskEngine.PreferenceManager.Controls;
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.Reservation;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Services.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

namespace Brarito.KioskEngine.PreferenceManager.UpdateClientService
{
    /// <summary>
    /// Wraps a reservable title for the add-title dialog; ToString joins product id, long name and
    /// title type into one line.
    /// </summary>
    public class DisplayReservableTitle
    {
        public Rental.Model.Reservation.ReservableTitle ReservableTitle { get; set; }

        public int ProductId { get { return (int)this.ReservableTitle.ProductId; } }

        public override string ToString()
        {
            return $"Product Id: {this.ReservableTitle.ProductId} - {this.ReservableTitle.LongName}; {this.ReservableTitle.TitleType}";
        }
    }

    /// <summary>
    /// Interaction logic for CreateReservationUserControl.xaml
    /// </summary>
    [PreferencePage(Name = "Create Reservation",
        Path = "Update Client Service/Reservations/Create Reservation", TreeOrder = 240)]
    public partial class CreateReservationUserControl : UserControl, IPreferencePageHost
    {
        #region Fields

        /// <summary>
        /// Holds the store info from the last load; it is null when that call failed, and tax rate,
        /// fee and fee tax rate then fall back to 0.
        /// </summary>
        private StoreInfo _storeInfo;
        /// <summary>
        /// Holds the request being edited and bound; it stays null until the first load passes its
        /// awaits, which is why the handlers check it.
        /// </summary>
        private ReservationRequest _reservationRequest;
        /// <summary>
        /// Set while ComputeTotals runs so that a nested call during that time returns without
        /// doing work.
        /// </summary>
        private bool _updatingTotals = false;

        #endregion

        #region Constructors

        public CreateReservationUserControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods
        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            return await Task.Run(() =>
            {
                return true;
            });
        }

        /// <summary>
        /// InitializeReservationRequest is async void, so the status text is cleared once it
        /// reaches its first await, not when loading has finished.
        /// </summary>
        public void LoadValues(IPreferencePage preferencePage)
        {
            this.PreferencePageHeaderUserControl.SetStatusText("Loading...");

            this.InitializeReservationRequest();

            this.PreferencePageHeaderUserControl.SetStatusText(null);
        }

        /// <summary>
        /// Clears the free-text boxes, then awaits store info and then the reference number before
        /// building the request; the card fields and the six-digit prefix box get fixed values.
        /// </summary>
        private async void InitializeReservationRequest()
        {
            this.HistoryTitlesTextBox.Text = null;
            this.First6TextBox.Text = null;

            this._storeInfo = await this.GetStoreInfo();

            var newReservationRequest = new ReservationRequest
            {
                ReserveDate = DateTime.Now,
                ReferenceNumber = await this.GetMaxReferenceNumber(),
                Titles = new List<ReservationRequestTitle>(),
                TaxRate = this._storeInfo?.RentalTaxRate ?? 0,
                DefaultServiceFeeAmount = this._storeInfo?.ServiceFee ?? 0,
                CardID = "tE+xZHoxAjrOrueI34+SXg4Q+xwchyIQu8vdRMSTz3k=",
                ReservationCardHash = new ReservationRequestCardHash
                {
                    Last4 = "1111",
                }
            };

            this._reservationRequest = newReservationRequest;

            this.First6TextBox.Text = "411111";

            // These texts are set after the field is assigned, so their TextChanged handlers, when
            // the text changes, recompute totals on the new request.
            this.TaxRateTextBox.Text = this._reservationRequest.TaxRate.ToString();
            this.ActualServiceFeeAmountTextBox.Text = this._reservationRequest.ActualServiceFeeAmount.ToString();
            this.LabelServiceFeeTaxRate.Content = this._storeInfo?.ServiceFeeTaxRate ?? 0;

            this.DataContext = null;
            this.DataContext = this._reservationRequest;
        }

        /// <summary>
        /// Returns null for a null response or a non-success status, and callers then use their 0
        /// defaults.
        /// </summary>
        private async Task<StoreInfo> GetStoreInfo()
        {
            StoreInfo storeInfo = null;

            var restResponse = await KioskEngineApiClient.KioskEngineApiEngineCoreClient.GetStoreInfo();
            if (restResponse?.IsSuccessStatusCode == true)
            {
                storeInfo = restResponse.Response.Content;
            }

            return storeInfo;
        }

        /// <summary>
        /// Starts at 123456 and moves to one past any numeric reference at or above the current
        /// value. For example, "123460", "abc" and "123458" give 123461, and a failed call gives
        /// 123456.
        /// </summary>
        private async Task<long> GetMaxReferenceNumber()
        {
            long referenceNumber = 123456;

            var restResponse = await KioskEngineApiClient.KioskEngineApiReservationClient.GetReservations();
            if (restResponse?.IsSuccessStatusCode == true)
            {
                foreach (var reservation in restResponse.Response.Content)
                {
                    if ((long.TryParse(reservation.ReferenceNumber, out long currReferenceNumber)) &&
                        currReferenceNumber >= referenceNumber)
                    {
                        referenceNumber = currReferenceNumber + 1;
                    }
                }
            }

            return referenceNumber;
        }

        /// <summary>
        /// UTF-8 encodes the input, applies SHA-256 to it and then again to that digest, and
        /// returns the 32-byte result as a 44-character Base64 string.
        /// </summary>
        public static string GenerateHash(string sourcString)
        {
            var hashInstance = new SHA256Managed();

            var hash = Convert.ToBase64String(hashInstance.ComputeHash(hashInstance.ComputeHash(System.Text.Encoding.UTF8.GetBytes(sourcString))));
            hashInstance.Clear();
            hashInstance.Dispose();

            return hash;
        }

        private async void CreateReservationButton_Click(object sender, RoutedEventArgs e)
        {
            this.PreferencePageHeaderUserControl.SetStatusText("Creating Reservation...");

            try
            {
                // The card hash is sent only when both the prefix text and Last4 are present;
                // otherwise the whole object is removed from the request.
                if (string.IsNullOrWhiteSpace(this.First6TextBox.Text) ||
                    string.IsNullOrWhiteSpace(this._reservationRequest.ReservationCardHash.Last4))
                {
                    this._reservationRequest.ReservationCardHash = null;
                }
                else
                {
                    this._reservationRequest.ReservationCardHash.CardBinHash = GenerateHash(this.First6TextBox.Text);
                }

                // comma separated text to List
                try
                {
                    // Split always yields at least one element for non-null text, so
                    // HistoryTitleIDs is replaced even by an empty box. Parts that are not
                    // integers are skipped, so "12, x,7" gives [12, 7]; null text leaves the
                    // earlier list in place.
                    var titleIDs = this.HistoryTitlesTextBox.Text?.Split(',').ToList();

                    if (titleIDs != null && titleIDs.Count > 0)
                    {
                        _reservationRequest.HistoryTitleIDs = new List<int>();

                        foreach (var titleID in titleIDs)
                        {
                            if (int.TryParse(titleID.Trim(), out var titleIDInt))
                            {
                                _reservationRequest.HistoryTitleIDs.Add(titleIDInt);
                            }
                        }
                    }
                }
                catch
                {
                    // ignore
                }

                var restResponse = await KioskEngineApiClient.KioskEngineApiReservationClient.CreateReservation(this._reservationRequest);

                this.PreferencePageHeaderUserControl.SetStatusText(null);

                var messageText = $"Reservation Created with reference # {this._reservationRequest?.ReferenceNumber}.";

                // On failure the message combines the status code with the client-level errors,
                // then adds any errors found by deserializing the raw content as
                // CreateReservationResponse; if that parse fails, only a note is added.
                if (!restResponse.IsSuccessStatusCode)
                {
                    string erorrs = null;

                    if (restResponse.Errors != null && restResponse.Errors.Count > 0)
                    {
                        erorrs = "Errors: " + string.Join(", ", restResponse.Errors?.Select(x => "Code: " + x.Code + ", Message: " + x.Message).ToArray());
                    }

                    messageText = restResponse?.IsSuccessStatusCode == true ? string.Empty : $"Creation failed. {Environment.NewLine}Status code: {(int)restResponse.StatusCode} {restResponse.StatusCode} {erorrs}";

                    // get response content
                    try
                    {
                        restResponse.Response = Newtonsoft.Json.JsonConvert.DeserializeObject<CreateReservationResponse>(restResponse.ResponseContent);
                    }
                    catch
                    {
                        messageText += Environment.NewLine + "Unable to deserialize reponse content CreateReservationResponse.";
                    }

                    // get errors to display from the response content
                    if (restResponse?.Response?.Errors != null)
                    {
                        erorrs = null;

                        if (restResponse.Response.Errors.Count > 0)
                        {
                            erorrs = Environment.NewLine + string.Join(", ", restResponse.Response.Errors?.Select(x => "Code: " + x.Code + ", Message: " + x.Message).ToArray());
                        }

                        messageText += erorrs;
                    }
                }

                SimpleMessageWindow.Show(ControlUtilities.GetParentWindow(this), "Reservation Creation Result", messageText);

                // Success reloads the page, which builds a fresh request with the next reference
                // number.
                if (restResponse.IsSuccessStatusCode)
                {
                    this.LoadValues(null);
                }
                else
                {
                    // After a failure, a removed card hash is replaced with an empty one so the
                    // request has a card hash object again; its Last4 is unset, so the next click
                    // removes it again unless Last4 gets a value.
                    this._reservationRequest.ReservationCardHash = this._reservationRequest.ReservationCardHash ?? new ReservationRequestCardHash();
                }
            }
            finally
            {
                this.PreferencePageHeaderUserControl.SetStatusText(null);
            }
        }

        /// <summary>
        /// Rates are percentages. For example, prices 10 and 5 with discounts 1 and 0, a tax rate
        /// of 8, a fee of 2 and a fee tax rate of 10 give SubTotal 15, DiscountedSubTotal 14, Tax
        /// 1.12, fee tax 0.2 and GrandTotal 17.32.
        /// </summary>
        private void ComputeTotals()
        {
            if (!this._updatingTotals)
            {
                this._updatingTotals = true;
                try
                {
                    this._reservationRequest.SubTotal = this._reservationRequest.Titles?.Sum(x => x.Price) ?? 0;
                    var totalDiscount = this._reservationRequest.Titles?.Sum(x => x.Discount) ?? 0;
                    this._reservationRequest.DiscountedSubTotal = this._reservationRequest.SubTotal - totalDiscount;
                    var tax = (this._reservationRequest.TaxRate / 100) * this._reservationRequest.DiscountedSubTotal;
                    this._reservationRequest.Tax = tax;
                    var serviceFeeTax = ((this._storeInfo?.ServiceFeeTaxRate ?? 0) / 100) * this._reservationRequest.ActualServiceFeeAmount;
                    this._reservationRequest.GrandTotal = this._reservationRequest.DiscountedSubTotal + this._reservationRequest.Tax + this._reservationRequest.ActualServiceFeeAmount + serviceFeeTax;

                    // Setting null first makes every binding re-read the same request object, so
                    // the recomputed totals show.
                    this.DataContext = null;
                    this.DataContext = this._reservationRequest;
                }
                finally
                {
                    this._updatingTotals = false;
                }
            }
        }

        /// <summary>
        /// Returns at once before the first load. A missing response or missing content gives the
        /// dialog an empty list. The new title is a rental whose ItemID is the title count plus
        /// one, for example 3 when two titles exist. It is added, and totals are recomputed, only
        /// when the dialog returns true.
        /// </summary>
        private async void AddTitleButton_Click(object sender, RoutedEventArgs e)
        {
            if (this._reservationRequest == null)
            {
                return;
            }

            var restResponse = await KioskEngineApiClient.KioskEngineApiReservationClient.GetReservableTitles();

            var displayableReservableTitles = new List<DisplayReservableTitle>();

            if (restResponse?.Response?.Content != null)
            {
                foreach (var reservableTitle in restResponse.Response.Content)
                {
                    displayableReservableTitles.Add(new DisplayReservableTitle
                    {
                        ReservableTitle = reservableTitle
                    });
                }
            }

            var reservationRequestTitle = new ReservationRequestTitle
            {
                ItemID = this._reservationRequest.Titles.Count + 1,
                ReservationType = ReservationTitleType.Rental
            };

            var addReservationWindow = new AddReservationTitleWindow
            {
                DisplayReservableTitles = displayableReservableTitles,
                Owner = this.GetParentWindow(),
                ReservationRequestTitle = reservationRequestTitle
            };

            var response = addReservationWindow.ShowDialog();

            if (response == true)
            {
                this._reservationRequest.Titles.Add(addReservationWindow.ReservationRequestTitle);
                this.ComputeTotals();
            }
        }

        /// <summary>
        /// Walks up the logical Parent links until it meets a Window; it returns null if the chain
        /// ends or reaches a parent that is not a FrameworkElement.
        /// </summary>
        private Window GetParentWindow()
        {
            Window window = null;
            var parent = this as FrameworkElement;

            while (window == null && parent?.Parent != null)
            {
                parent = parent.Parent as FrameworkElement;

                if (parent is Window)
                {
                    window = parent as Window;
                }
            }

            return window;
        }

        /// <summary>
        /// Text that does not parse as a decimal, such as an empty box or "abc", is ignored, and
        /// the last valid rate is kept.
        /// </summary>
        private void TaxRateTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this._reservationRequest != null && decimal.TryParse(this.TaxRateTextBox.Text, out decimal taxRate))
            {
                this._reservationRequest.TaxRate = taxRate;
                this.ComputeTotals();
            }
        }

        /// <summary>
        /// Follows the same rule as the tax rate: unparsable text keeps the last valid fee, and
        /// totals are recomputed only on a valid value.
        /// </summary>
        private void ActualServiceFeeAmountTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this._reservationRequest != null && decimal.TryParse(this.ActualServiceFeeAmountTextBox.Text, out decimal actualServiceFeeAmount))
            {
                this._reservationRequest.ActualServiceFeeAmount = actualServiceFeeAmount;
                this.ComputeTotals();
            }
        }
        #endregion
    }
}
