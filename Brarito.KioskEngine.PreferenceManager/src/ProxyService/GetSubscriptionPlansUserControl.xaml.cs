/*
 * Edits the KCS test-data overrides for the GetSubscriptionPlans call: a LiveCall flag and two
 * STARZ subscription plan ids named Browse and MyBag. LoadValues first fills both combo boxes with
 * the STARZ plan ids that KCS returns. It then reads the three test-data properties through
 * TestDataUtility, whose results run the actions registered in the constructor to update the
 * model. SaveValues writes the model back under the same three keys using the utility that
 * LoadValues creates, so a load must happen before a save. A one-slot semaphore serializes loads
 * and saves.
 */
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using Brarito.Core;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.Subscriptions;
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;
using Brarito.KioskEngine.PreferenceManager.Controls;
using System.Linq;
using Brarito.Rental.Services.KioskClientService.Subscriptions;
using Brarito.Rental.Model.KioskClientService.Subscriptions;
using KioskClientServiceSubscriptions = Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.Subscriptions.KioskClientServiceSubscriptions;

namespace Brarito.KioskEngine.PreferenceManager.ProxyService
{
    [PreferencePage(Name = "Subscription Plans", Path = "Kiosk Client Service/Proxy Service/Subscription Plans", TreeOrder = 380)]
    public partial class GetSubscriptionPlansUserControl : UserControl, IPreferencePageHost
    {
        /// <summary>
        /// This stays null until the first LoadValues call creates it.
        /// </summary>
        private TestDataUtility _testDataUtility;
        private SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Each item pairs a test-data key with two delegates that set the matching model property.
        /// The list is filled once, in the constructor, and reused on every load.
        /// </summary>
        private List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();
        private ProxyServiceSubscriptionModel _model = new ProxyServiceSubscriptionModel();

        private class ProxyServiceSubscriptionModel : DependencyObject
        {
            public static readonly DependencyProperty LiveCallProperty =
                DependencyProperty.Register(nameof(LiveCall), typeof(bool), typeof(ProxyServiceSubscriptionModel), new FrameworkPropertyMetadata(true));
            public bool LiveCall
            {
                get => Dispatcher.Invoke(() => { return (bool)GetValue(LiveCallProperty); });
                set => Dispatcher.Invoke(() => { SetValue(LiveCallProperty, value); });
            }
            public static readonly DependencyProperty BrowseStarzSubscriptionPlanProperty =
                DependencyProperty.Register(nameof(BrowseStarzSubscriptionPlan), typeof(string), typeof(ProxyServiceSubscriptionModel), new FrameworkPropertyMetadata(null));
            public string BrowseStarzSubscriptionPlan
            {
                get => Dispatcher.Invoke(() => { return (string)GetValue(BrowseStarzSubscriptionPlanProperty); });
                set => Dispatcher.Invoke(() => { SetValue(BrowseStarzSubscriptionPlanProperty, value); });
            }
            public static readonly DependencyProperty MyBagStarzSubscriptionPlanProperty =
                DependencyProperty.Register(nameof(MyBagStarzSubscriptionPlan), typeof(string), typeof(ProxyServiceSubscriptionModel), new FrameworkPropertyMetadata(null));
            public string MyBagStarzSubscriptionPlan
            {
                get => Dispatcher.Invoke(() => { return (string)GetValue(MyBagStarzSubscriptionPlanProperty); });
                set => Dispatcher.Invoke(() => { SetValue(MyBagStarzSubscriptionPlanProperty, value); });
            }
            public static readonly DependencyProperty ErrorMessageProperty =
                DependencyProperty.Register(nameof(ErrorMessage), typeof(string), typeof(ProxyServiceSubscriptionModel), new FrameworkPropertyMetadata(null));
            public string ErrorMessage
            {
                get => Dispatcher.Invoke(() => { return (string)GetValue(ErrorMessageProperty); });
                set => Dispatcher.Invoke(() => { SetValue(ErrorMessageProperty, value); });
            }
        }

        public GetSubscriptionPlansUserControl()
        {
            InitializeComponent();
            // Add each test value that will be read
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("GetSubscriptionPlans.LiveCall",
                (result) =>
                    {
                        // A stored value that converts to true, or no stored value at all (null),
                        // gives true. Any other value, such as a stored false, gives false.
                        _model.LiveCall = (result.GetPropertyValue<bool?>() == true) || (result.PropertyValue == null);
                    },
                () =>
                    {
                        // The second delegate sets the same default as the property's registered
                        // metadata, which is true here and null for the two plan ids.
                        _model.LiveCall = true;
                    }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("GetSubscriptionPlans.BrowseStarzSubscriptionPlan",
                (result) =>
                    {
                        _model.BrowseStarzSubscriptionPlan = result.GetPropertyValue<string>();
                    },
                () =>
                    {
                        _model.BrowseStarzSubscriptionPlan = null;
                    }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("GetSubscriptionPlans.MyBagStarzSubscriptionPlan",
            (result) =>
                {
                    _model.MyBagStarzSubscriptionPlan = result.GetPropertyValue<string>();
                },
            () =>
                {
                    _model.MyBagStarzSubscriptionPlan = null;
                }));
        }

        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            // The semaphore prevents multiple queue of clicks, saving previous save/loads from running if multiple happen
            await semaphoreSlim.WaitAsync();
            try
            {
                _ = PreferencePageHeaderUserControl.SetStatusText("Saving...");
                // The keys must match the ones registered in the constructor exactly, or the
                // values read back will not reach the model. The bool is written in its ToString
                // form, either "True" or "False".
                await _testDataUtility.WriteKCSTestDataProperty("GetSubscriptionPlans.LiveCall", this._model.LiveCall.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("GetSubscriptionPlans.BrowseStarzSubscriptionPlan", this._model?.BrowseStarzSubscriptionPlan);
                await _testDataUtility.WriteKCSTestDataProperty("GetSubscriptionPlans.MyBagStarzSubscriptionPlan", this._model?.MyBagStarzSubscriptionPlan);
                return true;
            }
            finally
            {
                _ = semaphoreSlim.Release();
            }
        }

        private void InitializeTestDataUtility()
        {
            // CategoryName is passed along with every read and write, grouping these three
            // properties under one category.
            _testDataUtility = new TestDataUtility
            {
                CategoryName = "ProxyServiceSubscriptions"
            };

            // Setup a delegate for updating the error area
            _testDataUtility.UpdateUIErrorMessage = (errorMessage) =>
            {
                _ = PreferencePageHeaderUserControl.SetStatusText(errorMessage);
            };
        }

        public async void LoadValues(IPreferencePage preferencePage)
        {
            // The semaphore prevents multiple queue of clicks, saving previous save/loads from running if multiple happen
            await semaphoreSlim.WaitAsync();
            try
            {
                _ = PreferencePageHeaderUserControl.SetStatusText("Loading...");

                if (_testDataUtility == null)
                {
                    this.InitializeTestDataUtility();
                }

                // When the plans cannot be loaded, no test data is read and the DataContext is
                // left unchanged. The header then keeps the error set by
                // PopulateSubscriptionComboBoxes.
                if (await this.PopulateSubscriptionComboBoxes())
                {
                    // The flag is reset before each read, so the check below reflects only this
                    // load.
                    _testDataUtility.ReadDataSucceeded = false;
                    // The DataContext is assigned after the combo boxes hold the plan ids and
                    // before the stored values are applied to the model.
                    DataContext = _model;

                    await _testDataUtility.ReadKCSTestDataProperties(_testDataReadPropertyItems);
                    // The read fetches the stored values, and this call then runs each item's
                    // delegates to copy those values into the model. The order matters because
                    // processing relies on results that have already been read.
                    _testDataUtility.ProcessReadActions(_testDataReadPropertyItems);

                    // Only a successful read clears "Loading...". Otherwise the header keeps
                    // whatever text the utility or the earlier steps left there.
                    if (_testDataUtility.ReadDataSucceeded)
                    {
                        _ = PreferencePageHeaderUserControl.SetStatusText(null);
                    }
                }
            }
            finally
            {
                _ = semaphoreSlim.Release();
            }
        }

        private async Task<bool> PopulateSubscriptionComboBoxes()
        {
            bool result = false;
            // Clearing first keeps repeated loads from duplicating entries. The leading empty
            // string lets each box show a null or empty plan id as "no plan".
            BrowseSubscriptionPlanComboBox.Items.Clear();
            _ = BrowseSubscriptionPlanComboBox.Items.Add(string.Empty);

            MyBagSubscriptionPlanComboBox.Items.Clear();
            _ = MyBagSubscriptionPlanComboBox.Items.Add(string.Empty);

            var response = await KioskClientServiceSubscriptions.GetSubscriptionPlans();
            // A null response, or one without Success set to true, counts as failure.
            if (response?.Response?.Success == true)
            {
                result = true;
                // The successful response is wrapped in SubscriptionPlans so its products can be
                // enumerated through ISubscriptionPlans.
                ISubscriptionPlans subscriptionPlans = new SubscriptionPlans(response?.Response);
                if (subscriptionPlans?.SubscriptionProducts != null)
                {
                    // Only STARZ products are listed, and each id is added to both boxes, so the
                    // two boxes offer the same choices in the same order.
                    foreach (ISubscriptionProduct subscriptionProduct in subscriptionPlans.SubscriptionProducts.Where(x => x.SubscriptionType == SubscriptionType.STARZ))
                    {
                        _ = BrowseSubscriptionPlanComboBox.Items.Add(subscriptionProduct.SubscriptionId);
                        _ = MyBagSubscriptionPlanComboBox.Items.Add(subscriptionProduct.SubscriptionId);
                    }
                }
            }
            else
            {
                // When the whole response is null, StatusCode interpolates as empty, and the
                // message ends with "StatusCode=".
                _ = PreferencePageHeaderUserControl.SetStatusText($"Error - unable to load Subscription data from KCS. StatusCode={response?.StatusCode}");
            }

            return result;
        }
    }
}
