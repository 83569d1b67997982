/*
 * A WPF preference page for editing the test data that shapes the transaction service's
 * after-swipe customer offers response: whether a live call is made, whether it succeeds, which
 * offer is chosen, which in-cart offers are included, and the multi-night product ids. The
 * constructor builds a list of read items that map each stored property name to a setter on a
 * dependency-object model. LoadValues reads those properties through a TestDataUtility, applies
 * them to the model and then syncs the offer radio buttons from SelectedOffer. The radio button
 * Checked handlers write the choice back to the model, and SaveValues writes every model value
 * back as a string. One semaphore makes loads and saves run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Brarito.Rental.Model.KioskClientService.Transactions;
using Brarito.KioskEngine.PreferenceManager.Controls;
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.Preferences;

namespace Brarito.KioskEngine.PreferenceManager.TransactionService
{
    [PreferencePage(Name = "After Swipe Customer Offers", Path = "Kiosk Client Service/Transaction Service/After Swipe Customer Offers", TreeOrder = 420)]
    public partial class CustomerOfferUserControl : UserControl, IPreferencePageHost
    {
        /// <summary>
        /// Holds the page's editable values as dependency properties, so XAML bindings see changes
        /// once it becomes the DataContext. Each CLR wrapper runs its GetValue or SetValue through
        /// Dispatcher.Invoke on the thread that created the model, which lets the async load and
        /// save code read and write the values without touching the dependency object from the
        /// wrong thread.
        /// </summary>
        public class TransactionServiceAfterSwipeCustomerOffersModel : DependencyObject
        {
            /// <summary>
            /// True unless a stored value says otherwise; see the read callback in the constructor.
            /// </summary>
            public bool LiveCall
            {
                get
                {
                    return Dispatcher.Invoke(() =>
                            (bool)GetValue(LiveCallProperty));
                }
                set
                {
                    Dispatcher.Invoke(() =>
                            SetValue(LiveCallProperty, value));
                }
            }

            public bool Success
            {
                get
                {
                    return Dispatcher.Invoke(() =>
                            (bool)GetValue(SuccessProperty));
                }
                set
                {
                    Dispatcher.Invoke(() =>
                            SetValue(SuccessProperty, value));
                }
            }

            /// <summary>
            /// The one offer that the radio buttons choose between; PopulateRadioButtons and
            /// IsOfferValueSet compare against it.
            /// </summary>
            public KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers SelectedOffer
            {
                get
                {
                    return Dispatcher.Invoke(() =>
                            (KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers)GetValue(SelectedOfferProperty));
                }
                set
                {
                    Dispatcher.Invoke(() =>
                            SetValue(SelectedOfferProperty, value));
                }
            }

            public bool IncludeMovieInCartOffer
            {
                get
                {
                    return Dispatcher.Invoke(() =>
                            (bool)GetValue(IncludeMovieInCartOfferProperty));
                }
                set
                {
                    Dispatcher.Invoke(() =>
                            SetValue(IncludeMovieInCartOfferProperty, value));
                }
            }

            public bool IncludeFreeGameInCartOffer
            {
                get
                {
                    return Dispatcher.Invoke(() =>
                            (bool)GetValue(IncludeFreeGameInCartOfferProperty));
                }
                set
                {
                    Dispatcher.Invoke(() =>
                            SetValue(IncludeFreeGameInCartOfferProperty, value));
                }
            }

            public bool IncludeAmountOffPurchaseInCartOffer
            {
                get
                {
                    return Dispatcher.Invoke(() =>
                            (bool)GetValue(IncludeAmountOffPurchasaeInCartOfferProperty));
                }
                set
                {
                    Dispatcher.Invoke(() =>
                            SetValue(IncludeAmountOffPurchasaeInCartOfferProperty, value));
                }
            }

            public bool IncludeMultiNightPriceInCartOffer
            {
                get
                {
                    return Dispatcher.Invoke(() =>
                            (bool)GetValue(IncludeMultiNightPriceInCartOfferProperty));
                }
                set
                {
                    Dispatcher.Invoke(() =>
                            SetValue(IncludeMultiNightPriceInCartOfferProperty, value));
                }
            }

            /// <summary>
            /// Passed through as raw text in both directions; nothing here parses or checks the
            /// ids.
            /// </summary>
            public string MultiNightPriceProductIds
            {
                get
                {
                    return Dispatcher.Invoke(() =>
                            (string)GetValue(MultiNightPriceProductIdsProperty));
                }
                set
                {
                    Dispatcher.Invoke(() =>
                            SetValue(MultiNightPriceProductIdsProperty, value));
                }
            }

            /// <summary>
            /// Registered default is false, while the constructor's fallback callback for this
            /// property assigns true.
            /// </summary>
            public static readonly DependencyProperty LiveCallProperty =
              DependencyProperty.Register("LiveCall", typeof(bool), typeof(TransactionServiceAfterSwipeCustomerOffersModel), new FrameworkPropertyMetadata(false));

            /// <summary>
            /// Registered default is true, which matches the fallback callback for Success.
            /// </summary>
            public static readonly DependencyProperty SuccessProperty =
              DependencyProperty.Register("Success", typeof(bool), typeof(TransactionServiceAfterSwipeCustomerOffersModel), new FrameworkPropertyMetadata(true));

            /// <summary>
            /// Defaults to NoOffer, so a new model checks the NoOffer radio button.
            /// </summary>
            public static readonly DependencyProperty SelectedOfferProperty =
              DependencyProperty.Register("SelectedOffer", typeof(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers), typeof(TransactionServiceAfterSwipeCustomerOffersModel), new FrameworkPropertyMetadata(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.NoOffer));

            public static readonly DependencyProperty IncludeMovieInCartOfferProperty =
              DependencyProperty.Register("IncludeMovieInCartOffer", typeof(bool), typeof(TransactionServiceAfterSwipeCustomerOffersModel), new FrameworkPropertyMetadata(false));

            public static readonly DependencyProperty IncludeFreeGameInCartOfferProperty =
              DependencyProperty.Register("IncludeFreeGameInCartOffer", typeof(bool), typeof(TransactionServiceAfterSwipeCustomerOffersModel), new FrameworkPropertyMetadata(false));

            /// <summary>
            /// The field name differs from the registered name, and XAML bindings resolve by the
            /// registered name "IncludeAmountOffPurchaseInCartOffer".
            /// </summary>
            public static readonly DependencyProperty IncludeAmountOffPurchasaeInCartOfferProperty =
              DependencyProperty.Register("IncludeAmountOffPurchaseInCartOffer", typeof(bool), typeof(TransactionServiceAfterSwipeCustomerOffersModel), new FrameworkPropertyMetadata(false));

            public static readonly DependencyProperty IncludeMultiNightPriceInCartOfferProperty =
              DependencyProperty.Register("IncludeMultiNightPriceInCartOffer", typeof(bool), typeof(TransactionServiceAfterSwipeCustomerOffersModel), new FrameworkPropertyMetadata(false));

            /// <summary>
            /// Defaults to null, and SaveValues writes that null unchanged.
            /// </summary>
            public static readonly DependencyProperty MultiNightPriceProductIdsProperty =
              DependencyProperty.Register("MultiNightPriceProductIds", typeof(string), typeof(TransactionServiceAfterSwipeCustomerOffersModel), new FrameworkPropertyMetadata(null));
        }

        /// <summary>
        /// Each item pairs a stored property key with a callback that takes a read result and a
        /// callback with no argument that assigns a fixed value. The list is built once here and
        /// reused by every LoadValues call.
        /// </summary>
        public CustomerOfferUserControl()
        {
            InitializeComponent();

            // The result is true when the stored value reads as true or when PropertyValue is
            // null. For example, a missing value gives true, while a value that reads as false
            // gives false.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("AfterSwipeCustomerOffers.LiveCall", (result) =>
                _model.LiveCall = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null, () =>
                _model.LiveCall = true));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("AfterSwipeCustomerOffers.Success", (result) =>
                _model.Success = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null, () =>
                _model.Success = true));

            // The stored text goes through RadioOffersToEnumConverter.ToOffer. SaveValues writes
            // SelectedOffer.ToString(), so the enum member name is what gets stored.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("AfterSwipeCustomerOffers.SelectedOffer", (result) =>
                _model.SelectedOffer = RadioOffersToEnumConverter.ToOffer(result.PropertyValue), () =>
                _model.SelectedOffer = KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.NoOffer));

            // Unlike LiveCall and Success, these flags are true only when the value reads as true,
            // so a null value gives false.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("AfterSwipeCustomerOffers.IncludeMovieInCartOffer", (result) =>
                _model.IncludeMovieInCartOffer = result.GetPropertyValue<bool?>() == true, () =>
                _model.IncludeMovieInCartOffer = false));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("AfterSwipeCustomerOffers.IncludeFreeGameInCartOffer", (result) =>
                _model.IncludeFreeGameInCartOffer = result.GetPropertyValue<bool?>() == true, () =>
                _model.IncludeFreeGameInCartOffer = false));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("AfterSwipeCustomerOffers.IncludeAmountOffPurchaseInCartOffer", (result) =>
                _model.IncludeAmountOffPurchaseInCartOffer = result.GetPropertyValue<bool?>() == true, () =>
                _model.IncludeAmountOffPurchaseInCartOffer = false));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("AfterSwipeCustomerOffers.IncludeMultiNightPriceInCartOffer", (result) =>
                _model.IncludeMultiNightPriceInCartOffer = result.GetPropertyValue<bool?>() == true, () =>
                _model.IncludeMultiNightPriceInCartOffer = false));

            // Read as a plain string; the fallback callback clears it to null.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("AfterSwipeCustomerOffers.MultiNightPriceProductIds", (result) =>
                _model.MultiNightPriceProductIds = result.GetPropertyValue<string>(), () =>
                _model.MultiNightPriceProductIds = null));
        }

        /// <summary>
        /// Created lazily on the first LoadValues call. Errors raised by the utility are shown in
        /// the page header's status text.
        /// </summary>
        private void InitializeTestDataUtility()
        {
            _testDataUtility = new TestDataUtility
            {
                CategoryName = "TransactionService"
            };

            _testDataUtility.UpdateUIErrorMessage = (errorMessage) =>
            {
                PreferencePageHeaderUserControl.SetStatusText(errorMessage);
            };
        }

        /// <summary>
        /// Runs as async void, so the caller cannot await it. It holds the semaphore for the whole
        /// load so that a SaveValues call cannot write while the model is only half filled.
        /// </summary>
        public async void LoadValues(IPreferencePage preferencePage)
        {
            await _semaphoreSlim.WaitAsync();

            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Loading...");

                if (_testDataUtility == null)
                {
                    InitializeTestDataUtility();
                }

                // Reset before each read, so a success left from an earlier load does not clear
                // the status text after a failed read.
                _testDataUtility.ReadDataSucceeded = false;

                // Set before the read so bound controls follow the model as the read callbacks
                // fill it in.
                DataContext = _model;

                await _testDataUtility.ReadKCSTestDataProperties(_testDataReadPropertyItems);

                // The values are applied to the model only in this step; the read call before it
                // only fetches them.
                _testDataUtility.ProcessReadActions(_testDataReadPropertyItems);

                // The radio buttons are not bound to SelectedOffer, so they must be resynced after
                // the read actions have changed it.
                PopulateRadioButtons();

                // On a failed read the status text is left alone, so "Loading..." or whatever
                // message UpdateUIErrorMessage set stays visible.
                if (_testDataUtility.ReadDataSucceeded)
                {
                    PreferencePageHeaderUserControl.SetStatusText(null);
                }
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Sets each button's IsChecked from a comparison with SelectedOffer, so at most one button
        /// is true. Setting a button to true raises its Checked event, whose handler assigns the
        /// same SelectedOffer value again, so the model keeps that value.
        /// </summary>
        private void PopulateRadioButtons()
        {
            NoOfferRadioButton.IsChecked = IsOfferValueSet(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.NoOffer);
            PresentInCartOffersRadioButton.IsChecked = IsOfferValueSet(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.RentalBasedInCartOffer);
            PresentFracFreeMovieFirstVisitRadioButton.IsChecked = IsOfferValueSet(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentFracFreeMovieOnFirstVisit);
            PresentFracFreeMovieSecondVisitRadioButton.IsChecked = IsOfferValueSet(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentFracFreeMovieOnSecondVisit);
            PresentFracDiscountedDiscFirstVisitRadioButton.IsChecked = IsOfferValueSet(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentFracDiscountedDiscOnFirstVisit);
            PresentFracDiscountedDiscSecondVisitRadioButton.IsChecked = IsOfferValueSet(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentFracDiscountedDiscOnSecondVisit);
            PresentFreeItemPerksEquivalentRadioButton.IsChecked = IsOfferValueSet(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentFreeItemPerksEquivalent);
            PresentAmountOffPerksEquivalentRadioButton.IsChecked = IsOfferValueSet(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentAmountOffPerksEquivalent);
            PresentExtraPointsPerksEquivalentRadioButton.IsChecked = IsOfferValueSet(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentExtraPointsPerksEquivalent);
        }

        /// <summary>
        /// Relies on LoadValues having run first, since _testDataUtility is only created there. The
        /// semaphore keeps the writes from interleaving with a load.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            await _semaphoreSlim.WaitAsync();

            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Saving...");

                // Booleans are stored through bool.ToString(), so "True" or "False".
                await _testDataUtility.WriteKCSTestDataProperty("AfterSwipeCustomerOffers.LiveCall", _model.LiveCall.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("AfterSwipeCustomerOffers.Success", _model.Success.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("AfterSwipeCustomerOffers.SelectedOffer", _model.SelectedOffer.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("AfterSwipeCustomerOffers.IncludeMovieInCartOffer", _model.IncludeMovieInCartOffer.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("AfterSwipeCustomerOffers.IncludeFreeGameInCartOffer", _model.IncludeFreeGameInCartOffer.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("AfterSwipeCustomerOffers.IncludeAmountOffPurchaseInCartOffer", _model.IncludeAmountOffPurchaseInCartOffer.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("AfterSwipeCustomerOffers.IncludeMultiNightPriceInCartOffer", _model.IncludeMultiNightPriceInCartOffer.ToString());
                // Written as is, which can be null when nothing was ever read or entered.
                await _testDataUtility.WriteKCSTestDataProperty("AfterSwipeCustomerOffers.MultiNightPriceProductIds", _model.MultiNightPriceProductIds);

                // Returns true whenever every write completes without throwing; no write result is
                // checked here.
                return true;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Called by the Checked handlers; it skips the assignment when there is no model.
        /// </summary>
        private void SetOfferValue(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers value)
        {
            if (_model != null)
            {
                _model.SelectedOffer = value;
            }
        }

        /// <summary>
        /// Returns false when there is no model, which leaves every radio button unchecked.
        /// </summary>
        private bool IsOfferValueSet(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers value)
        {
            if (_model == null)
            {
                return false;
            }
            else
            {
                return _model.SelectedOffer == value;
            }
        }

        /// <summary>
        /// Null until the first LoadValues call creates it.
        /// </summary>
        private TestDataUtility _testDataUtility;
        /// <summary>
        /// Created with the control, on the thread whose Dispatcher the model's property wrappers
        /// then use.
        /// </summary>
        private TransactionServiceAfterSwipeCustomerOffersModel _model = new TransactionServiceAfterSwipeCustomerOffersModel();
        private List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();
        /// <summary>
        /// Initial and maximum count of 1 let only one LoadValues or SaveValues run at a time.
        /// WaitAsync waits without blocking the UI thread.
        /// </summary>
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Each Checked handler maps its radio button to one Offers member. The model changes only
        /// when a button becomes checked; unchecking a button sets nothing.
        /// </summary>
        private void NoOfferRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetOfferValue(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.NoOffer);
        }

        private void PresentInCartOffersRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetOfferValue(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.RentalBasedInCartOffer);
        }

        private void PresentFracFreeMovieFirstVisitRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetOfferValue(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentFracFreeMovieOnFirstVisit);
        }

        private void PresentFracFreeMovieSecondVisitRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetOfferValue(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentFracFreeMovieOnSecondVisit);
        }

        private void PresentFracDiscountedDiscFirstVisitRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetOfferValue(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentFracDiscountedDiscOnFirstVisit);
        }

        private void PresentFracDiscountedDiscSecondVisitRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetOfferValue(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentFracDiscountedDiscOnSecondVisit);
        }

        private void PresentFreeItemPerksEquivalentRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetOfferValue(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentFreeItemPerksEquivalent);
        }

        private void PresentAmountOffPerksEquivalentRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetOfferValue(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentAmountOffPerksEquivalent);
        }

        /// <summary>
        /// Last of the nine handlers, matching the last button that PopulateRadioButtons syncs.
        /// </summary>
        private void PresentExtraPointsPerksEquivalentRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SetOfferValue(KioskClientServiceTransactionConstants.TestData.AfterSwipeCustomerOffers.Offers.PresentExtraPointsPerksEquivalent);
        }
    }
}
