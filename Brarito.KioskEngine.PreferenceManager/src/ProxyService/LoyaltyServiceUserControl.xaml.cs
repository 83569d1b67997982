/*
 * Builds a preference page for test settings of a loyalty service proxy: whether calls go live,
 * whether accrual and redemption succeed, which error code to return, default point values, and
 * per-product points for the items of a test shopping cart. Each setting is a named test-data
 * property. The constructor registers a read handler and a default handler for each one, and
 * LoadValues hands that list to a TestDataUtility, which reads the values and applies them to a
 * private dependency-object model bound as DataContext. SaveValues writes the model back property
 * by property, with the cart rows stored as one JSON string. A semaphore keeps one load or save
 * running at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.ShoppingCart;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using Brarito.Rental.Model.Loyalty;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Threading;

namespace Brarito.KioskEngine.PreferenceManager.ProxyService
{
    /// <summary>
    /// Interaction logic for LoyaltyServiceUserControl.xaml
    /// </summary>
    [PreferencePage(Name = "Loyalty Service", Path = @"Kiosk Client Service/Proxy Service/Loyalty Service", TreeOrder = 340)]
    public partial class LoyaltyServiceUserControl : IPreferencePageHost
    {
        /// <summary>
        /// A count of one lets only one LoadValues or SaveValues run at a time, so a save cannot
        /// interleave with a load that is still filling the model.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        public LoyaltyServiceUserControl()
        {
            InitializeComponent();

            // Each item pairs a test-data key with readFromKCS, which gets the read result, and
            // defaultAction, which sets the fallback. The utility decides which of the two runs.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("LoyaltyService.LiveCall", readFromKCS: result =>
                {
                    // Only a value that is not true makes this false. For example "False" gives
                    // false, and a null (missing) value gives true.
                    _model.LiveCall = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
                },
                defaultAction: () =>
                {
                    _model.LiveCall = true;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("LoyaltyService.SimulateAccrualSuccess", readFromKCS: result =>
                {
                    _model.SimulateAccrualSuccess = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
                },
                defaultAction: () =>
                {
                    _model.SimulateAccrualSuccess = true;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("LoyaltyService.AccrualError",
                readFromKCS: result =>
                {
                    // The stored code is matched against each item's Code. A code that matches no
                    // entry falls back to the StatusOk item. This needs _accrualErrorItems filled
                    // first, which LoadValues does by calling PopulateComboBoxes before the read.
                    _model.AccrualError = _accrualErrorItems.FirstOrDefault(x => x.Code == result.GetPropertyValue<string>()) ?? DefaultAccrualErrorItem;
                },
                defaultAction: () =>
                {
                    _model.AccrualError = DefaultAccrualErrorItem;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("LoyaltyService.SimulateRedemptionSuccess", readFromKCS: result =>
                {
                    _model.SimulateRedemptionSuccess = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
                },
                defaultAction: () =>
                {
                    _model.SimulateRedemptionSuccess = true;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("LoyaltyService.RedemptionError",
                readFromKCS: result =>
                {
                    // Same lookup as for the accrual error. An unknown code falls back to the
                    // redemption StatusOk item.
                    _model.RedemptionError = _redemptionErrorItems.FirstOrDefault(x => x.Code == result.GetPropertyValue<string>()) ?? DefaultRedemptionErrorItem;
                },
                defaultAction: () =>
                {
                    _model.RedemptionError = DefaultRedemptionErrorItem;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("LoyaltyService.DefaultAccrualValue", readFromKCS: result =>
                {
                    // A null read value becomes 1000.
                    _model.DefaultAccrualValue = result.GetPropertyValue<int?>() ?? 1000;
                },
                defaultAction: () =>
                {
                    _model.DefaultAccrualValue = 1000;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("LoyaltyService.DefaultRedemptionValue", readFromKCS: result =>
                {
                    // A null read value becomes 1000 here.
                    _model.DefaultRedemptionValue = result.GetPropertyValue<int?>() ?? 1000;
                },
                defaultAction: () =>
                {
                    // The default action sets 2000, the same value as the registered default of
                    // DefaultRedemptionValueProperty.
                    _model.DefaultRedemptionValue = 2000;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("LoyaltyService.ShoppingCartItems", readFromKCS: async result =>
                {
                    // PopulateItemModels reads _model.DefaultAccrualValue and
                    // DefaultRedemptionValue as they stand when it runs. Rows without saved points
                    // therefore depend on those two values already being set.
                    await PopulateItemModels(result);
                },
                defaultAction: () =>
                {
                    _model.ItemModels = new ObservableCollection<LoyaltyTestAccrualRedemptionModel>();
                }));
        }

        /// <summary>
        /// Builds one row per item from the test shopping cart. Saved points are taken from the
        /// JSON list by ProductId, and any product without a saved entry gets the current default
        /// values. Saved entries for products no longer in the cart are dropped. For example, with
        /// saved [{ProductId 7, AccrualPoints 50, RedemptionPoints 20}], cart products 7 and 9, and
        /// defaults 1000 and 2000, product 7 gets 50/20 and product 9 gets 1000/2000.
        /// </summary>
        private async Task PopulateItemModels(ReadTestDataValueResult result)
        {
            var itemModels = new ObservableCollection<LoyaltyTestAccrualRedemptionModel>();
            var savedLoyaltyTestAccrualRedemptions = new List<LoyaltyTestAccrualRedemption>();

            var json = result.GetPropertyValue<string>();
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    // The JSON text "null" deserializes to null, which the ?. operator below
                    // handles. Malformed JSON is swallowed, so the rows fall back to the defaults.
                    savedLoyaltyTestAccrualRedemptions = JsonConvert.DeserializeObject<List<LoyaltyTestAccrualRedemption>>(json);
                }
                catch
                {
                    // ignore
                }
            }

            var shoppingCartItems = await KioskEngineApiShoppingCartClient.GetLoyaltyTestShoppingCartItems();
            // When no cart items come back, ItemModels becomes an empty collection rather than
            // null.
            if (shoppingCartItems != null)
            {
                var defaultAccrualValue = _model.DefaultAccrualValue ?? 1000;
                var defaultRedemptionValue = _model.DefaultRedemptionValue ?? 1000;

                foreach (var shoppingCartItem in shoppingCartItems)
                {
                    var loyaltyTestAccrualRedemptionModel = new LoyaltyTestAccrualRedemptionModel
                    {
                        ProductId = shoppingCartItem.ProductId,
                        Name = shoppingCartItem.Name
                    };
                    // If the saved list has duplicate ProductIds, the first one wins.
                    var loyaltyTestAccrualRedemption = savedLoyaltyTestAccrualRedemptions?.FirstOrDefault(x => x.ProductId == loyaltyTestAccrualRedemptionModel.ProductId);
                    loyaltyTestAccrualRedemptionModel.AccrualPoints = loyaltyTestAccrualRedemption?.AccrualPoints ?? defaultAccrualValue;
                    loyaltyTestAccrualRedemptionModel.RedemptionPoints = loyaltyTestAccrualRedemption?.RedemptionPoints ?? defaultRedemptionValue;
                    itemModels.Add(loyaltyTestAccrualRedemptionModel);
                }
            }

            // This setter goes through Dispatcher.Invoke, so assigning here after an await still
            // updates the model on its own thread.
            _model.ItemModels = itemModels;
        }

        /// <summary>
        /// Computed on every access. It looks for the item whose Code equals the name of the
        /// StatusOk member, and returns null when the list is empty or nothing matches.
        /// </summary>
        private AccrualErrorItem DefaultAccrualErrorItem => _accrualErrorItems.FirstOrDefault(x => x.Code == EstimateAccrualErrors.StatusOk.ToString());
        private RedemptionErrorItem DefaultRedemptionErrorItem => _redemptionErrorItems.FirstOrDefault(x => x.Code == EstimateRedemptionErrors.StatusOk.ToString());

        /// <summary>
        /// Fills the two lists and their combo boxes from the enum members, only on the first call.
        /// Because the guard stops later calls, items are never added twice. It always returns
        /// true.
        /// </summary>
        private bool PopulateComboBoxes()
        {
            if (_accrualErrorItems.Count > 0 || _redemptionErrorItems.Count > 0)
            {
                return true;
            }

            foreach (var value in Enum.GetValues(typeof(EstimateAccrualErrors)))
            {
                var enumType = typeof(EstimateAccrualErrors);
                // GetMember is looked up by member name. Each member's ResponseCodeAttribute
                // supplies the code.
                var attributeArray = enumType.GetMember(value.ToString()).First(m => m.DeclaringType == enumType).GetCustomAttributes(typeof(ResponseCodeAttribute), false);
                var valueString = value.ToString();
                // A member without the attribute gets a null Code. Such an item is chosen in the
                // read handlers only when the stored code is also null.
                var valueCode = attributeArray.Count() > 0 ? (attributeArray[0] as ResponseCodeAttribute)?.Name : null;
                var errorItem = new AccrualErrorItem { Code = valueCode, ResponseName = valueString };
                _accrualErrorItems.Add(errorItem);
                // The same instance goes into the list and the combo box. The model's selected
                // item can then be matched by reference against the combo box items.
                AccrualErrorComboBox.Items.Add(errorItem);
            }

            foreach (var value in Enum.GetValues(typeof(EstimateRedemptionErrors)))
            {
                var enumType = typeof(EstimateRedemptionErrors);
                var attributeArray = enumType.GetMember(value.ToString()).First(m => m.DeclaringType == enumType).GetCustomAttributes(typeof(ResponseCodeAttribute), false);
                var valueString = value.ToString();
                var valueCode = attributeArray.Count() > 0 ? (attributeArray[0] as ResponseCodeAttribute)?.Name : null;
                var errorItem = new RedemptionErrorItem { Code = valueCode, ResponseName = valueString };
                _redemptionErrorItems.Add(errorItem);
                RedemptionErrorComboBox.Items.Add(errorItem);
            }

            return true;
        }

        #region IPreferencePageHost

        /// <summary>
        /// Created lazily in LoadValues. SaveValues dereferences it, so a load must happen before
        /// any save.
        /// </summary>
        private TestDataUtility _testDataUtility;

        /// <summary>
        /// Filled once in the constructor and passed to the utility on every load.
        /// </summary>
        private readonly List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();

        private readonly List<AccrualErrorItem> _accrualErrorItems = new List<AccrualErrorItem>();

        private readonly List<RedemptionErrorItem> _redemptionErrorItems = new List<RedemptionErrorItem>();

        /// <summary>
        /// A single instance for the control's lifetime. It becomes the DataContext on load, and
        /// every handler writes into it.
        /// </summary>
        private readonly ProxyServiceLoyaltyServiceModel _model = new ProxyServiceLoyaltyServiceModel();

        private void InitializeTestDataUtility()
        {
            // CategoryName groups these keys for the utility. UpdateUIErrorMessage sends utility
            // errors to the page header.
            _testDataUtility = new TestDataUtility
            {
                CategoryName = "ProxyServiceLoyalytService",
                UpdateUIErrorMessage = errorMessage =>
                {
                    PreferencePageHeaderUserControl.SetStatusText(errorMessage);
                }
            };
        }

        /// <summary>
        /// async void, so callers cannot await completion. The semaphore still keeps a following
        /// SaveValues from starting until this finishes.
        /// </summary>
        public async void LoadValues(IPreferencePage preferencePage)
        {
            await semaphoreSlim.WaitAsync();

            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Loading...");

                if (_testDataUtility == null)
                {
                    InitializeTestDataUtility();
                }

                // The combo box lists must exist before the read handlers run, because the error
                // lookups search them.
                if (PopulateComboBoxes())
                {
                    // Reset before reading, so only this load's outcome decides whether
                    // "Loading..." is cleared.
                    _testDataUtility.ReadDataSucceeded = false;
                    // Set before the read, so bindings pick up the values as the handlers assign
                    // them.
                    this.DataContext = _model;
                    await _testDataUtility.ReadKCSTestDataProperties(_testDataReadPropertyItems);
                    _testDataUtility.ProcessReadActions(_testDataReadPropertyItems);

                    // On failure the status is not cleared here. The last text set, "Loading..."
                    // or an error from UpdateUIErrorMessage, stays shown.
                    if (_testDataUtility.ReadDataSucceeded)
                    {
                        PreferencePageHeaderUserControl.SetStatusText(null);
                    }
                }
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Writes each setting as a string in a fixed order and returns true once all eight writes
        /// have completed. The "Saving..." status is not cleared here.
        /// </summary>
        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            await semaphoreSlim.WaitAsync();

            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Saving...");

                // bool.ToString gives "True" or "False".
                await _testDataUtility.WriteKCSTestDataProperty("LoyaltyService.LiveCall", _model.LiveCall.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("LoyaltyService.SimulateAccrualSuccess", _model.SimulateAccrualSuccess.ToString());
                // AccrualError and RedemptionError are dereferenced for their Code, so they must
                // already be set, as the read handlers and default actions do.
                await _testDataUtility.WriteKCSTestDataProperty("LoyaltyService.AccrualError", _model.AccrualError.Code);
                await _testDataUtility.WriteKCSTestDataProperty("LoyaltyService.SimulateRedemptionSuccess", _model.SimulateRedemptionSuccess.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("LoyaltyService.RedemptionError", _model.RedemptionError.Code);
                // A null int? converts to an empty string.
                await _testDataUtility.WriteKCSTestDataProperty("LoyaltyService.DefaultAccrualValue", _model.DefaultAccrualValue.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("LoyaltyService.DefaultRedemptionValue", _model.DefaultRedemptionValue.ToString());
                // Serialized as a list of LoyaltyTestAccrualRedemption objects, the same shape
                // PopulateItemModels deserializes. With no rows, null is written.
                await _testDataUtility.WriteKCSTestDataProperty("LoyaltyService.ShoppingCartItems", GetJsonLoyaltyTestAccrualRedemptions());

                return true;
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Returns null rather than "[]" when there are no rows.
        /// </summary>
        private string GetJsonLoyaltyTestAccrualRedemptions()
        {
            string jsonString = null;
            var loyaltyTestAccrualRedemptions = GetLoyaltyTestAccrualRedemptions();
            if (loyaltyTestAccrualRedemptions != null)
            {
                jsonString = JsonConvert.SerializeObject(loyaltyTestAccrualRedemptions);
            }

            return jsonString;
        }

        /// <summary>
        /// Copies each row into a plain object so the JSON holds only these four values. Returns
        /// null when ItemModels is null or empty.
        /// </summary>
        private List<LoyaltyTestAccrualRedemption> GetLoyaltyTestAccrualRedemptions()
        {
            List<LoyaltyTestAccrualRedemption> loyaltyTestAccrualRedemptions = null;
            if (_model?.ItemModels?.Any() == true)
            {
                loyaltyTestAccrualRedemptions = new List<LoyaltyTestAccrualRedemption>();
                foreach (var viewItem in _model.ItemModels)
                {
                    loyaltyTestAccrualRedemptions.Add(new LoyaltyTestAccrualRedemption
                    {
                        ProductId = viewItem.ProductId,
                        Name = viewItem.Name,
                        AccrualPoints = viewItem.AccrualPoints,
                        RedemptionPoints = viewItem.RedemptionPoints
                    });
                }
            }

            return loyaltyTestAccrualRedemptions;
        }

        #endregion

        #region ProxyServiceLoyaltyData

        /// <summary>
        /// Derives from DependencyObject so bindings see changes through dependency properties.
        /// Every accessor runs through Dispatcher.Invoke, so reads and writes from await
        /// continuations or other threads happen on the object's owning thread.
        /// </summary>
        private class ProxyServiceLoyaltyServiceModel : DependencyObject
        {
            /// <summary>
            /// Each registered default matches the fallback used in the constructor: true for the
            /// flags, null for the error items, and 1000 and 2000 for the two default values.
            /// </summary>
            public static readonly DependencyProperty LiveCallProperty = DependencyProperty.Register(nameof(LiveCall), typeof(bool), typeof(ProxyServiceLoyaltyServiceModel), new FrameworkPropertyMetadata(true));
            public bool LiveCall
            {
                get => Dispatcher.Invoke(() => (bool)GetValue(LiveCallProperty));
                set => Dispatcher.Invoke(() => SetValue(LiveCallProperty, value));
            }

            public static readonly DependencyProperty SimulateAccrualSuccessProperty = DependencyProperty.Register(nameof(SimulateAccrualSuccess), typeof(bool), typeof(ProxyServiceLoyaltyServiceModel), new FrameworkPropertyMetadata(true));
            public bool SimulateAccrualSuccess
            {
                get => Dispatcher.Invoke(() => (bool)GetValue(SimulateAccrualSuccessProperty));
                set => Dispatcher.Invoke(() => SetValue(SimulateAccrualSuccessProperty, value));
            }

            public static readonly DependencyProperty SimulateRedemptionSuccessProperty = DependencyProperty.Register(nameof(SimulateRedemptionSuccess), typeof(bool), typeof(ProxyServiceLoyaltyServiceModel), new FrameworkPropertyMetadata(true));
            public bool SimulateRedemptionSuccess
            {
                get => Dispatcher.Invoke(() => (bool)GetValue(SimulateRedemptionSuccessProperty));
                set => Dispatcher.Invoke(() => SetValue(SimulateRedemptionSuccessProperty, value));
            }

            public static readonly DependencyProperty AccrualErrorProperty = DependencyProperty.Register(nameof(AccrualError), typeof(AccrualErrorItem), typeof(ProxyServiceLoyaltyServiceModel), new FrameworkPropertyMetadata(null));
            public AccrualErrorItem AccrualError
            {
                get => Dispatcher.Invoke(() => (AccrualErrorItem)GetValue(AccrualErrorProperty));
                set => Dispatcher.Invoke(() => SetValue(AccrualErrorProperty, value));
            }

            public static readonly DependencyProperty RedemptionErrorProperty = DependencyProperty.Register(nameof(RedemptionError), typeof(RedemptionErrorItem), typeof(ProxyServiceLoyaltyServiceModel), new FrameworkPropertyMetadata(null));
            public RedemptionErrorItem RedemptionError
            {
                get => Dispatcher.Invoke(() => (RedemptionErrorItem)GetValue(RedemptionErrorProperty));
                set => Dispatcher.Invoke(() => SetValue(RedemptionErrorProperty, value));
            }

            /// <summary>
            /// The default is the boxed int 1000, a valid value for a property typed int?.
            /// </summary>
            public static readonly DependencyProperty DefaultAccrualValueProperty = DependencyProperty.Register(nameof(DefaultAccrualValue), typeof(int?), typeof(ProxyServiceLoyaltyServiceModel), new FrameworkPropertyMetadata(1000));
            public int? DefaultAccrualValue
            {
                get => Dispatcher.Invoke(() => (int?)GetValue(DefaultAccrualValueProperty));
                set => Dispatcher.Invoke(() => SetValue(DefaultAccrualValueProperty, value));
            }

            public static readonly DependencyProperty DefaultRedemptionValueProperty = DependencyProperty.Register(nameof(DefaultRedemptionValue), typeof(int?), typeof(ProxyServiceLoyaltyServiceModel), new FrameworkPropertyMetadata(2000));
            public int? DefaultRedemptionValue
            {
                get => Dispatcher.Invoke(() => (int?)GetValue(DefaultRedemptionValueProperty));
                set => Dispatcher.Invoke(() => SetValue(DefaultRedemptionValueProperty, value));
            }

            public static readonly DependencyProperty ItemModelsProperty = DependencyProperty.Register(nameof(ItemModels), typeof(ObservableCollection<LoyaltyTestAccrualRedemptionModel>), typeof(ProxyServiceLoyaltyServiceModel), new FrameworkPropertyMetadata(null));
            public ObservableCollection<LoyaltyTestAccrualRedemptionModel> ItemModels
            {
                get => Dispatcher.Invoke(() => (ObservableCollection<LoyaltyTestAccrualRedemptionModel>)GetValue(ItemModelsProperty));
                set => Dispatcher.Invoke(() => SetValue(ItemModelsProperty, value));
            }
        }

        /// <summary>
        /// One cart row, bound per product. Its accessors use Dispatcher.Invoke the same way the
        /// page model does.
        /// </summary>
        public class LoyaltyTestAccrualRedemptionModel : DependencyObject
        {
            /// <summary>
            /// The default is written 0L because a dependency property of type long needs a long
            /// default value; an int would be rejected at registration.
            /// </summary>
            public static readonly DependencyProperty ProductIdProperty = DependencyProperty.Register(nameof(ProductId), typeof(long), typeof(LoyaltyTestAccrualRedemptionModel), new FrameworkPropertyMetadata(0L));
            public long ProductId
            {
                get => Dispatcher.Invoke(() => (long)GetValue(ProductIdProperty));
                set => Dispatcher.Invoke(() => SetValue(ProductIdProperty, value));
            }

            public static readonly DependencyProperty NameProperty = DependencyProperty.Register(nameof(Name), typeof(string), typeof(LoyaltyTestAccrualRedemptionModel), new FrameworkPropertyMetadata(null));
            public string Name
            {
                get => Dispatcher.Invoke(() => (string)GetValue(NameProperty));
                set => Dispatcher.Invoke(() => SetValue(NameProperty, value));
            }

            public static readonly DependencyProperty AccrualPointsProperty = DependencyProperty.Register(nameof(AccrualPoints), typeof(int), typeof(LoyaltyTestAccrualRedemptionModel), new FrameworkPropertyMetadata(0));
            public int AccrualPoints
            {
                get => Dispatcher.Invoke(() => (int)GetValue(AccrualPointsProperty));
                set => Dispatcher.Invoke(() => SetValue(AccrualPointsProperty, value));
            }

            public static readonly DependencyProperty RedemptionPointsProperty = DependencyProperty.Register(nameof(RedemptionPoints), typeof(int), typeof(LoyaltyTestAccrualRedemptionModel), new FrameworkPropertyMetadata(0));
            public int RedemptionPoints
            {
                get => Dispatcher.Invoke(() => (int)GetValue(RedemptionPointsProperty));
                set => Dispatcher.Invoke(() => SetValue(RedemptionPointsProperty, value));
            }
        }

        #endregion ProxyServiceLoyaltyData

        #region LoyaltyTestAccrualRedemption

        /// <summary>
        /// The JSON shape of the LoyaltyService.ShoppingCartItems property. Newtonsoft maps these
        /// public properties by name in both directions.
        /// </summary>
        public class LoyaltyTestAccrualRedemption
        {
            public long ProductId { get; set; }
            public string Name { get; set; }
            public int AccrualPoints { get; set; }
            public int RedemptionPoints { get; set; }
        }

        #endregion LoyaltyTestAccrualRedemption

        #region AccrualErrorItem

        public class AccrualErrorItem
        {
            public string Code { get; set; }
            public string ResponseName { get; set; }

            /// <summary>
            /// This gives the text shown when the combo box displays the item itself. ResponseName
            /// "StatusOk" with a null Code gives "StatusOk " with a trailing space.
            /// </summary>
            public override string ToString()
            {
                return $"{ResponseName} {Code}";
            }
        }

        #endregion AccrualErrorItem

        #region RedemptionErrorItem

        public class RedemptionErrorItem
        {
            public string Code { get; set; }
            public string ResponseName { get; set; }

            /// <summary>
            /// Same format as AccrualErrorItem: the response name, a space, then the code.
            /// </summary>
            public override string ToString()
            {
                return $"{ResponseName} {Code}";
            }
        }

        #endregion RedemptionErrorItem
    }
}
