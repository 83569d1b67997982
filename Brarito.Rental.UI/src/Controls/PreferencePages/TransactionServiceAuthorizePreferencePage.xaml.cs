/*
 * Edits the authorize test-data settings of the "TransactionService" category as a preference
 * page. The constructor fills two combo boxes from enums and registers one read item per property
 * key; each item pairs a delegate that takes a read result with an argument-less delegate that
 * assigns a default. LoadValues reads every key on a background task and then runs the read
 * actions on the view service's UI scheduler. SaveValues writes each model value back as a string
 * under the same keys. The nested model marshals every property access through its Dispatcher, so
 * the background read and the UI can both touch it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model.KioskClientService.TestData;

namespace Brarito.Rental.UI.Controls.PreferencePages
{
    public partial class TransactionServiceAuthorizePreferencePage : UserControl, IPreferencePageHost
    {
        /// <summary>
        /// Builds the response list and every read item once, so the same items are reused each
        /// time LoadValues runs.
        /// </summary>
        public TransactionServiceAuthorizePreferencePage()
        {
            _model = new TransactionServiceAuthorizePreferencePageModel();

            _responseItems = new List<AuthorizeResponseItem>();

            InitializeComponent();

            // Turns each AuthorizeResponse value into an item holding the value's name and the
            // Name of its ResponseCodeAttribute, if it has one.
            foreach (var value in Enum.GetValues(typeof(AuthorizeResponse)))
            {
                var enumType = typeof(AuthorizeResponse);
                // GetMember can return several members for a name, so the one declared on the enum
                // itself is chosen before its attributes are read.
                var codeAttribute = enumType.GetMember(value.ToString()).FirstOrDefault(m => m.DeclaringType == enumType)
                    .GetCustomAttributes(typeof(ResponseCodeAttribute), false);
                var responseName = value.ToString();
                // A value with no ResponseCodeAttribute gets a null Code, which later marks it as
                // the fallback response.
                string code = codeAttribute.Count() > 0 ? (codeAttribute[0] as ResponseCodeAttribute)?.Name : null;
                var item = new AuthorizeResponseItem { Code = code, ResponseName = responseName };
                _responseItems.Add(item);
                // The same instance goes into _responseItems and the combo box, so an item found
                // in the list during loading is also one of the combo box's own items.
                AuthorizeResponseComboBox.Items.Add(item);
            }

            foreach (var value in Enum.GetValues(typeof(ConfirmationStatus)))
            {
                ConfirmationStatusComboBox.Items.Add(value);
            }

            // The first response without a code is the fallback when a stored code matches
            // nothing; it is null if every value has a code.
            var approvedResponseItem = _responseItems.FirstOrDefault(x => x.Code == null);

            _preferencePageReadPropertyItems.Add(new PreferencePageReadPropertyItem(
                "Authorize.ErrorCode",
                result  => 
                {
                    // A stored code is matched against the item codes. A stored null matches the
                    // first item without a code, and a code that fits no item also falls back to
                    // approvedResponseItem.
                    _model.AuthorizeResponse = _responseItems.FirstOrDefault(x => x.Code == result.GetPropertyValue<string>()) ?? approvedResponseItem;
                },
                () => 
                {
                    _model.AuthorizeResponse = approvedResponseItem;
                }));

            _preferencePageReadPropertyItems.Add(new PreferencePageReadPropertyItem(
                "Authorize.LiveCall",
                result  => 
                {
                    // A missing or null stored value counts as a live call, so only an explicit
                    // false turns it off; this differs from the other flags, which default to
                    // false.
                    _model.LiveCall = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
                },
                () => 
                {
                    _model.LiveCall = true;
                }));

            _preferencePageReadPropertyItems.Add(new PreferencePageReadPropertyItem(
                "Authorize.SimulateCommunicationFailure",
                result  => 
                {
                    // Only an explicit true enables the simulated failure; null and false both
                    // give false.
                    _model.SimulateCommunicationsFailure = result.GetPropertyValue<bool?>() == true;
                },
                () => 
                {
                    _model.SimulateCommunicationsFailure = false;
                }));


            _preferencePageReadPropertyItems.Add(new PreferencePageReadPropertyItem(
                "Authorize.HasCustomerProfile",
                result  => 
                {
                    _model.HasCustomerProfile = result.GetPropertyValue<bool?>() == true;
                },
                () => 
                {
                    _model.HasCustomerProfile = false;
                }));

            _preferencePageReadPropertyItems.Add(new PreferencePageReadPropertyItem(
                "Authorize.AccountNumber",
                result  => 
                {
                    _model.AccountNumber = result.GetPropertyValue<string>();
                },
                () => 
                {
                    _model.AccountNumber = null;
                }));

            _preferencePageReadPropertyItems.Add(new PreferencePageReadPropertyItem(
                "Authorize.CustomerProfileNumber",
                result  => 
                {
                    _model.CustomerProfileNumber = result.GetPropertyValue<string>();
                },
                () => 
                {
                    _model.CustomerProfileNumber = null;
                }));

            _preferencePageReadPropertyItems.Add(new PreferencePageReadPropertyItem(
                "Authorize.CustomerProfileFirstName",
                result  => 
                {
                    _model.CustomerProfileFirstName = result.GetPropertyValue<string>();
                },
                () => 
                {
                    _model.CustomerProfileFirstName = null;
                }));

            _preferencePageReadPropertyItems.Add(new PreferencePageReadPropertyItem(
                "Authorize.CustomerProfileLastName",
                result  => 
                {
                    _model.CustomerProfileLastName = result.GetPropertyValue<string>();
                },
                () => 
                {
                    _model.CustomerProfileLastName = null;
                }));

            _preferencePageReadPropertyItems.Add(new PreferencePageReadPropertyItem(
                "Authorize.Email",
                result  => 
                {
                    _model.Email = result.GetPropertyValue<string>();
                },
                () => 
                {
                    _model.Email = null;
                }));

            _preferencePageReadPropertyItems.Add(new PreferencePageReadPropertyItem(
                "Authorize.ReferenceNumber",
                result  => 
                {
                    // The stored value is read as a long and kept as text for editing. A null
                    // stored value stays null, while the default delegate gives "0" instead.
                    _model.ReferenceNumber = result.GetPropertyValue<long?>()?.ToString();
                },
                () => 
                {
                    _model.ReferenceNumber = "0";
                }));

            _preferencePageReadPropertyItems.Add(new PreferencePageReadPropertyItem(
                "Authorize.ConfirmationStatus",
                result  => 
                {
                    // Starts from the enum's zero value so that a null or unparsable string still
                    // leaves a defined status.
                    var defaultValue = default(ConfirmationStatus);
                    // Enum.TryParse accepts the names that SaveValues writes with ToString, so a
                    // saved status round-trips.
                    if (Enum.TryParse(result.GetPropertyValue<string>(), out ConfirmationStatus parsedValue))
                    {
                        defaultValue = parsedValue;
                    }
                    _model.ConfirmationStatus = defaultValue;
                },
                () => 
                {
                    _model.ConfirmationStatus = default(ConfirmationStatus);
                }));
        }

        /// <summary>
        /// Each call resets the status, shows a placeholder message and starts a fresh background
        /// read. The model is bound as DataContext before the read finishes, so the controls show
        /// the default values until the read actions replace them.
        /// </summary>
        public void LoadValues(IPreferencePage preferencePage)
        {
            // The utility is created on the first load and then reused, so its category and error
            // callback are set only once.
            if (_preferencePageUtility == null)
            {
                InitializePreferencePageUtility();
            }
            // Clearing the flag first means a success from an earlier load can't clear the message
            // of a read that failed this time.
            _preferencePageUtility.ReadDataSucceeded = false;
            _model.ErrorMessage = "Loading data...";
            DataContext = _model;
            // The read runs off the UI thread. The continuation has no options that restrict it,
            // so it runs even if the read task faults, and the read actions are always processed.
            // It is scheduled on the UI scheduler from the view service.
            Task.Run(() => _preferencePageUtility.ReadKCSTestDataProperties(_preferencePageReadPropertyItems)).ContinueWith(task => 
            {
                _preferencePageUtility.ProcessReadActions(_preferencePageReadPropertyItems);
                // On failure the message stays at "Loading data..." or whatever text the utility
                // passed to UpdateUIErrorMessage.
                if(_preferencePageUtility.ReadDataSucceeded) 
                {
                    _model.ErrorMessage = null;
                }
            },
            System.Threading.CancellationToken.None, TaskContinuationOptions.None,
            ServiceLocator.Instance.GetService<IViewService>()?.UITaskScheduler);
        }

        /// <summary>
        /// Sets the category that every read and write goes to and routes the utility's error text
        /// into the page's message.
        /// </summary>
        private void InitializePreferencePageUtility() 
        {
            _preferencePageUtility = new PreferencePageUtility
            {
                CategoryName = "TransactionService"
            };

            // The callback may run on the background read thread. The model's setter marshals to
            // its Dispatcher, so the bound message updates on the UI thread.
            _preferencePageUtility.UpdateUIErrorMessage = errorMessage => _model.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Expects LoadValues to have created _preferencePageUtility first. Writes happen one after
        /// another on the calling thread, and the method returns true whatever each write does.
        /// </summary>
        public bool SaveValues(IPreferencePage preferencePage)
        {
            // A null selection or a response without a code writes null, which the next load maps
            // back to approvedResponseItem.
            _preferencePageUtility.WriteKCSTestDataProperty("Authorize.ErrorCode", _model.AuthorizeResponse?.Code);
            // bool.ToString writes "True" or "False" here and for the other flags below.
            _preferencePageUtility.WriteKCSTestDataProperty("Authorize.LiveCall", _model.LiveCall.ToString());
            _preferencePageUtility.WriteKCSTestDataProperty("Authorize.SimulateCommunicationFailure", _model.SimulateCommunicationsFailure.ToString());
            _preferencePageUtility.WriteKCSTestDataProperty("Authorize.HasCustomerProfile", _model.HasCustomerProfile.ToString());
            _preferencePageUtility.WriteKCSTestDataProperty("Authorize.AccountNumber", _model.AccountNumber);
            _preferencePageUtility.WriteKCSTestDataProperty("Authorize.CustomerProfileNumber", _model.CustomerProfileNumber);
            _preferencePageUtility.WriteKCSTestDataProperty("Authorize.CustomerProfileFirstName", _model.CustomerProfileFirstName);
            _preferencePageUtility.WriteKCSTestDataProperty("Authorize.CustomerProfileLastName", _model.CustomerProfileLastName);
            _preferencePageUtility.WriteKCSTestDataProperty("Authorize.Email", _model.Email);
            // Written as the edited text, while the next load reads it back as a long.
            _preferencePageUtility.WriteKCSTestDataProperty("Authorize.ReferenceNumber", _model.ReferenceNumber);
            // Writes the enum name, for example the zero value's name for a default status, which
            // Enum.TryParse accepts on the next load.
            _preferencePageUtility.WriteKCSTestDataProperty("Authorize.ConfirmationStatus", _model.ConfirmationStatus.ToString());

            return true;
        }

        /// <summary>
        /// Backs the page bindings with dependency properties. Every accessor goes through
        /// Dispatcher.Invoke: on the owning UI thread the delegate runs directly, and from another
        /// thread the caller blocks until the UI thread has run it.
        /// </summary>
        private class TransactionServiceAuthorizePreferencePageModel : DependencyObject
        {
            /// <summary>
            /// Holds the loading placeholder, an error text from the utility, or null once a read
            /// succeeds.
            /// </summary>
            public string ErrorMessage 
            {
                get { return Dispatcher.Invoke(() => (string)GetValue(ErrorMessageProperty)); }
                set { Dispatcher.Invoke(() => SetValue(ErrorMessageProperty, value)); }
            }

            /// <summary>
            /// Holds one of the constructor's AuthorizeResponseItem instances or null, and its Code
            /// is what gets saved.
            /// </summary>
            public AuthorizeResponseItem AuthorizeResponse 
            {
                get { return Dispatcher.Invoke(() => (AuthorizeResponseItem)GetValue(AuthorizeResponseProperty)); }
                set { Dispatcher.Invoke(() => SetValue(AuthorizeResponseProperty, value)); }
            }

            /// <summary>
            /// The registered default is false, but the load actions set true when the value is
            /// missing.
            /// </summary>
            public bool LiveCall 
            {
                get { return Dispatcher.Invoke(() => (bool)GetValue(LiveCallProperty)); }
                set { Dispatcher.Invoke(() => SetValue(LiveCallProperty, value)); }
            }

            public bool SimulateCommunicationsFailure
            {
                get { return Dispatcher.Invoke(() => (bool)GetValue(SimulateCommunicationsFailureProperty)); }
                set { Dispatcher.Invoke(() => SetValue(SimulateCommunicationsFailureProperty, value)); }
            }

            public bool SimulateServerBusy
            {
                get { return Dispatcher.Invoke(() => (bool)GetValue(SimulateServerBusyProperty)); }
                set { Dispatcher.Invoke(() => SetValue(SimulateServerBusyProperty, value)); }
            }

            public bool HasCustomerProfile
            {
                get { return Dispatcher.Invoke(() => (bool)GetValue(HasCustomerProfileProperty)); }
                set { Dispatcher.Invoke(() => SetValue(HasCustomerProfileProperty, value)); }
            }

            public string AccountNumber
            {
                get { return Dispatcher.Invoke(() => (string)GetValue(AccountNumberProperty)); }
                set { Dispatcher.Invoke(() => SetValue(AccountNumberProperty, value)); }
            }

            public string Email
            {
                get { return Dispatcher.Invoke(() => (string)GetValue(EmailProperty)); }
                set { Dispatcher.Invoke(() => SetValue(EmailProperty, value)); }
            }

            /// <summary>
            /// Kept as a string so the text can be edited and saved as typed; the load turns the
            /// stored long into this text.
            /// </summary>
            public string ReferenceNumber
            {
                get { return Dispatcher.Invoke(() => (string)GetValue(ReferenceNumberProperty)); }
                set { Dispatcher.Invoke(() => SetValue(ReferenceNumberProperty, value)); }
            }

            public ConfirmationStatus ConfirmationStatus
            {
                get { return Dispatcher.Invoke(() => (ConfirmationStatus)GetValue(ConfirmationStatusProperty)); }
                set { Dispatcher.Invoke(() => SetValue(ConfirmationStatusProperty, value)); }
            }

            public string CustomerProfileNumber
            {
                get { return Dispatcher.Invoke(() => (string)GetValue(CustomerProfileNumberProperty)); }
                set { Dispatcher.Invoke(() => SetValue(CustomerProfileNumberProperty, value)); }
            }

            public string CustomerProfileFirstName
            {
                get { return Dispatcher.Invoke(() => (string)GetValue(CustomerProfileFirstNameProperty)); }
                set { Dispatcher.Invoke(() => SetValue(CustomerProfileFirstNameProperty, value)); }
            }

            public string CustomerProfileLastName
            {
                get { return Dispatcher.Invoke(() => (string)GetValue(CustomerProfileLastNameProperty)); }
                set { Dispatcher.Invoke(() => SetValue(CustomerProfileLastNameProperty, value)); }
            }

            /// <summary>
            /// Each registration's metadata default below is the value the model shows until a read
            /// action assigns one.
            /// </summary>
            public static readonly DependencyProperty ErrorMessageProperty =
                DependencyProperty.Register("ErrorMessage", typeof(string), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(null));

            public static readonly DependencyProperty AccountNumberProperty =
                DependencyProperty.Register("AccountNumber", typeof(string), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(null));

            public static readonly DependencyProperty CustomerProfileNumberProperty =
                DependencyProperty.Register("CustomerProfileNumber", typeof(string), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(null));

            public static readonly DependencyProperty CustomerProfileFirstNameProperty =
                DependencyProperty.Register("CustomerProfileFirstName", typeof(string), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(null));

            public static readonly DependencyProperty CustomerProfileLastNameProperty =
                DependencyProperty.Register("CustomerProfileLastName", typeof(string), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(null));

            public static readonly DependencyProperty EmailProperty =
                DependencyProperty.Register("Email", typeof(string), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(null));

            public static readonly DependencyProperty ReferenceNumberProperty =
                DependencyProperty.Register("ReferenceNumber", typeof(string), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(null));

            /// <summary>
            /// The default is the enum's zero value, the same fallback the ConfirmationStatus read
            /// item uses.
            /// </summary>
            public static readonly DependencyProperty ConfirmationStatusProperty =
                DependencyProperty.Register("ConfirmationStatus", typeof(ConfirmationStatus), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(default(ConfirmationStatus)));

            public static readonly DependencyProperty AuthorizeResponseProperty =
                DependencyProperty.Register("AuthorizeResponse", typeof(AuthorizeResponseItem), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(null));

            /// <summary>
            /// This false default only holds until loading, because both LiveCall delegates set
            /// true when no explicit false is stored.
            /// </summary>
            public static readonly DependencyProperty LiveCallProperty =
                DependencyProperty.Register("LiveCall", typeof(bool), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(false));

            public static readonly DependencyProperty SimulateCommunicationsFailureProperty =
                DependencyProperty.Register("SimulateCommunicationsFailure", typeof(bool), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(false));

            public static readonly DependencyProperty SimulateServerBusyProperty =
                DependencyProperty.Register("SimulateServerBusy", typeof(bool), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(false));

            public static readonly DependencyProperty HasCustomerProfileProperty =
                DependencyProperty.Register("HasCustomerProfile", typeof(bool), 
                typeof(TransactionServiceAuthorizePreferencePageModel), new FrameworkPropertyMetadata(false));
        }

        /// <summary>
        /// Pairs an AuthorizeResponse name with its attribute code; the combo box shows it through
        /// ToString.
        /// </summary>
        private class AuthorizeResponseItem
        {
            public string Code { get; set; }
            public string ResponseName { get; set; }
            public override string ToString()
            {
                // With a null Code the interpolation leaves a trailing space, for example a
                // ResponseName of "X" shows as "X ".
                return $"{ResponseName} {Code}";
            }
        }

        /// <summary>
        /// Created once by the constructor and reused as the DataContext on each load.
        /// </summary>
        private TransactionServiceAuthorizePreferencePageModel _model;
        /// <summary>
        /// Stays null until the first LoadValues call.
        /// </summary>
        private PreferencePageUtility _preferencePageUtility;
        /// <summary>
        /// Lookup list for matching stored codes to the same instances the combo box holds.
        /// </summary>
        private List<AuthorizeResponseItem> _responseItems;

        /// <summary>
        /// Filled by the constructor and passed both to the read and to ProcessReadActions, so the
        /// same items carry the results between the two steps.
        /// </summary>
        private List<PreferencePageReadPropertyItem> _preferencePageReadPropertyItems = new List<PreferencePageReadPropertyItem>();
    }
}
