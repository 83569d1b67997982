/*
 * Provides a preference page for viewing and editing the marketing-service test-data values of the
 * kiosk client service proxy. The constructor registers one read item per setting, pairing a
 * property name with an action that applies a read result to the model and an action that sets
 * that setting's default. LoadValues creates the test-data helper on first use, fills the combo
 * box, binds the model as DataContext and hands the read items to the helper. SaveValues writes
 * every model value back as a string under the same property names. A single-slot semaphore keeps
 * a load and a save from overlapping.
 */
using Brarito.KioskEngine.PreferenceManager.Controls;
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using Brarito.Rental.Model.Personalization;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.KioskEngine.PreferenceManager.ProxyService
{
    [PreferencePage(Name = "Marketing Service", Path = "Kiosk Client Service/Proxy Service/Marketinng Service", TreeOrder = 360)]
    public partial class MarketingServiceUserControl : UserControl, IPreferencePageHost
    {
        MerchantServiceModel _model = new MerchantServiceModel();
        /// <summary>
        /// Read items registered by the constructor, one per model property, passed as a batch to
        /// the read and process calls in LoadValues.
        /// </summary>
        List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();
        /// <summary>
        /// Initial and maximum count of 1, so at most one of LoadValues or SaveValues runs its body
        /// at a time.
        /// </summary>
        SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Created lazily by InitializeTestDataUtility on the first LoadValues call; SaveValues
        /// expects that call to have happened.
        /// </summary>
        TestDataUtility _testDataUtility;

        /// <summary>
        /// Bound as the page's DataContext, so these dependency properties drive the controls.
        /// Every accessor goes through Dispatcher.Invoke, which runs it on the thread that created
        /// the model, so code resuming after an await on another thread can still read and write
        /// it.
        /// </summary>
        public class MerchantServiceModel : DependencyObject
        {
            /// <summary>
            /// Defaults to true, unlike the other flags, which default to false.
            /// </summary>
            public static readonly DependencyProperty LiveCallProperty = DependencyProperty.Register(nameof(LiveCall), typeof(bool), typeof(MerchantServiceModel), new FrameworkPropertyMetadata(true));
            public bool LiveCall
            {
                get
                {
                    return Dispatcher.Invoke(() => (bool)GetValue(LiveCallProperty));
                }

                set
                {
                    Dispatcher.Invoke(() => SetValue(LiveCallProperty, value));
                }
            }

            public static readonly DependencyProperty CommunicationFailureProperty = DependencyProperty.Register(nameof(CommunicationFailure), typeof(bool), typeof(MerchantServiceModel), new FrameworkPropertyMetadata(false));
            public bool CommunicationFailure
            {
                get
                {
                    return Dispatcher.Invoke(() => (bool)GetValue(CommunicationFailureProperty));
                }

                set
                {
                    Dispatcher.Invoke(() => SetValue(CommunicationFailureProperty, value));
                }
            }

            public static readonly DependencyProperty ConfirmationStatusProperty = DependencyProperty.Register(nameof(ConfirmationStatus), typeof(ConfirmationStatus), typeof(MerchantServiceModel), new FrameworkPropertyMetadata(ConfirmationStatus.None));
            public ConfirmationStatus ConfirmationStatus
            {
                get
                {
                    return Dispatcher.Invoke(() => (ConfirmationStatus)GetValue(ConfirmationStatusProperty));
                }

                set
                {
                    Dispatcher.Invoke(() => SetValue(ConfirmationStatusProperty, value));
                }
            }

            public static readonly DependencyProperty CustomerProfileNumberProperty = DependencyProperty.Register(nameof(CustomerProfileNumber), typeof(string), typeof(MerchantServiceModel), new FrameworkPropertyMetadata(null));
            public string CustomerProfileNumber
            {
                get
                {
                    return Dispatcher.Invoke(() => (string)GetValue(CustomerProfileNumberProperty));
                }

                set
                {
                    Dispatcher.Invoke(() => SetValue(CustomerProfileNumberProperty, value));
                }
            }

            public static readonly DependencyProperty MobilePhoneNumberProperty = DependencyProperty.Register(nameof(MobilePhoneNumber), typeof(string), typeof(MerchantServiceModel), new FrameworkPropertyMetadata(null));
            public string MobilePhoneNumber
            {
                get
                {
                    return Dispatcher.Invoke(() => (string)GetValue(MobilePhoneNumberProperty));
                }

                set
                {
                    Dispatcher.Invoke(() => SetValue(MobilePhoneNumberProperty, value));
                }
            }

            /// <summary>
            /// Nullable so the page can keep three states, with null meaning no value was set.
            /// </summary>
            public static readonly DependencyProperty EmailVerifiedProperty = DependencyProperty.Register(nameof(EmailVerified), typeof(bool?), typeof(MerchantServiceModel), new FrameworkPropertyMetadata(null));
            public bool? EmailVerified
            {
                get
                {
                    return Dispatcher.Invoke(() => (bool?)GetValue(EmailVerifiedProperty));
                }

                set
                {
                    Dispatcher.Invoke(() => SetValue(EmailVerifiedProperty, value));
                }
            }

            public static readonly DependencyProperty PromptForPerksProperty = DependencyProperty.Register(nameof(PromptForPerks), typeof(bool), typeof(MerchantServiceModel), new FrameworkPropertyMetadata(false));
            public bool PromptForPerks
            {
                get
                {
                    return Dispatcher.Invoke(() => (bool)GetValue(PromptForPerksProperty));
                }

                set
                {
                    Dispatcher.Invoke(() => SetValue(PromptForPerksProperty, value));
                }
            }
            
            public static readonly DependencyProperty PromptForEarlyIdProperty = DependencyProperty.Register(nameof(PromptForEarlyId), typeof(bool), typeof(MerchantServiceModel), new FrameworkPropertyMetadata(false));
            public bool PromptForEarlyId
            {
                get
                {
                    return Dispatcher.Invoke(() => (bool)GetValue(PromptForEarlyIdProperty));
                }

                set
                {
                    Dispatcher.Invoke(() => SetValue(PromptForEarlyIdProperty, value));
                }
            }

            public static readonly DependencyProperty TextClubEnabledProperty = DependencyProperty.Register(nameof(TextClubEnabled), typeof(bool), typeof(MerchantServiceModel), new FrameworkPropertyMetadata(false));
            public bool TextClubEnabled
            {
                get
                {
                    return Dispatcher.Invoke(() => (bool)GetValue(TextClubEnabledProperty));
                }

                set
                {
                    Dispatcher.Invoke(() => SetValue(TextClubEnabledProperty, value));
                }
            }
        }

        public MarketingServiceUserControl()
        {
            InitializeComponent();

            // Live call is on when the stored value is true or when no value is present: a result
            // with a null PropertyValue gives true, while a stored False gives false.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("MarketingService.LiveCall", new Action<ReadTestDataValueResult>((result) => { _model.LiveCall = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null; }), new Action(() => { _model.LiveCall = true; })));
            // Only an explicit true turns the flag on; a missing or unparsable value leaves it
            // false.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("MarketingService.CommunicationFailure", new Action<ReadTestDataValueResult>((result) => { _model.CommunicationFailure = result.GetPropertyValue<bool?>() == true; }), new Action(() => { _model.CommunicationFailure = false; })));
            // The result of TryParse is ignored: when parsing fails, the out variable holds the
            // enum's zero value, and that is assigned. A numeric string is also accepted by
            // TryParse.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("MarketingService.ConfirmationStatus", new Action<ReadTestDataValueResult>((result) => { Enum.TryParse<ConfirmationStatus>(result.GetPropertyValue<string>(), out ConfirmationStatus confirmationStatus); _model.ConfirmationStatus = confirmationStatus; }), new Action(() => { _model.ConfirmationStatus = ConfirmationStatus.None; })));
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("MarketingService.CustomerProfileNumber", new Action<ReadTestDataValueResult>((result) => { _model.CustomerProfileNumber = result.GetPropertyValue<string>(); }), new Action(() => { _model.CustomerProfileNumber = null; })));
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("MarketingService.MobilePhoneNumber", new Action<ReadTestDataValueResult>((result) => { _model.MobilePhoneNumber = result.GetPropertyValue<string>(); }), new Action(() => { _model.MobilePhoneNumber = null; })));
            // Passed through unchanged so a missing value stays null instead of collapsing to
            // false.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("MarketingService.EmailVerified", new Action<ReadTestDataValueResult>((result) => { _model.EmailVerified = result.GetPropertyValue<bool?>(); }), new Action(() => { _model.EmailVerified = null; })));
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("MarketingService.PromptForPerks", new Action<ReadTestDataValueResult>((result) => { _model.PromptForPerks = result.GetPropertyValue<bool?>() == true; }), new Action(() => { _model.PromptForPerks = false; })));
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("MarketingService.PromptForEarlyId", new Action<ReadTestDataValueResult>((result) => { _model.PromptForEarlyId = result.GetPropertyValue<bool?>() == true; }), new Action(() => { _model.PromptForEarlyId = false; })));
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("MarketingService.TextClubEnabled", new Action<ReadTestDataValueResult>((result) => { _model.TextClubEnabled = result.GetPropertyValue<bool?>() == true; }), new Action(() => { _model.TextClubEnabled = false; })));
        }

        /// <summary>
        /// Adds each ConfirmationStatus value to the combo box once and always returns true. The
        /// Contains check drops enum names that share an underlying number: if two names both equal
        /// 1, only the first one returned by GetValues is added.
        /// </summary>
        bool PopulateComboBoxes()
        {
            // Create new list with the values associated with our Enums
            List<ConfirmationStatus> confirmationStatusValues = new List<ConfirmationStatus>();
            // Loop through Enums
            foreach (object enumValue in Enum.GetValues(typeof(ConfirmationStatus)))
            {
                if (!confirmationStatusValues.Contains((ConfirmationStatus)enumValue))
                {
                    confirmationStatusValues.Add((ConfirmationStatus)enumValue);
                }
            }
            confirmationStatusValues.ForEach(x => { ConfirmationStatusComboBox.Items.Add(x); });
            return true;
        }

        void InitializeTestDataUtility()
        {
            // The category name is set on the helper here, before any read or write uses it.
            _testDataUtility = new TestDataUtility()
            {
                CategoryName = "ProxyServiceMarketingService"
            };
            // Routes the helper's error messages to the page header so that read or write failures
            // show up as status text.
            _testDataUtility.UpdateUIErrorMessage = new Action<string>((errorMessage) =>
            {
                PreferencePageHeaderUserControl.SetStatusText(errorMessage);
            });
        }

        /// <summary>
        /// Waits on the semaphore, shows a loading status, prepares the helper and the combo box,
        /// then reads and applies the values. The header is cleared only when the helper reports
        /// success; otherwise the loading text or an error message from UpdateUIErrorMessage stays
        /// visible.
        /// </summary>
        public async void LoadValues(IPreferencePage preferencePage)
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                // Set before any awaited work so the header shows progress while the read is
                // pending.
                PreferencePageHeaderUserControl.SetStatusText("Loading...");
                if (_testDataUtility == null)
                {
                    InitializeTestDataUtility();
                }

                if (PopulateComboBoxes())
                {
                    // Reset before reading so that success from an earlier load cannot clear the
                    // status after a failed read.
                    _testDataUtility.ReadDataSucceeded = false;
                    // Binding happens before the read, so the controls show the model's current
                    // values and update as the apply actions change them.
                    DataContext = _model;
                    // The read completes before ProcessReadActions runs, because processing uses
                    // the results gathered here.
                    await _testDataUtility.ReadKCSTestDataProperties(_testDataReadPropertyItems);
                    _testDataUtility.ProcessReadActions(_testDataReadPropertyItems);
                    if (_testDataUtility.ReadDataSucceeded)
                    {
                        PreferencePageHeaderUserControl.SetStatusText(null);
                    }
                }
            }
            finally
            {
                // Released in finally so an exception in the read does not leave the page locked
                // for later loads and saves.
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Writes each setting in turn, awaiting every write before starting the next, and returns
        /// true once all nine have finished. The Saving status is not cleared here.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Saving...");
                // Boolean ToString gives True or False, the same text the read side parses back
                // into a bool.
                await _testDataUtility.WriteKCSTestDataProperty("MarketingService.LiveCall", _model.LiveCall.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("MarketingService.CommunicationFailure", _model.CommunicationFailure.ToString());
                // Writes the enum name, which the Enum.TryParse call in the constructor turns back
                // into the same value.
                await _testDataUtility.WriteKCSTestDataProperty("MarketingService.ConfirmationStatus", _model.ConfirmationStatus.ToString());
                // A null profile number is passed to the helper as null and is not turned into an
                // empty string.
                await _testDataUtility.WriteKCSTestDataProperty("MarketingService.CustomerProfileNumber", _model.CustomerProfileNumber);
                await _testDataUtility.WriteKCSTestDataProperty("MarketingService.MobilePhoneNumber", _model.MobilePhoneNumber);
                // Keeps the three states of EmailVerified: null is written as a null string, true
                // as True and false as False, so a later load restores null rather than false.
                await _testDataUtility.WriteKCSTestDataProperty("MarketingService.EmailVerified", _model.EmailVerified == null ? (string)null : (bool)_model.EmailVerified == true ? "True" : "False");
                await _testDataUtility.WriteKCSTestDataProperty("MarketingService.PromptForPerks", _model.PromptForPerks.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("MarketingService.PromptForEarlyId", _model.PromptForEarlyId.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("MarketingService.TextClubEnabled", _model.TextClubEnabled.ToString());
                return true;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }
    }
}
