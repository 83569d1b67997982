/*
 * Provides a WPF preference page for viewing and editing the test data that the transaction
 * service uses for authorize results, stored through a TestDataUtility under the
 * "TransactionService" category. The constructor registers one read item per stored property. Each
 * item has an action that copies the value it read into a shared model and a second action that
 * puts a default into the model. LoadValues fills both combo boxes from enums, binds the model,
 * reads the properties and runs those actions. SaveValues writes each model value back as a
 * string. A one-slot semaphore keeps loads and saves from overlapping.
 */
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using Brarito.Rental.Model.Transaction;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Brarito.Rental.Model.Personalization;

namespace Brarito.KioskEngine.PreferenceManager.TransactionService
{
    /// <summary>
    /// Interaction logic for AuthorizeResultUserControl.xaml
    /// </summary>
    [PreferencePage(Name = "Authorize Results",
        Path = "Kiosk Client Service/Transaction Service/Authorize Results",
        TreeOrder = 410)]
    public partial class AuthorizeResultUserControl : UserControl, IPreferencePageHost
    {
        /// <summary>
        /// Backing model for the page, set as its DataContext in LoadValues. Each property wraps
        /// GetValue and SetValue in Dispatcher.Invoke, so the read actions and SaveValues can touch
        /// it from any thread and still run on the thread that owns the object.
        /// </summary>
        public class TransactionServiceAuthorizeResultsModel : DependencyObject
        {
            /// <summary>
            /// Live Call
            /// </summary>
            public bool LiveCall
            {
                // Dispatcher.Invoke blocks the caller until the call finishes on the owner thread.
                // That thread is the one that built the control, because the model is created by a
                // field initializer.
                get => Dispatcher.Invoke(() => (bool)GetValue(LiveCallProperty));
                set => Dispatcher.Invoke(() => SetValue(LiveCallProperty, value));
            }

            public static readonly DependencyProperty LiveCallProperty = DependencyProperty.Register(nameof(LiveCall), typeof(bool), typeof(TransactionServiceAuthorizeResultsModel), new FrameworkPropertyMetadata(false));

            /// <summary>
            /// Simulate Communication Failure
            /// </summary>
            public bool SimulateCommunicationFailure
            {
                get => Dispatcher.Invoke(() => (bool)GetValue(SimulateCommunicationFailureProperty));
                set => Dispatcher.Invoke(() => SetValue(SimulateCommunicationFailureProperty, value));
            }

            public static readonly DependencyProperty SimulateCommunicationFailureProperty = DependencyProperty.Register(nameof(SimulateCommunicationFailure), typeof(bool), typeof(TransactionServiceAuthorizeResultsModel), new FrameworkPropertyMetadata(false));
            /// <summary>
            /// Authorize Response Error
            /// </summary>
            public AuthorizeResponseErrorItem AuthorizeResponseError
            {
                get => Dispatcher.Invoke(() => (AuthorizeResponseErrorItem)GetValue(AuthorizeResponseErrorProperty));
                set => Dispatcher.Invoke(() => SetValue(AuthorizeResponseErrorProperty, value));
            }

            /// <summary>
            /// No default is given, so the value stays null until a read action or the combo box
            /// assigns an item.
            /// </summary>
            public static readonly DependencyProperty AuthorizeResponseErrorProperty = DependencyProperty.Register(nameof(AuthorizeResponseError), typeof(AuthorizeResponseErrorItem), typeof(TransactionServiceAuthorizeResultsModel), new FrameworkPropertyMetadata());

            /// <summary>
            /// Has Customer Profile
            /// </summary>
            public bool HasCustomerProfile
            {
                get => Dispatcher.Invoke(() => (bool)GetValue(HasCustomerProfileProperty));
                set => Dispatcher.Invoke(() => SetValue(HasCustomerProfileProperty, value));
            }

            public static readonly DependencyProperty HasCustomerProfileProperty = DependencyProperty.Register(nameof(HasCustomerProfile), typeof(bool), typeof(TransactionServiceAuthorizeResultsModel), new FrameworkPropertyMetadata(false));

            /// <summary>
            /// Account Number
            /// </summary>
            public string AccountNumber
            {
                get => Dispatcher.Invoke(() => (string)GetValue(AccountNumberProperty));
                set => Dispatcher.Invoke(() => SetValue(AccountNumberProperty, value));
            }

            public static readonly DependencyProperty AccountNumberProperty = DependencyProperty.Register(nameof(AccountNumber), typeof(string), typeof(TransactionServiceAuthorizeResultsModel), new FrameworkPropertyMetadata());
            /// <summary>
            /// Customer Profile Number
            /// </summary>
            public string CustomerProfileNumber
            {
                get => Dispatcher.Invoke(() => (string)GetValue(CustomerProfileNumberProperty));
                set => Dispatcher.Invoke(() => SetValue(CustomerProfileNumberProperty, value));
            }

            public static readonly DependencyProperty CustomerProfileNumberProperty = DependencyProperty.Register(nameof(CustomerProfileNumber), typeof(string), typeof(TransactionServiceAuthorizeResultsModel), new FrameworkPropertyMetadata());

            /// <summary>
            /// Customer Profile First Name
            /// </summary>
            public string CustomerProfileFirstName
            {
                get => Dispatcher.Invoke(() => (string)GetValue(CustomerProfileFirstNameProperty));
                set => Dispatcher.Invoke(() => SetValue(CustomerProfileFirstNameProperty, value));
            }

            public static readonly DependencyProperty CustomerProfileFirstNameProperty = DependencyProperty.Register(nameof(CustomerProfileFirstName), typeof(string), typeof(TransactionServiceAuthorizeResultsModel), new FrameworkPropertyMetadata());

            /// <summary>
            /// Customer Profile Last Name
            /// </summary>
            public string CustomerProfileLastName
            {
                get => Dispatcher.Invoke(() => (string)GetValue(CustomerProfileLastNameProperty));
                set => Dispatcher.Invoke(() => SetValue(CustomerProfileLastNameProperty, value));
            }

            public static readonly DependencyProperty CustomerProfileLastNameProperty = DependencyProperty.Register(nameof(CustomerProfileLastName), typeof(string), typeof(TransactionServiceAuthorizeResultsModel), new FrameworkPropertyMetadata());

            /// <summary>
            /// Email
            /// </summary>
            public string Email
            {
                get => Dispatcher.Invoke(() => (string)GetValue(EmailProperty));
                set => Dispatcher.Invoke(() => SetValue(EmailProperty, value));
            }

            public static readonly DependencyProperty EmailProperty = DependencyProperty.Register(nameof(Email), typeof(string), typeof(TransactionServiceAuthorizeResultsModel), new FrameworkPropertyMetadata());

            /// <summary>
            /// Reference Number
            /// </summary>
            public string ReferenceNumber
            {
                get => Dispatcher.Invoke(() => (string)GetValue(ReferenceNumberProperty));
                set => Dispatcher.Invoke(() => SetValue(ReferenceNumberProperty, value));
            }

            public static readonly DependencyProperty ReferenceNumberProperty = DependencyProperty.Register(nameof(ReferenceNumber), typeof(string), typeof(TransactionServiceAuthorizeResultsModel), new FrameworkPropertyMetadata());
            /// <summary>
            /// Confirmation Status
            /// </summary>
            public ConfirmationStatusItem ConfirmationStatusItem
            {
                get => Dispatcher.Invoke(() => (ConfirmationStatusItem)GetValue(ConfirmationStatusItemProperty));
                set => Dispatcher.Invoke(() => SetValue(ConfirmationStatusItemProperty, value));
            }

            public static readonly DependencyProperty ConfirmationStatusItemProperty = DependencyProperty.Register(nameof(ConfirmationStatusItem), typeof(ConfirmationStatusItem), typeof(TransactionServiceAuthorizeResultsModel), new FrameworkPropertyMetadata());
        }

        /// <summary>
        /// Combo box entry pairing an AuthorizeResponse member name with the code from its
        /// ResponseCodeAttribute. A member without the attribute gets a null Code, and that marks
        /// the approved entry.
        /// </summary>
        public class AuthorizeResponseErrorItem
        {
            public override string ToString()
            {
                // A null Code joins as an empty string, so an item without a code shows as its
                // name followed by one space.
                return ResponseName + " " + Code;
            }

            public string Code { get; set; }
            public string ResponseName { get; set; }
        }

        /// <summary>
        /// Wraps a ConfirmationStatus value for the combo box. The read action matches stored text
        /// against the enum name this returns.
        /// </summary>
        public class ConfirmationStatusItem
        {
            public override string ToString()
            {
                return ConfirmationStatus.ToString();
            }

            public ConfirmationStatus ConfirmationStatus { get; set; }
        }

        /// <summary>
        /// The lambdas only capture fields and run later, after PopulateComboBoxes has filled the
        /// lookup lists. At construction time those lists are still empty.
        /// </summary>
        public AuthorizeResultUserControl()
        {
            InitializeComponent();

            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Authorize.ErrorCode",
                    result =>
                    {
                        // Compares the stored text with each item's Code. If nothing matches, or
                        // the list holds no items, the approved item with a null Code is used. A
                        // stored null also matches that item directly.
                        _model.AuthorizeResponseError =
                            _responseItems.FirstOrDefault(x =>
                                    x.Code == result.GetPropertyValue<string>()) ??
                            ApprovedResponseErrorItem;
                    },
                    () =>
                    {
                        _model.AuthorizeResponseError = ApprovedResponseErrorItem;
                    }));

            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Authorize.LiveCall",
                    result =>
                    {
                        // Live calling stays on unless the stored value reads as false. A true
                        // value or a null PropertyValue both give true, and the default action
                        // also sets true.
                        _model.LiveCall = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
                    },
                    () =>
                    {
                        _model.LiveCall = true;
                    }));

            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Authorize.SimulateCommunicationFailure",
                    result =>
                    {
                        // Only a stored value that reads as true turns this on. Null and false
                        // both leave it off.
                        _model.SimulateCommunicationFailure = result.GetPropertyValue<bool?>() == true;
                    },
                    () =>
                    {
                        // When the property cannot be read the page shows communication failure as
                        // off, as a stored null or false also reads.
                        _model.SimulateCommunicationFailure = false;
                    }));

            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Authorize.HasCustomerProfile",
                    result =>
                    {
                        // Follows the same rule as communication failure: only a stored true sets
                        // the flag, so null and false both give false.
                        _model.HasCustomerProfile =
                            result.GetPropertyValue<bool?>() == true;
                    },
                    () =>
                    {
                        _model.HasCustomerProfile = false;
                    }));

            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Authorize.AccountNumber",
                    result =>
                    {
                        // The string is taken as stored. The default for this and the other
                        // free-text fields below is null, which clears the text box.
                        _model.AccountNumber =
                            result.GetPropertyValue<string>();
                    },
                    () =>
                    {
                        _model.AccountNumber = null;
                    }));

            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Authorize.CustomerProfileNumber",
                    result =>
                    {
                        _model.CustomerProfileNumber =
                            result.GetPropertyValue<string>();
                    },
                    () =>
                    {
                        _model.CustomerProfileNumber = null;
                    }));

            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Authorize.CustomerProfileFirstName",
                    result =>
                    {
                        _model.CustomerProfileFirstName =
                            result.GetPropertyValue<string>();
                    },
                    () =>
                    {
                        _model.CustomerProfileFirstName = null;
                    }));

            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Authorize.CustomerProfileLastName",
                    result =>
                    {
                        _model.CustomerProfileLastName =
                            result.GetPropertyValue<string>();
                    },
                    () =>
                    {
                        _model.CustomerProfileLastName = null;
                    }));

            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Authorize.Email",
                    result =>
                    {
                        _model.Email =
                            result.GetPropertyValue<string>();
                    },
                    () =>
                    {
                        _model.Email = null;
                    }));

            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Authorize.ReferenceNumber",
                    result =>
                    {
                        // The value is read as a nullable long and turned into its decimal text.
                        // For example, a stored 42 becomes "42" and a stored null stays null. The
                        // default action uses "0" instead.
                        _model.ReferenceNumber =
                            result.GetPropertyValue<long?>()?.ToString();
                    },
                    () =>
                    {
                        _model.ReferenceNumber = "0";
                    }));
            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Authorize.ConfirmationStatus",
                    result =>
                    {
                        // Matches the stored text against enum member names, so text that names no
                        // ConfirmationStatus member falls back to the DoNotShow item.
                        _model.ConfirmationStatusItem =
                            _confirmationStatusItems.FirstOrDefault(x =>
                                x.ConfirmationStatus.ToString() == result.GetPropertyValue<string>()) ?? DoNotShowConfirmationStatusItem;
                    },
                    () =>
                    {
                        _model.ConfirmationStatusItem = DoNotShowConfirmationStatusItem;
                    }));
        }

        /// <summary>
        /// Evaluated on each access against the current list. It returns the first item with a null
        /// Code, or null before PopulateComboBoxes has run.
        /// </summary>
        private AuthorizeResponseErrorItem ApprovedResponseErrorItem => _responseItems.FirstOrDefault(x => x.Code == null);

        /// <summary>
        /// Evaluated on each access, and null until the confirmation list has been built.
        /// </summary>
        private ConfirmationStatusItem DoNotShowConfirmationStatusItem => _confirmationStatusItems.FirstOrDefault(x => x.ConfirmationStatus == ConfirmationStatus.DoNotShow);

        /// <summary>
        /// A single model instance is kept for the life of the control and reused on every load.
        /// </summary>
        private TransactionServiceAuthorizeResultsModel _model = new TransactionServiceAuthorizeResultsModel();

        private List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();

        /// <summary>
        /// Rebuilt by PopulateComboBoxes. The ErrorCode read action and ApprovedResponseErrorItem
        /// search this list.
        /// </summary>
        private List<AuthorizeResponseErrorItem> _responseItems = new List<AuthorizeResponseErrorItem>();

        /// <summary>
        /// Rebuilt by PopulateComboBoxes. The ConfirmationStatus read action and
        /// DoNotShowConfirmationStatusItem search this list.
        /// </summary>
        private List<ConfirmationStatusItem> _confirmationStatusItems = new List<ConfirmationStatusItem>();

        /// <summary>
        /// Populate Auth Response dropdown per options in AuthorizeResponse
        /// </summary>
        private bool PopulateComboBoxes()
        {
            // The combo box and the list are cleared together, so repeated loads keep them in step
            // and never add entries twice.
            AuthorizeResponseErrorComboBox.Items.Clear();
            _responseItems.Clear();

            foreach (var eachResponse in Enum.GetValues(typeof(AuthorizeResponse)))
            {
                var enumType = typeof(AuthorizeResponse);
                // Looks up the enum field by name, keeping only a member declared on
                // AuthorizeResponse itself, and takes its ResponseCodeAttribute if it has one.
                var result = enumType.GetMember(eachResponse.ToString()).FirstOrDefault(m => m.DeclaringType == enumType)?
                   .GetCustomAttributes(typeof(ResponseCodeAttribute), false);
                var display = eachResponse.ToString();
                // The attribute's Name becomes the code that is stored and matched. A member
                // without the attribute gets null here.
                var value = result?.Count() > 0 ? (result[0] as ResponseCodeAttribute)?.Name : null;
                var responseItem = new AuthorizeResponseErrorItem()
                {
                    ResponseName = display,
                    Code = value
                };
                _responseItems.Add(responseItem);
                AuthorizeResponseErrorComboBox.Items.Add(responseItem);
            }

            ConfirmationStatusComboBox.Items.Clear();
            _confirmationStatusItems.Clear();

            foreach (var eachConfirmationStatus in Enum.GetValues(typeof(ConfirmationStatus)))
            {
                // Enum.GetValues returns one entry per member, so two members sharing a value
                // would yield that value twice. This check adds only one item for each distinct
                // value.
                if (_confirmationStatusItems.FirstOrDefault(x => x.ConfirmationStatus == (ConfirmationStatus)eachConfirmationStatus) is null)
                {
                    var confirmationStatusItem = new ConfirmationStatusItem()
                    {
                        ConfirmationStatus = (ConfirmationStatus)eachConfirmationStatus
                    };
                    _confirmationStatusItems.Add(confirmationStatusItem);
                    ConfirmationStatusComboBox.Items.Add(confirmationStatusItem);
                }
            }

            // Always returns true, so the read branch in LoadValues always runs.
            return true;
        }

        private void InitializeTestDataUtility()
        {
            // Created on the first load only, and SaveValues uses this same instance. Read and
            // write failures are reported through UpdateUIErrorMessage, which shows the message in
            // the page header.
            _testDataUtility = new TestDataUtility { CategoryName = "TransactionService" };
            _testDataUtility.UpdateUIErrorMessage = (errorMessage) =>
            {
                PreferencePageHeaderUserControl.SetStatusText(errorMessage);
            };
        }

        /// <summary>
        /// Allows a single holder at a time, so LoadValues and SaveValues run one after the other
        /// and a save never sees a half-loaded model.
        /// </summary>
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Declared async void, so the caller cannot await the load. The semaphore is the only
        /// thing that orders it against a later SaveValues call.
        /// </summary>
        public async void LoadValues(IPreferencePage preferencePage)
        {
            await _semaphoreSlim.WaitAsync();

            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Loading...");

                if (_testDataUtility is null) InitializeTestDataUtility();

                if (PopulateComboBoxes())
                {
                    // The flag is reset before reading, so the status text is cleared only when
                    // this read leaves the flag set.
                    _testDataUtility.ReadDataSucceeded = false;

                    // The model is bound before the read, so controls update as each read action
                    // assigns its property.
                    DataContext = _model;

                    await _testDataUtility.ReadKCSTestDataProperties(_testDataReadPropertyItems);

                    // The actions look items up in the lists filled by PopulateComboBoxes, so this
                    // call has to come after that method.
                    _testDataUtility.ProcessReadActions(_testDataReadPropertyItems);

                    // If the read did not succeed, the header keeps "Loading..." or whatever error
                    // message the utility reported.
                    if (_testDataUtility.ReadDataSucceeded)
                        PreferencePageHeaderUserControl.SetStatusText(null);
                }
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        TestDataUtility _testDataUtility;

        /// <summary>
        /// Depends on LoadValues having run first, because that is where _testDataUtility is
        /// created. Properties are written one at a time in a fixed order, each awaited. The method
        /// returns true if every write finishes, and it leaves the "Saving..." status text in
        /// place.
        /// </summary>
        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            await _semaphoreSlim.WaitAsync();

            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Saving...");
                // Booleans are written with ToString, giving "True" or "False".
                await _testDataUtility.WriteKCSTestDataProperty("Authorize.LiveCall", _model.LiveCall.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("Authorize.SimulateCommunicationFailure", _model.SimulateCommunicationFailure.ToString());
                // The approved entry has a null Code, so saving it writes null. On the next read,
                // null again matches the approved item.
                await _testDataUtility.WriteKCSTestDataProperty("Authorize.ErrorCode", _model?.AuthorizeResponseError?.Code?.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("Authorize.HasCustomerProfile", _model.HasCustomerProfile.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("Authorize.AccountNumber", _model.AccountNumber);
                await _testDataUtility.WriteKCSTestDataProperty("Authorize.CustomerProfileNumber", _model.CustomerProfileNumber);
                await _testDataUtility.WriteKCSTestDataProperty("Authorize.CustomerProfileFirstName", _model.CustomerProfileFirstName);
                await _testDataUtility.WriteKCSTestDataProperty("Authorize.CustomerProfileLastName", _model.CustomerProfileLastName);
                await _testDataUtility.WriteKCSTestDataProperty("Authorize.Email", _model.Email);
                // Written as the text held in the model. The read side parses this property as a
                // long.
                await _testDataUtility.WriteKCSTestDataProperty("Authorize.ReferenceNumber", _model.ReferenceNumber);
                // Writes the enum member name, which the read action compares against ToString of
                // each item.
                await _testDataUtility.WriteKCSTestDataProperty("Authorize.ConfirmationStatus", _model.ConfirmationStatusItem?.ConfirmationStatus.ToString());

                return true;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }
    }
}
