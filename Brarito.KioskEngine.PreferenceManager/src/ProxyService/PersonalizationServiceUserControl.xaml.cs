/*
 * Backs a preference page for editing personalization test data on the kiosk client service. The
 * constructor registers read items that map each stored property onto a model of dependency
 * properties, and that model is the page's binding source. LoadValues creates the test data
 * utility on first use, rebuilds the error list from the enum, and then reads the stored values
 * into the model. SaveValues writes the model back one property at a time. A shared semaphore
 * keeps a load and a save from running at the same time.
 */
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.PreferenceManager.Controls;
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using Brarito.Rental.Model.Personalization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.KioskEngine.PreferenceManager.ProxyService
{
    /// <summary>
    /// Interaction logic for PersonalizationServiceUserControl.xaml
    /// </summary>
    [PreferencePage(Name = "Personalization Service", Path = @"Kiosk Client Service/Proxy Service/Personalization Service", TreeOrder = 350)]
    public partial class PersonalizationServiceUserControl : UserControl, IPreferencePageHost
    {
        public PersonalizationServiceUserControl()
        {
            InitializeComponent();

            // Each read item pairs a property key with two delegates: the first applies a read
            // result to the model, and the second assigns a default value.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("PersonalizationService.LiveCall", (result) =>
            {
                // A stored true or a missing value both turn live calls on, so only an explicit
                // non-true value turns them off.
                _model.LiveCall = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
            }, () =>
            {
                _model.LiveCall = true;
            }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("PersonalizationService.UpdateAccountError", (result) =>
            {
                // The lookup needs _updateAccountErrorItems, so PopulateComboBoxes must run before
                // the read actions. An unmatched code falls back to the None item, and a null read
                // value matches the first item whose Code is null.
                _model.UpdateAccountError = _updateAccountErrorItems.FirstOrDefault(x => x.Code == result.GetPropertyValue<string>()) ?? DefaultUpdateAccountErrorItem;
            }, () =>
            {
                _model.UpdateAccountError = DefaultUpdateAccountErrorItem;
            }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("PersonalizationService.CustomerProfileNumber", (result) =>
            {
                _model.CustomerProfileNumber = result.GetPropertyValue<string>();
            }, () =>
            {
                _model.CustomerProfileNumber = null;
            }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("PersonalizationService.MobilePhoneNumber", (result) =>
            {
                _model.MobilePhoneNumber = result.GetPropertyValue<string>();
            }, () =>
            {
                _model.MobilePhoneNumber = null;
            }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("PersonalizationService.TempPassword", (result) =>
            {
                _model.TempPassword = result.GetPropertyValue<string>();
            }, () =>
            {
                _model.TempPassword = null;
            }));
        }

        /// <summary>
        /// Runs once per instance, called by LoadValues the first time it sees the utility unset.
        /// SaveValues relies on that having happened.
        /// </summary>
        private void InitializeTestDataUtility()
        {
            _testDataUtility = new TestDataUtility
            {
                CategoryName = "ProxyServicePersonalizationService"
            };

            // Routes utility error messages to the page header's status line.
            _testDataUtility.UpdateUIErrorMessage = (errorMessage) =>
            {
                PreferencePageHeaderUserControl.SetStatusText(errorMessage);
            };
        }

        #region DependencyProperties
        /// <summary>
        /// Serves as the page's DataContext, so bindings in the XAML observe changes made through
        /// these properties.
        /// </summary>
        private class ProxyServicePersonalizationServiceModel : DependencyObject
        {
            public static readonly DependencyProperty LiveCallProperty = DependencyProperty.Register("LiveCall", typeof(bool), typeof(ProxyServicePersonalizationServiceModel), new FrameworkPropertyMetadata(true));
            public bool LiveCall
            {
                // Each getter and setter marshals through the Dispatcher of the thread that
                // created the model. This lets the read delegates and SaveValues use the model
                // from code that resumes after an await off that thread.
                get { return this.Dispatcher.Invoke(() => { return (bool)GetValue(LiveCallProperty); }); }
                set { this.Dispatcher.Invoke(() => { SetValue(LiveCallProperty, value); }); }
            }

            public static readonly DependencyProperty UpdateAccountErrorProperty = DependencyProperty.Register("UpdateAccountError", typeof(UpdateAccountErrorItem), typeof(ProxyServicePersonalizationServiceModel), new FrameworkPropertyMetadata(null));
            public UpdateAccountErrorItem UpdateAccountError
            {
                get { return this.Dispatcher.Invoke(() => { return (UpdateAccountErrorItem)GetValue(UpdateAccountErrorProperty); }); }
                set { this.Dispatcher.Invoke(() => { SetValue(UpdateAccountErrorProperty, value); }); }
            }

            public static readonly DependencyProperty CustomerProfileNumberProperty = DependencyProperty.Register("CustomerProfileNumber", typeof(string), typeof(ProxyServicePersonalizationServiceModel), new FrameworkPropertyMetadata(null));
            public string CustomerProfileNumber
            {
                get { return this.Dispatcher.Invoke(() => { return (string)GetValue(CustomerProfileNumberProperty); }); }
                set { this.Dispatcher.Invoke(() => { SetValue(CustomerProfileNumberProperty, value); }); }
            }

            public static readonly DependencyProperty MobilePhoneNumberProperty = DependencyProperty.Register("MobilePhoneNumber", typeof(string), typeof(ProxyServicePersonalizationServiceModel), new FrameworkPropertyMetadata(null));
            public string MobilePhoneNumber
            {
                get { return this.Dispatcher.Invoke(() => { return (string)GetValue(MobilePhoneNumberProperty); }); }
                set { this.Dispatcher.Invoke(() => { SetValue(MobilePhoneNumberProperty, value); }); }
            }

            public static readonly DependencyProperty TempPasswordProperty = DependencyProperty.Register("TempPassword", typeof(string), typeof(ProxyServicePersonalizationServiceModel), new FrameworkPropertyMetadata(null));
            public string TempPassword
            {
                get { return this.Dispatcher.Invoke(() => { return (string)GetValue(TempPasswordProperty); }); }
                set { this.Dispatcher.Invoke(() => { SetValue(TempPasswordProperty, value); }); }
            }
        }
        #endregion

        /// <summary>
        /// Pairs an enum member name with the response code from its attribute, and is what the
        /// combo box lists and the model holds.
        /// </summary>
        public class UpdateAccountErrorItem
        {
            public string Code { get; set; }
            public string ResponseName { get; set; }

            public override string ToString()
            {
                // Gives the combo box its display text: ResponseName, a space, then Code. When
                // Code is null, the text ends in the space.
                return $"{ResponseName} {Code}";
            }
        }

        #region Private Properties
        private TestDataUtility _testDataUtility;
        private ProxyServicePersonalizationServiceModel _model = new ProxyServicePersonalizationServiceModel();
        /// <summary>
        /// Filled once in the constructor and reused on every load.
        /// </summary>
        private List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();
        /// <summary>
        /// Rebuilt on each load, so it holds no items until LoadValues has run.
        /// </summary>
        private List<UpdateAccountErrorItem> _updateAccountErrorItems = new List<UpdateAccountErrorItem>();

        /// <summary>
        /// Resolved on each access. It is null before the list is populated, or if no item is named
        /// after UpdateAccountResponseErrors.None.
        /// </summary>
        private UpdateAccountErrorItem DefaultUpdateAccountErrorItem { get => _updateAccountErrorItems.FirstOrDefault(x => x.ResponseName == UpdateAccountResponseErrors.None.ToString()); }
        #endregion

        #region Form/Settings
        private bool PopulateComboBoxes()
        {
            // Clearing both collections first keeps repeated loads from duplicating entries.
            _updateAccountErrorItems.Clear();
            UpdateAccountErrorComboBox.Items.Clear();

            foreach (UpdateAccountResponseErrors error in Enum.GetValues(typeof(UpdateAccountResponseErrors)))
            {
                var enumType = typeof(UpdateAccountResponseErrors);
                // Restricting the member to one declared on the enum type picks the enum field
                // itself.
                var member = enumType.GetMember(error.ToString()).FirstOrDefault(m => m.DeclaringType == enumType);
                var attributes = member.GetCustomAttributes(typeof(ResponseCodeAttribute), false);
                var errorString = error.ToString();
                // A member without ResponseCodeAttribute gets a null Code. Such an item is saved
                // as null and matches a null read value.
                var errorCode = attributes.Count() > 0 ? (attributes[0] as ResponseCodeAttribute)?.Name : null;

                UpdateAccountErrorItem errorItem = new UpdateAccountErrorItem { Code = errorCode, ResponseName = errorString };
                _updateAccountErrorItems.Add(errorItem);
                UpdateAccountErrorComboBox.Items.Add(errorItem);
            }

            // The method has no failure path, so the check in LoadValues always passes.
            return true;
        }

        /// <summary>
        /// With one slot, a load and a save wait for each other rather than interleave their reads
        /// and writes of the model and utility.
        /// </summary>
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        public async void LoadValues(IPreferencePage preferencePage)
        {
            await _semaphoreSlim.WaitAsync();

            try
            {
                // This text stays in the header unless a successful read clears it below.
                PreferencePageHeaderUserControl.SetStatusText("Loading...");

                if (_testDataUtility == null)
                {
                    InitializeTestDataUtility();
                }

                bool populateComboBoxesResult = PopulateComboBoxes();

                if (populateComboBoxesResult == true)
                {
                    // Reset before each read so that a success flag left by an earlier load cannot
                    // clear the status.
                    _testDataUtility.ReadDataSucceeded = false;
                    // Assigned before the read actions run, so bindings show the values as they
                    // are applied.
                    this.DataContext = _model;
                    await _testDataUtility.ReadKCSTestDataProperties(_testDataReadPropertyItems);
                    _testDataUtility.ProcessReadActions(_testDataReadPropertyItems);

                    if (_testDataUtility.ReadDataSucceeded)
                    {
                        // On failure, the header keeps whatever status text was last set.
                        PreferencePageHeaderUserControl.SetStatusText(null);
                    }
                }
            }
            finally
            {
                // Released in finally so an exception during loading does not block later loads
                // and saves.
                _semaphoreSlim.Release();
            }
        }

        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            await _semaphoreSlim.WaitAsync();

            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Saving...");

                // Written as the bool's text, True or False. On the next load, a value read back
                // as true keeps live calls on.
                await _testDataUtility.WriteKCSTestDataProperty("PersonalizationService.LiveCall", _model.LiveCall.ToString());
                // Only the code is stored, so the choice round-trips through the Code lookup in
                // the constructor. No selection, or an item without a code, writes null.
                await _testDataUtility.WriteKCSTestDataProperty("PersonalizationService.UpdateAccountError", _model.UpdateAccountError?.Code);
                await _testDataUtility.WriteKCSTestDataProperty("PersonalizationService.CustomerProfileNumber", _model.CustomerProfileNumber);
                await _testDataUtility.WriteKCSTestDataProperty("PersonalizationService.MobilePhoneNumber", _model.MobilePhoneNumber);
                await _testDataUtility.WriteKCSTestDataProperty("PersonalizationService.TempPassword", _model.TempPassword);

                // Reports success whenever all five writes complete without throwing.
                return true;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }
        #endregion
    }
}
