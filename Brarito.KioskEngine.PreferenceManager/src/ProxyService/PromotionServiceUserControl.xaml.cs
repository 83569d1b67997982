/*
 * Backs a WPF preference page that edits three promotion-service test data values: a live-call
 * flag, a communication-failure flag and a JSON list of test promo codes. The constructor
 * registers one read item per key, and each item pairs an action for a read result with a fallback
 * action. LoadValues creates the TestDataUtility on first use, fills the combo boxes, binds the
 * model, and then reads and processes those items. SaveValues writes the three values back through
 * the same utility, so LoadValues must have run first. A one-slot semaphore keeps loads and saves
 * from overlapping, and the nested model marshals every property access onto its dispatcher
 * thread.
 */
using Newtonsoft.Json;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using PromotionIntentCode = Brarito.Rental.Model.PromotionIntentCode;
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.KioskEngine.PreferenceManager.ProxyService
{
    [PreferencePage(Name = "Promotion Service", Path = "Kiosk Client Service/Proxy Service/Promotion Service", TreeOrder = 370)]
    public partial class PromotionServiceUserControl : UserControl, IPreferencePageHost
    {
        // A UI model to hold the values to display.
        private ProxyServicePromotionServiceModel _model = new ProxyServicePromotionServiceModel();

        /// <summary>
        /// List of TestDataReadPropertyItem items.
        /// We will use these to invoke actions when data properties are read from the data file.
        /// </summary>
        private List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();
        /// <summary>
        /// Created only inside LoadValues and then reused; SaveValues dereferences it without a
        /// null check.
        /// </summary>
        private TestDataUtility _testDataUtility;

        /// <summary>
        /// A count of one lets only one LoadValues or SaveValues body run at a time, and WaitAsync
        /// queues a later call without blocking the UI thread.
        /// </summary>
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        public PromotionServiceUserControl()
        {
            InitializeComponent();

            // The first lambda receives the read result and the second sets a value directly; for
            // every key here, both lambdas give the same value when the file holds no value.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("PromotionService.LiveCall", (result) => 
            {
                // A missing entry (PropertyValue null) counts as a live call, so only a stored
                // value that does not read as true turns live calls off.
                _model.LiveCall = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
            }, 
            () => 
            {
                _model.LiveCall = true;
            }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("PromotionService.CommunicationFailure", (result) =>
            {
                // Unlike LiveCall, a missing or unreadable value yields false, so a communication
                // failure is simulated only when one is explicitly stored.
                _model.CommunicationFailure = result.GetPropertyValue<bool?>() == true;
            },
            () =>
            {
                _model.CommunicationFailure = false;
            }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("PromotionService.TestPromoCodes", (result) =>
            {
                // Parsing is delegated so that a bad JSON value cannot stop the other read actions
                // from running.
                PopulateTestPromoCodeModels(result);
            },
            () =>
            {
                // An empty collection, rather than null, is assigned so that the add button's Any
                // and Add calls have a list to work on.
                _model.TestPromoCodes = new ObservableCollection<TestPromoCode>();
            }));
        }

        /// <summary>
        /// Populate TestPromoCodes
        /// </summary>
        /// <param name="result"></param>
        private void PopulateTestPromoCodeModels(ReadTestDataValueResult result)
        {
            // Starting with an empty list means a null, empty or unparsable value all end as an
            // empty grid.
            ObservableCollection<TestPromoCode> testPromoCodeModels = new ObservableCollection<TestPromoCode>();
            var property = result.GetPropertyValue<string>();
            if (!string.IsNullOrEmpty(property))
            {
                try
                {
                    // Expects the JSON array shape that GetJsonTestPromoCodes writes; when this
                    // throws, the empty collection from above is kept.
                    testPromoCodeModels = JsonConvert.DeserializeObject<ObservableCollection<TestPromoCode>>(property);
                }
                catch{}
            }
            // Assigning a new collection raises the dependency property change, so the bound data
            // grid switches to the new list.
            _model.TestPromoCodes = testPromoCodeModels;
        }

        /// <summary>
        /// Populate the two combo boxes using the enum data type's values
        /// </summary>
        /// <returns></returns>
        private bool PopulateComboBoxes()
        {

            // Items are added only while a combo box is still empty, so each enum value appears
            // once however many times this is called.
            if (PromotionIntentCodeComboBox.Items.Count == 0)
            {
                // Enum.GetValues returns the declared values sorted by their underlying numbers,
                // which sets the order of the combo box items.
                foreach (PromotionIntentCode promotionIntentCode in Enum.GetValues(typeof(PromotionIntentCode)))
                {
                    PromotionIntentCodeComboBox.Items.Add(promotionIntentCode);
                }
            }

            if (PromotionValidationResponseComboBox.Items.Count == 0)
            {
                foreach (PromotionValidationResponse promotionValidationResponse in Enum.GetValues(typeof(PromotionValidationResponse)))
                {
                    PromotionValidationResponseComboBox.Items.Add(promotionValidationResponse);
                }
            }

            // Always true, so the guarded block in LoadValues always runs.
            return true;
        }

        private void InitializeTestDataUtility()
        {
            // Category name and error callback are set once here and reused by every later read
            // and write on this page.
            _testDataUtility = new TestDataUtility();

            // Test Data Category
            _testDataUtility.CategoryName = "ProxyServicePromotionService";

            // Action to call to update the Status UI
            _testDataUtility.UpdateUIErrorMessage = new Action<string>(errorMessage =>
            {
                PreferencePageHeaderUserControl.SetStatusText(errorMessage);
            });
        }

        /// <summary>
        /// Called from the button to navigate to this tab on the left in the Preference Manager.
        /// This will initialize a test data utility and read key/value pairs from the test data file.
        /// </summary>
        /// <param name="preferencePage"></param>
        public async void LoadValues(IPreferencePage preferencePage)
        {
            // An async void method cannot be awaited by its caller, so this semaphore is what
            // stops a save from starting halfway through a load.
            await _semaphoreSlim.WaitAsync();

            try
            {
                // Display a message
                PreferencePageHeaderUserControl.SetStatusText("Loading...");

                // If the Test Data Utility object has not been instantiated, instantiate it.
                if (_testDataUtility == null)
                {
                    // Instantiate the Test Data Utility object.
                    InitializeTestDataUtility();
                }

                // Populate the comboboxes
                if (PopulateComboBoxes() == true)
                {
                    // Reset read data success.
                    _testDataUtility.ReadDataSucceeded = false;

                    // Set the data context on the screen to the information object
                    DataContext = _model;

                    // Call the read function
                    await _testDataUtility.ReadKCSTestDataProperties(_testDataReadPropertyItems);

                    // Process the read information, invoke callbacks if they are provided.
                    _testDataUtility.ProcessReadActions(_testDataReadPropertyItems);

                    // If data was read properly clear the UI message.
                    if (_testDataUtility.ReadDataSucceeded)
                    {
                        // When the read does not succeed, the status stays at "Loading..." or at
                        // whatever message the utility last passed to UpdateUIErrorMessage.
                        PreferencePageHeaderUserControl.SetStatusText(null);
                    }
                }
            }
            finally
            {
                // Released in finally so that an exception thrown during a load does not block
                // every later load and save.
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Called when Save is clicked
        /// </summary>
        /// <param name="preferencePage"></param>
        /// <returns></returns>
        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            // Waits for any load still in progress, so the values saved are the ones that load
            // finished setting.
            await _semaphoreSlim.WaitAsync();

            try
            {
                // Nothing on this path clears the "Saving..." text afterwards.
                PreferencePageHeaderUserControl.SetStatusText("Saving...");

                // Save the testdata properties to the test data file location.
                await _testDataUtility.WriteKCSTestDataProperty("PromotionService.LiveCall", _model.LiveCall.ToString());
                // bool.ToString writes "True" or "False".
                await _testDataUtility.WriteKCSTestDataProperty("PromotionService.CommunicationFailure", _model.CommunicationFailure.ToString());
                // Writes null as the value when the model has no collection.
                await _testDataUtility.WriteKCSTestDataProperty("PromotionService.TestPromoCodes", GetJsonTestPromoCodes());

                // Reached only when all three writes complete; an exception from any write
                // propagates to the caller after the semaphore is released.
                return true;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Get the TestPromoCodes as a string to save to the test data file.
        /// </summary>
        /// <returns></returns>
        private string GetJsonTestPromoCodes()
        {
            string property = null;
            // TestPromoCodes stays null until one of its read actions assigns a collection.
            if (_model.TestPromoCodes != null)
            {
                // Produces an array of objects keyed PromoCode, Amount, PromotionIntentCode and
                // PromotionValidationResponse; with Newtonsoft's default settings the enums are
                // written as their numeric values.
                property = JsonConvert.SerializeObject(_model.TestPromoCodes);
            }
            return property;
        }

        /// <summary>
        /// Add the set of fields to the TestPromoCodes list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddTestPromoCodeButton_Click(object sender, RoutedEventArgs e)
        {
            // IsNullOrEmpty lets a whitespace-only code through, and the Trim below then turns it
            // into "".
            if (string.IsNullOrEmpty(_model.PromoCode))
            {
                MessageBox.Show("Enter a Promo Code");
                return;
            }
            // The string comparison is ordinal and case-sensitive, so "abc" and "ABC" count as
            // different codes.
            if (_model.TestPromoCodes.Any(x => x.PromoCode == _model.PromoCode))
            {
                MessageBox.Show($"Test Promo Code {_model.PromoCode} already exists.");
                return;
            }

            // Copies the form's current values into a new entry; the form fields keep their values
            // after the add.
            TestPromoCode testPromoCode = new TestPromoCode
            {
                PromoCode = _model.PromoCode.Trim(),
                Amount = _model.Amount,
                PromotionIntentCode = _model.PromotionIntentCode,
                PromotionValidationResponse = _model.PromotionValidationResponse
            };
            // Because the collection is observable, the bound data grid shows the new row without
            // a reload, but nothing is written until SaveValues runs.
            _model.TestPromoCodes.Add(testPromoCode);
        }

        /// <summary>
        /// Delete the selected item from the TestPromoCodes data grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteTestPromoCodeButton_Click(object sender, RoutedEventArgs e)
        {
            // The as cast yields null both when nothing is selected and when the selected row is
            // not a TestPromoCode, such as a grid placeholder row.
            var testPromoCode = TestPromoCodesDataGrid.SelectedItem as TestPromoCode;
            if (testPromoCode != null)
            {
                // TestPromoCode does not override Equals, so Remove matches the exact selected
                // instance.
                _model.TestPromoCodes.Remove(testPromoCode);
            }
            else
            {
                MessageBox.Show("Select a Test Promo Code to delete");
            }
        }

        //------------------------------------------------------------------
        //------------------------------------------------------------------
        // A data model class to hold values to display in the UI.
        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public class ProxyServicePromotionServiceModel : DependencyObject
        {
            // LiveCall
            public static readonly DependencyProperty LiveCallProperty =
                DependencyProperty.Register("LiveCall", typeof(bool), typeof(ProxyServicePromotionServiceModel), new FrameworkPropertyMetadata(false));
            /// <summary>
            /// A DependencyObject may be accessed only on the thread that created it;
            /// Dispatcher.Invoke runs each get and set on that thread, so the read actions can set
            /// values from any thread.
            /// </summary>
            public bool LiveCall
            {
                get
                {
                    return Dispatcher.Invoke(delegate { return (bool)GetValue(LiveCallProperty); });
                }
                set
                {
                    Dispatcher.Invoke(delegate { SetValue(LiveCallProperty, value); });
                }
            }

            // CommunicationFailure
            public static readonly DependencyProperty CommunicationFailureProperty =
                DependencyProperty.Register("CommunicationFailure", typeof(bool), typeof(ProxyServicePromotionServiceModel), new FrameworkPropertyMetadata(false));
            /// <summary>
            /// The registered default of false matches the fallback action in the constructor.
            /// </summary>
            public bool CommunicationFailure
            {
                get
                {
                    return Dispatcher.Invoke(delegate { return (bool)GetValue(CommunicationFailureProperty); });
                }
                set
                {
                    Dispatcher.Invoke(delegate { SetValue(CommunicationFailureProperty, value); });
                }
            }

            // PromoCode
            public static readonly DependencyProperty PromoCodeProperty =
                DependencyProperty.Register("PromoCode", typeof(string), typeof(ProxyServicePromotionServiceModel), new FrameworkPropertyMetadata(null));
            /// <summary>
            /// PromoCode, Amount and the two enum properties hold only the entry being typed in;
            /// they are copied into new entries by the add button and are never saved themselves.
            /// </summary>
            public string PromoCode
            {
                get
                {
                    return Dispatcher.Invoke(delegate { return (string)GetValue(PromoCodeProperty); });
                }
                set
                {
                    Dispatcher.Invoke(delegate { SetValue(PromoCodeProperty, value); });
                }
            }

            // Amount
            public static readonly DependencyProperty AmountProperty =
                DependencyProperty.Register("Amount", typeof(decimal), typeof(ProxyServicePromotionServiceModel), new FrameworkPropertyMetadata(0.0m));
            /// <summary>
            /// The default 0.0m is a decimal, which matches the registered type; a double default
            /// would make Register throw.
            /// </summary>
            public decimal Amount
            {
                get
                {
                    return Dispatcher.Invoke(delegate { return (decimal)GetValue(AmountProperty); });
                }
                set
                {
                    Dispatcher.Invoke(delegate { SetValue(AmountProperty, value); });
                }
            }

            // PromotionIntentCode
            public static readonly DependencyProperty PromotionIntentCodeProperty =
                DependencyProperty.Register("PromotionIntentCode", typeof(PromotionIntentCode), typeof(ProxyServicePromotionServiceModel), new FrameworkPropertyMetadata(PromotionIntentCode.Promotion));
            /// <summary>
            /// The registered default is Promotion, which is what the combo box shows before the
            /// user picks a value.
            /// </summary>
            public PromotionIntentCode PromotionIntentCode
            {
                get
                {
                    return Dispatcher.Invoke(delegate { return (PromotionIntentCode)GetValue(PromotionIntentCodeProperty); });
                }
                set
                {
                    Dispatcher.Invoke(delegate { SetValue(PromotionIntentCodeProperty, value); });
                }
            }

            // PromotionValidationResponse
            public static readonly DependencyProperty PromotionValidationResponseProperty =
                DependencyProperty.Register("PromotionValidationResponse", typeof(PromotionValidationResponse), typeof(ProxyServicePromotionServiceModel), new FrameworkPropertyMetadata(PromotionValidationResponse.Success));
            /// <summary>
            /// The registered default is Success.
            /// </summary>
            public PromotionValidationResponse PromotionValidationResponse
            {
                get
                {
                    return Dispatcher.Invoke(delegate { return (PromotionValidationResponse)GetValue(PromotionValidationResponseProperty); });
                }
                set
                {
                    Dispatcher.Invoke(delegate { SetValue(PromotionValidationResponseProperty, value); });
                }
            }

            // TestPromoCodes
            public static readonly DependencyProperty TestPromoCodesProperty =
                DependencyProperty.Register("TestPromoCodes", typeof(ObservableCollection<TestPromoCode>), typeof(ProxyServicePromotionServiceModel), new FrameworkPropertyMetadata(null));
            /// <summary>
            /// Has a null default, so it stays null until a load assigns a collection, and the add
            /// and delete handlers use it without a null check.
            /// </summary>
            public ObservableCollection<TestPromoCode> TestPromoCodes
            {
                get
                {
                    return Dispatcher.Invoke(delegate { return (ObservableCollection<TestPromoCode>)GetValue(TestPromoCodesProperty); });
                }
                set
                {
                    Dispatcher.Invoke(delegate { SetValue(TestPromoCodesProperty, value); });
                }
            }
        }  // class ProxyServicePromotionServiceModel

        /// <summary>
        /// A plain data class used both as a data grid row and as the JSON element; its property
        /// names become the JSON keys.
        /// </summary>
        public class TestPromoCode
        {
            public string PromoCode { get; set; }
            /// <summary>
            /// Decimal keeps amounts such as 10.25 exact through a JSON round trip.
            /// </summary>
            public decimal Amount { get; set; }
            public PromotionIntentCode PromotionIntentCode { get; set; }
            public PromotionValidationResponse PromotionValidationResponse { get; set; }
        }
    }
}
