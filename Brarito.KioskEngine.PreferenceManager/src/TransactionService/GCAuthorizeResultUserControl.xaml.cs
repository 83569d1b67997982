/*
 * Edits gift card authorize test data for the kiosk client service, stored under the
 * "TransactionService" category by key names prefixed "GCAuth.". LoadValues fills both combo boxes
 * from enums, binds a fresh model as DataContext, reads the stored properties through
 * TestDataUtility and runs each key's read or default action to fill the model. SaveValues writes
 * every model value back as a string under the same keys, so the text written must be text the
 * read actions can parse again. A single-slot semaphore keeps a load and a save from interleaving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using Brarito.Rental.Model.Transaction;

namespace Brarito.KioskEngine.PreferenceManager.TransactionService
{
    [PreferencePage(Name = "Gift Card Authorize Results", Path = "Kiosk Client Service/Transaction Service/Gift Card Authorize Results", TreeOrder = 415)]
    public partial class GCAuthorizeResultUserControl : IPreferencePageHost
    {
        /// <summary>
        /// Every property wrapper goes through Dispatcher.Invoke because a DependencyObject may
        /// only be touched on the thread that owns it, while read callbacks and SaveValues may run
        /// after awaits.
        /// </summary>
        public class TransactionServiceGiftCardAuthorizeResultsModel : DependencyObject
        {
            public bool LiveCall
            {
                get { return Dispatcher.Invoke(() => (bool) GetValue(LiveCallProperty)); }
                set { Dispatcher.Invoke(() => SetValue(LiveCallProperty, value)); }
            }

            /// <summary>
            /// The registered default of false only holds until a read or default action assigns a
            /// value during LoadValues.
            /// </summary>
            public static readonly DependencyProperty LiveCallProperty =
                DependencyProperty.Register("LiveCall", typeof(bool), typeof(TransactionServiceGiftCardAuthorizeResultsModel), new FrameworkPropertyMetadata(false));


            public bool SimulateCommunicationFailure
            {
                get { return Dispatcher.Invoke(() => (bool) GetValue(SimulateCommunicationFailureProperty)); }
                set { Dispatcher.Invoke(() => SetValue(SimulateCommunicationFailureProperty, value)); }
            }

            public static readonly DependencyProperty SimulateCommunicationFailureProperty =
                DependencyProperty.Register("SimulateCommunicationFailure", typeof(bool), typeof(TransactionServiceGiftCardAuthorizeResultsModel), new FrameworkPropertyMetadata(false));


            public AuthorizeResultUserControl.AuthorizeResponseErrorItem AuthorizeResponseError
            {
                get { return Dispatcher.Invoke(() => (AuthorizeResultUserControl.AuthorizeResponseErrorItem)GetValue(AuthorizeResponseErrorProperty)); }
                set { Dispatcher.Invoke(() => SetValue(AuthorizeResponseErrorProperty, value)); }
            }

            public static readonly DependencyProperty AuthorizeResponseErrorProperty =
                DependencyProperty.Register("AuthorizeResponseError", typeof(AuthorizeResultUserControl.AuthorizeResponseErrorItem), typeof(TransactionServiceGiftCardAuthorizeResultsModel), new FrameworkPropertyMetadata(null));


            public bool Exists
            {
                get { return Dispatcher.Invoke(() => (bool) GetValue(ExistsProperty)); }
                set { Dispatcher.Invoke(() => SetValue(ExistsProperty, value)); }
            }

            public static readonly DependencyProperty ExistsProperty =
                DependencyProperty.Register("Exists", typeof(bool), typeof(TransactionServiceGiftCardAuthorizeResultsModel), new FrameworkPropertyMetadata(false));


            public GiftCardStatusItem GiftCardStatusItem
            {
                get { return Dispatcher.Invoke(() => (GiftCardStatusItem)GetValue(GiftCardStatusItemProperty)); }
                set { Dispatcher.Invoke(() => SetValue(GiftCardStatusItemProperty, value)); }
            }

            public static readonly DependencyProperty GiftCardStatusItemProperty =
                DependencyProperty.Register("GiftCardStatusItem", typeof(GiftCardStatusItem), typeof(TransactionServiceGiftCardAuthorizeResultsModel), new FrameworkPropertyMetadata(null));


            /// <summary>
            /// Balance and MaxDiscs are kept as strings for the bound fields; the read actions turn
            /// a stored long into text, and SaveValues writes the text back unchanged.
            /// </summary>
            public string Balance
            {
                get { return Dispatcher.Invoke(() => (string) GetValue(BalanceProperty)); }
                set { Dispatcher.Invoke(() => SetValue(BalanceProperty, value)); }
            }

            public static readonly DependencyProperty BalanceProperty =
                DependencyProperty.Register("Balance", typeof(string), typeof(TransactionServiceGiftCardAuthorizeResultsModel), new FrameworkPropertyMetadata(null));


            public string MaxDiscs
            {
                get { return Dispatcher.Invoke(() => (string) GetValue(MaxDiscsProperty)); }
                set { Dispatcher.Invoke(() => SetValue(MaxDiscsProperty, value)); }
            }

            public static readonly DependencyProperty MaxDiscsProperty =
                DependencyProperty.Register("MaxDiscs", typeof(string), typeof(TransactionServiceGiftCardAuthorizeResultsModel), new FrameworkPropertyMetadata(null));
        }

        /// <summary>
        /// Wraps the enum so the combo box shows its name; that name is also the key matched on
        /// load and the value written on save.
        /// </summary>
        public class GiftCardStatusItem
        {
            public GiftCardStatus GiftCardStatus { get; set; }

            public override string ToString()
            {
                return GiftCardStatus.ToString();
            }
        }

        /// <summary>
        /// Replaced on every load; the read callbacks refer to the field rather than to one
        /// instance, so they always fill the model that is current when they run.
        /// </summary>
        private TransactionServiceGiftCardAuthorizeResultsModel _model = new TransactionServiceGiftCardAuthorizeResultsModel();
        private TestDataUtility _testDataUtility;
        /// <summary>
        /// Each item pairs a stored key with an action that applies the read result and a second
        /// action that applies the page's default.
        /// </summary>
        private readonly List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();
        /// <summary>
        /// Both lists mirror the combo box items and are rebuilt by PopulateComboBoxes; the default
        /// lookups below find nothing until it has run.
        /// </summary>
        private readonly List<AuthorizeResultUserControl.AuthorizeResponseErrorItem> _responseItems = new List<AuthorizeResultUserControl.AuthorizeResponseErrorItem>();
        private readonly List<GiftCardStatusItem> _giftCardStatusItems = new List<GiftCardStatusItem>();
        /// <summary>
        /// One slot means LoadValues and SaveValues wait for each other instead of running
        /// together.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        public GCAuthorizeResultUserControl()
        {
            InitializeComponent();

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("GCAuth.ErrorCode", result =>
            {
                // An unknown code falls back to the approved item; a stored null also matches it
                // directly, because the approved item is the one whose Code is null.
                _model.AuthorizeResponseError = _responseItems.FirstOrDefault(x => x.Code == result.GetPropertyValue<string>()) ?? ApprovedResponseErrorItem;
            }, () => { _model.AuthorizeResponseError = ApprovedResponseErrorItem; }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("GCAuth.LiveCall", result =>
            {
                // A missing value (null) counts as a live call here; only an explicit false turns
                // it off.
                _model.LiveCall = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
            }, () => { _model.LiveCall = true; }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("GCAuth.SimulateCommunicationFailure", result =>
            {
                // Unlike LiveCall and Exists, a null value yields false here.
                _model.SimulateCommunicationFailure = result.GetPropertyValue<bool?>() == true;
            }, () => { _model.SimulateCommunicationFailure = true; }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("GCAuth.Exists", result =>
            {
                _model.Exists = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
            }, () => { _model.Exists = true; }));

            // Matched by enum name, so a stored "Registered" selects the Registered item; any name
            // not in the enum falls back to it as well.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("GCAuth.GCStatusType",
                result => { _model.GiftCardStatusItem = _giftCardStatusItems.FirstOrDefault(x => x.GiftCardStatus.ToString() == result.GetPropertyValue<string>()) ?? RegisteredGiftCardStatusItem; },
                () => { _model.GiftCardStatusItem = RegisteredGiftCardStatusItem; }));

            // A null or unreadable value becomes "20", the same as the default action.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("GCAuth.Balance", result => { _model.Balance = result.GetPropertyValue<long?>()?.ToString() ?? "20"; }, () => { _model.Balance = "20"; }));

            // Same pattern as Balance, with "2" as the default.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("GCAuth.MaxDiscs", result => { _model.MaxDiscs = result.GetPropertyValue<long?>()?.ToString() ?? "2"; }, () => { _model.MaxDiscs = "2"; }));
        }

        /// <summary>
        /// The first response item whose Code is null, that is, the first enum member with no
        /// ResponseCodeAttribute or one with a null Name.
        /// </summary>
        private AuthorizeResultUserControl.AuthorizeResponseErrorItem ApprovedResponseErrorItem
        {
            get { return _responseItems.FirstOrDefault(x => x.Code == null); }
        }

        private GiftCardStatusItem RegisteredGiftCardStatusItem
        {
            get { return _giftCardStatusItems.FirstOrDefault(x => x.GiftCardStatus == GiftCardStatus.Registered); }
        }

        /// <summary>
        /// Clears and rebuilds both lists and combo boxes from the enums, so repeated loads do not
        /// add duplicates; it returns true on every path.
        /// </summary>
        private bool PopulateComboBoxes()
        {
            AuthorizeResponseErrorComboBox.Items.Clear();
            _responseItems.Clear();
            foreach (var value in Enum.GetValues(typeof(AuthorizeResponse)))
            {
                var enumType = typeof(AuthorizeResponse);
                // Filtering on DeclaringType picks the enum's own field for this name, whose
                // ResponseCodeAttribute supplies the error code.
                var memInfo = enumType.GetMember(value.ToString()).FirstOrDefault(m => m.DeclaringType == enumType);
                var descriptionAttributes = memInfo.GetCustomAttributes(typeof(ResponseCodeAttribute), false);
                var responseName = value.ToString();
                // Code is the attribute's Name; it stays null when the attribute is absent, which
                // marks the approved item.
                var descrip = descriptionAttributes.Length > 0 ? (descriptionAttributes[0] as ResponseCodeAttribute)?.Name : null;
                var authorizeResponseErrorItem = new AuthorizeResultUserControl.AuthorizeResponseErrorItem
                {
                    Code = descrip,
                    ResponseName = responseName
                };

                _responseItems.Add(authorizeResponseErrorItem);
                AuthorizeResponseErrorComboBox.Items.Add(authorizeResponseErrorItem);
            }

            GiftCardStatusComboBox.Items.Clear();
            _giftCardStatusItems.Clear();
            foreach (var value in Enum.GetValues(typeof(GiftCardStatus)))
            {
                var giftCardStatusItem = new GiftCardStatusItem()
                {
                    GiftCardStatus = (GiftCardStatus) value
                };

                _giftCardStatusItems.Add(giftCardStatusItem);
                GiftCardStatusComboBox.Items.Add(giftCardStatusItem);
            }

            return true;
        }

        /// <summary>
        /// Created once, on the first load; errors the utility reports are shown in the page
        /// header.
        /// </summary>
        private void InitializeTestDataUtility()
        {
            _testDataUtility = new TestDataUtility {CategoryName = "TransactionService"};
            _testDataUtility.UpdateUIErrorMessage = errorMessage =>
            {
                PreferencePageHeaderUserControl.SetStatusText(errorMessage);
            };
        }

        /// <summary>
        /// Status remains "Loading..." or whatever error the utility reported unless the read sets
        /// ReadDataSucceeded.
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
                if (PopulateComboBoxes())
                {
                    // Reset first so a success flag left by an earlier load cannot clear the
                    // status after a failed read.
                    _testDataUtility.ReadDataSucceeded = false;
                    // A new model drops values from the previous load, and rebinding DataContext
                    // points the controls at it before the read actions fill it.
                    _model = new TransactionServiceGiftCardAuthorizeResultsModel();
                    DataContext = _model;
                    await _testDataUtility.ReadKCSTestDataProperties(_testDataReadPropertyItems);

                    // Must follow the awaited read, since it applies the results that read
                    // collected.
                    _testDataUtility.ProcessReadActions(_testDataReadPropertyItems);
                    if (_testDataUtility.ReadDataSucceeded)
                    {
                        PreferencePageHeaderUserControl.SetStatusText(null);
                    }
                }
            }
            finally
            {
                // Released in finally so a failing read does not leave the slot held and block
                // every later load and save.
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Relies on LoadValues having run first, because that is where _testDataUtility is
        /// created; the status set to "Saving..." is not reset in this method.
        /// </summary>
        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Saving...");
                // Keys are written one at a time in this order; a failing write throws out of the
                // method and skips the rest.
                await _testDataUtility.WriteKCSTestDataProperty("GCAuth.LiveCall", _model.LiveCall.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("GCAuth.SimulateCommunicationFailure", _model.SimulateCommunicationFailure.ToString());
                // The approved item has a null Code, so null is written, and on the next load a
                // null matches that item again.
                await _testDataUtility.WriteKCSTestDataProperty("GCAuth.ErrorCode", _model?.AuthorizeResponseError?.Code?.ToString());
                // bool.ToString gives "True" or "False", so Exists round-trips through the bool
                // read action.
                await _testDataUtility.WriteKCSTestDataProperty("GCAuth.Exists", _model?.Exists.ToString());
                // Writes the enum name, which the GCStatusType read action compares against each
                // item's ToString.
                await _testDataUtility.WriteKCSTestDataProperty("GCAuth.GCStatusType", _model?.GiftCardStatusItem?.GiftCardStatus.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("GCAuth.Balance", _model?.Balance);
                await _testDataUtility.WriteKCSTestDataProperty("GCAuth.MaxDiscs", _model?.MaxDiscs);

                return true;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }
    }
}
