/*
 * Shows a set of login-result test values as a preference page, where the user can edit them and
 * write them back. Each value is stored under a "Login.*" key through TestDataUtility and shown
 * through a dependency-object model that is bound as the page's DataContext. The constructor pairs
 * each key with two delegates: one converts the read text into a model property, the other sets
 * that property's default. LoadValues fills the two combo boxes once, reads the keys and hands the
 * same list on to ProcessReadActions. SaveValues writes the model back as strings, key by key.
 * Both methods hold one semaphore, so a load and a save never overlap, and a save needs an earlier
 * load to have created the utility.
 */
using Brarito.KioskEngine.ComponentModel.KioskServices;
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
    [PreferencePage(Name = "General", Path = "Kiosk Client Service/Proxy Service/Login Results/General", TreeOrder = 330)]
    public partial class LoginResultsGeneralUserControl : UserControl, IPreferencePageHost
    {
        #region Classes

        /// <summary>
        /// Holds the values the page binds to. Each CLR wrapper runs GetValue or SetValue through
        /// Dispatcher.Invoke, because a DependencyObject may only be touched on the thread that
        /// created it. This lets the test-data delegates and SaveValues read and write the model
        /// from whatever thread they run on. Dispatcher.Invoke blocks the caller until the
        /// dispatcher thread has run the delegate, and runs it inline when the caller is already on
        /// that thread.
        /// </summary>
        public class ProxyServiceLoginResultsModel : DependencyObject
        {
            #region Dependency Properties

            public static readonly DependencyProperty ErrorMessageProperty =
                DependencyProperty.Register("ErrorMessage", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            /// <summary>
            /// Registered default is false, but the load delegates for Login.LiveCall set true for
            /// a null stored value and in their default case, so false shows only until a load or
            /// when a non-true value is read.
            /// </summary>
            public static readonly DependencyProperty LiveCallProperty =
                DependencyProperty.Register("LiveCall", typeof(bool), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(false));
            public static readonly DependencyProperty LoginResponseErrorProperty =
                DependencyProperty.Register("LoginResponseError", typeof(LoginResponseErrorItem), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty CustomerProfileNumberProperty =
                DependencyProperty.Register("CustomerProfileNumber", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty FirstNameProperty =
                DependencyProperty.Register("FirstName", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty LoginEmailProperty =
                DependencyProperty.Register("LoginEmail", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty MobilePhoneNumberProperty =
                DependencyProperty.Register("MobilePhoneNumber", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            /// <summary>
            /// Registered as a string with default "0". The load path parses the stored text to an
            /// int and stores that int's text, so after a load "42" stays "42" and unparsable text
            /// becomes "0".
            /// </summary>
            public static readonly DependencyProperty LoyaltyPointBalanceProperty =
                DependencyProperty.Register("LoyaltyPointBalance", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata("0"));
            /// <summary>
            /// Starts at Basic, the same tier the Login.LoyaltyTier default delegate assigns.
            /// </summary>
            public static readonly DependencyProperty LoyaltyTierProperty =
                DependencyProperty.Register("LoyaltyTier", typeof(LoyaltyTiers), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(LoyaltyTiers.Basic));
            public static readonly DependencyProperty LoyaltyTierCounterProperty =
                DependencyProperty.Register("LoyaltyTierCounter", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty LoyaltySystemOnlineProperty =
                DependencyProperty.Register("LoyaltySystemOnline", typeof(bool), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(false));
            public static readonly DependencyProperty LoyaltyIsEnrolledProperty =
                DependencyProperty.Register("LoyaltyIsEnrolled", typeof(bool), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(false));
            public static readonly DependencyProperty PointsExpiringProperty =
                DependencyProperty.Register("PointsExpiring", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            /// <summary>
            /// Nullable, so a stored date that is missing or cannot be parsed shows as no date
            /// instead of a placeholder DateTime.
            /// </summary>
            public static readonly DependencyProperty PointsExpirationDateProperty =
                DependencyProperty.Register("PointsExpirationDate", typeof(DateTime?), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty PromptForPerksProperty =
                DependencyProperty.Register("PromptForPerks", typeof(bool), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(false));
            public static readonly DependencyProperty PromptForEarlyIdProperty =
                DependencyProperty.Register("PromptForEarlyId", typeof(bool), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(false));
            public static readonly DependencyProperty BraritoPlusFree1NightRentalAvailableProperty =
                DependencyProperty.Register("BraritoPlusFree1NightRentalAvailable", typeof(bool), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(false));
            public static readonly DependencyProperty TextClubEnabledProperty =
                DependencyProperty.Register("TextClubEnabled", typeof(bool), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(false));
            /// <summary>
            /// Unlike the string-backed counters above, this one is an int, so the model never
            /// holds unparsed text for it.
            /// </summary>
            public static readonly DependencyProperty NumberOfSampleStoredPromosProperty =
                DependencyProperty.Register("NumberOfSampleStoredPromos", typeof(int), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(0));
            public static readonly DependencyProperty BraritoPlusSubscriptionTierProperty =
                DependencyProperty.Register("BraritoPlusSubscriptionTier", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty BraritoPlusSubscriptionStatusProperty =
                DependencyProperty.Register("BraritoPlusSubscriptionStatus", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty BraritoPlusSubscriptionPlanIdProperty =
                DependencyProperty.Register("BraritoPlusSubscriptionPlanId", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty BraritoPlusSubscriptionEndDateProperty =
                DependencyProperty.Register("BraritoPlusSubscriptionEndDate", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty BraritoPlusSubscriptionCampaignIdProperty =
                DependencyProperty.Register("BraritoPlusSubscriptionCampaign", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty EligibleSubscriptionPlanIdsProperty =
                DependencyProperty.Register("EligibleSubscriptionPlanIds", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty TivoQueryIdProperty =
                DependencyProperty.Register("TivoQueryId", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty OfferCodeProperty =
                DependencyProperty.Register("OfferCode", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty ProductGroupIdsCheckedProperty =
                DependencyProperty.Register("ProductGroupIdsChecked", typeof(bool), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(false));
            public static readonly DependencyProperty TitleIdsCheckedProperty =
                DependencyProperty.Register("TitleIdsChecked", typeof(bool), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(true));
            public static readonly DependencyProperty RecommendedTitleTypeIdProperty =
                DependencyProperty.Register("RecommendedTitleTypeId", typeof(RecommendedTitlesIdType), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(RecommendedTitlesIdType.TitleIds));
            public static readonly DependencyProperty IdsProperty =
                DependencyProperty.Register("Ids", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));
            public static readonly DependencyProperty TagsProperty =
                DependencyProperty.Register("Tags", typeof(string), typeof(ProxyServiceLoginResultsModel), new FrameworkPropertyMetadata(null));

            public bool LiveCall
            {
                get
                {
                    // Dispatcher.Invoke with a Func returns the delegate's result, so the value
                    // read on the dispatcher thread is handed back to a caller on any thread.
                    return Dispatcher.Invoke(() => { return (bool)GetValue(LiveCallProperty); });
                }

                set
                {
                    // SetValue raises the change notification that bound controls follow; running
                    // it through the dispatcher keeps that notification on the model's own thread.
                    Dispatcher.Invoke(() => { SetValue(LiveCallProperty, value); });
                }
            }

            public bool PromptForPerks
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (bool)GetValue(PromptForPerksProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(PromptForPerksProperty, value); });
                }
            }

            public bool BraritoPlusFree1NightRentalAvailable
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (bool)GetValue(BraritoPlusFree1NightRentalAvailableProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(BraritoPlusFree1NightRentalAvailableProperty, value); });
                }
            }

            public bool PromptForEarlyId
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (bool)GetValue(PromptForEarlyIdProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(PromptForEarlyIdProperty, value); });
                }
            }

            public bool TextClubEnabled
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (bool)GetValue(TextClubEnabledProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(TextClubEnabledProperty, value); });
                }
            }

            public int NumberOfSampleStoredPromos
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (int)GetValue(NumberOfSampleStoredPromosProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(NumberOfSampleStoredPromosProperty, value); });
                }
            }

            public string BraritoPlusSubscriptionTier
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(BraritoPlusSubscriptionTierProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(BraritoPlusSubscriptionTierProperty, value); });
                }
            }

            public string BraritoPlusSubscriptionPlanId
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(BraritoPlusSubscriptionPlanIdProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(BraritoPlusSubscriptionPlanIdProperty, value); });
                }
            }

            public string BraritoPlusSubscriptionEndDate
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(BraritoPlusSubscriptionEndDateProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(BraritoPlusSubscriptionEndDateProperty, value); });
                }
            }

            public string BraritoPlusSubscriptionStatus
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(BraritoPlusSubscriptionStatusProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(BraritoPlusSubscriptionStatusProperty, value); });
                }
            }

            public string BraritoPlusSubscriptionCampaignId
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(BraritoPlusSubscriptionCampaignIdProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(BraritoPlusSubscriptionCampaignIdProperty, value); });
                }
            }

            public string EligibleSubscriptionPlanIds
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(EligibleSubscriptionPlanIdsProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(EligibleSubscriptionPlanIdsProperty, value); });
                }
            }

            /// <summary>
            /// Assigned only from _responseItems or the captured fallback item, so a non-null value
            /// is the same instance that PopulateComboBoxes also added to
            /// LoginResponseErrorComboBox.
            /// </summary>
            public LoginResponseErrorItem LoginResponseError
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (LoginResponseErrorItem)GetValue(LoginResponseErrorProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(LoginResponseErrorProperty, value); });
                }
            }

            public string FirstName
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(FirstNameProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(FirstNameProperty, value); });
                }
            }

            public string CustomerProfileNumber
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(CustomerProfileNumberProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(CustomerProfileNumberProperty, value); });
                }
            }

            public string LoginEmail
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(LoginEmailProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(LoginEmailProperty, value); });
                }
            }

            public string MobilePhoneNumber
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(MobilePhoneNumberProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(MobilePhoneNumberProperty, value); });
                }
            }

            public string LoyaltyPointBalance
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(LoyaltyPointBalanceProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(LoyaltyPointBalanceProperty, value); });
                }
            }

            /// <summary>
            /// LoyaltyTierComboBox is filled with values of this same LoyaltyTiers type, so its
            /// entries and this property need no conversion between them.
            /// </summary>
            public LoyaltyTiers LoyaltyTier
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (LoyaltyTiers)GetValue(LoyaltyTierProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(LoyaltyTierProperty, value); });
                }
            }

            public string LoyaltyTierCounter
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(LoyaltyTierCounterProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(LoyaltyTierCounterProperty, value); });
                }
            }

            public bool LoyaltyIsEnrolled
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (bool)GetValue(LoyaltyIsEnrolledProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(LoyaltyIsEnrolledProperty, value); });
                }
            }

            public bool LoyaltySystemOnline
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (bool)GetValue(LoyaltySystemOnlineProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(LoyaltySystemOnlineProperty, value); });
                }
            }

            public string PointsExpiring
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(PointsExpiringProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(PointsExpiringProperty, value); });
                }
            }

            /// <summary>
            /// GetValue returns either a boxed DateTime or null, and the cast to DateTime? accepts
            /// both.
            /// </summary>
            public DateTime? PointsExpirationDate
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (DateTime?)GetValue(PointsExpirationDateProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(PointsExpirationDateProperty, value); });
                }
            }

            public string TivoQueryId
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(TivoQueryIdProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(TivoQueryIdProperty, value); });
                }
            }

            public string OfferCode
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(OfferCodeProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(OfferCodeProperty, value); });
                }
            }

            public bool ProductGroupIdsChecked
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (bool)GetValue(ProductGroupIdsCheckedProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(ProductGroupIdsCheckedProperty, value); });
                }
            }

            public bool TitleIdsChecked
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (bool)GetValue(TitleIdsCheckedProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(TitleIdsCheckedProperty, value); });
                }
            }

            public RecommendedTitlesIdType RecommendedTitleTypeId
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (RecommendedTitlesIdType)GetValue(RecommendedTitleTypeIdProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(RecommendedTitleTypeIdProperty, value); });
                }
            }

            public string Ids
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(IdsProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(IdsProperty, value); });
                }
            }

            public string Tags
            {
                get
                {
                    return Dispatcher.Invoke(() => { return (string)GetValue(TagsProperty); });
                }

                set
                {
                    Dispatcher.Invoke(() => { SetValue(TagsProperty, value); });
                }
            }

            #endregion
        }

        /// <summary>
        /// Pairs an enum member's name with the response code taken from its ResponseCodeAttribute.
        /// Code is null when the member has no such attribute. PopulateComboBoxes builds each
        /// instance once and puts it in both _responseItems and the combo box.
        /// </summary>
        public class LoginResponseErrorItem
        {
            public string Code { get; set; }

            public string ResponseName { get; set; }

            /// <summary>
            /// Supplies the combo box text: ResponseName "Name" with Code "123" shows "Name 123". A
            /// null Code concatenates as empty, which gives "Name " with a trailing space.
            /// </summary>
            public override string ToString()
            {
                return ResponseName + " " + Code;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Created on the thread that constructs the control, which makes that thread's dispatcher
        /// the one every wrapper invokes on. LoadValues sets it as DataContext, and the read
        /// delegates and SaveValues all go through this one instance.
        /// </summary>
        private ProxyServiceLoginResultsModel _model = new ProxyServiceLoginResultsModel();
        /// <summary>
        /// Created lazily by the first LoadValues and reused afterwards. SaveValues relies on it
        /// already existing.
        /// </summary>
        private TestDataUtility _testDataUtility;
        /// <summary>
        /// Key-to-model mappings built once in the constructor. Every load passes this same list to
        /// the read and then to ProcessReadActions.
        /// </summary>
        private List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();
        /// <summary>
        /// Error items built by PopulateComboBoxes. Its being non-empty also marks the combo boxes
        /// as already filled, so later loads skip the fill.
        /// </summary>
        private List<LoginResponseErrorItem> _responseItems = new List<LoginResponseErrorItem>();
        /// <summary>
        /// Initial and maximum count of 1 make this an async lock. At most one LoadValues or
        /// SaveValues body runs at a time, and a second caller awaits instead of blocking its
        /// thread.
        /// </summary>
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        #endregion

        #region Constructor

        /// <summary>
        /// Only builds the mapping list; nothing is read here. Each TestDataReadPropertyItem pairs
        /// a "Login.*" key with an action that turns the read result into a model property and an
        /// action that sets that property's default value. LoadValues later passes the whole list
        /// to the utility.
        /// </summary>
        public LoginResultsGeneralUserControl()
        {
            InitializeComponent();

            // Captured by both Login.ErrorCode delegates as the item to use when no stored code is
            // matched.
            LoginResponseErrorItem noneResponseErrorItem = _responseItems.FirstOrDefault(x => x.Code == null);

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.ErrorCode",
            (ReadTestDataValueResult result) =>
            {
                // Matches by Code against the items from PopulateComboBoxes, which LoadValues
                // fills before it reads. The model therefore gets the very instance the combo box
                // holds, and a code with no matching item falls back to the captured item.
                _model.LoginResponseError = _responseItems.FirstOrDefault(x => x.Code == result.GetPropertyValue<string>()) ?? noneResponseErrorItem;
            },
            () =>
            {
                _model.LoginResponseError = noneResponseErrorItem;
            }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.LiveCall",
                (ReadTestDataValueResult result) =>
                {
                    // Treats a null stored value as true, like the default delegate below. The
                    // flag ends up false only when GetPropertyValue<bool?> yields something other
                    // than true for a non-null value.
                    _model.LiveCall = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
                },
                () =>
                {
                    // This default is true while the registered default is false, so after this
                    // delegate runs the page shows the flag as set.
                    _model.LiveCall = true;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.CustomerProfileNumber",
                (ReadTestDataValueResult result) =>
                {
                    // Text fields are copied exactly as read, with no trimming or parsing, and
                    // their default delegates clear them to null.
                    _model.CustomerProfileNumber = result.GetPropertyValue<string>();
                },
                () =>
                {
                    _model.CustomerProfileNumber = null;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.FirstName",
                (ReadTestDataValueResult result) =>
                {
                    _model.FirstName = result.GetPropertyValue<string>();
                },
                () =>
                {
                    _model.FirstName = null;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.LoginEmail",
                (ReadTestDataValueResult result) =>
                {
                    _model.LoginEmail = result.GetPropertyValue<string>();
                },
                () =>
                {
                    _model.LoginEmail = null;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.MobilePhoneNumber",
                (ReadTestDataValueResult result) =>
                {
                    _model.MobilePhoneNumber = result.GetPropertyValue<string>();
                },
                () =>
                {
                    _model.MobilePhoneNumber = null;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.LoyaltyPointBalance",
                (ReadTestDataValueResult result) =>
                {
                    int loyaltyPointBalance = 0;
                    // Round-trips through int so the model holds normalized text. " 42" becomes
                    // "42". "abc", "1,000" or a number beyond int.MaxValue fails TryParse, which
                    // leaves the out value at 0 and so stores "0".
                    int.TryParse(result.GetPropertyValue<string>(), out loyaltyPointBalance);
                    _model.LoyaltyPointBalance = loyaltyPointBalance.ToString();
                },
                () =>
                {
                    // Matches the registered default of "0", so the default case and the
                    // unparsable case look the same on the page.
                    _model.LoyaltyPointBalance = "0";
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.LoyaltyTier",
                (ReadTestDataValueResult result) =>
                {
                    LoyaltyTiers loyaltyTier = LoyaltyTiers.Basic;
                    // This Enum.TryParse overload is case-sensitive and matches member names, the
                    // form SaveValues writes with ToString. It also accepts a numeric string, even
                    // one that names no defined member.
                    Enum.TryParse(result.GetPropertyValue<string>(), out loyaltyTier);
                    _model.LoyaltyTier = loyaltyTier;
                },
                () =>
                {
                    _model.LoyaltyTier = LoyaltyTiers.Basic;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.LoyaltyTierCounter",
                (ReadTestDataValueResult result) =>
                {
                    int loyaltyTierCounter = 0;
                    // Same int normalization as the point balance. Note that this property's
                    // registered default is null, while both delegates here leave text such as
                    // "0".
                    int.TryParse(result.GetPropertyValue<string>(), out loyaltyTierCounter);
                    _model.LoyaltyTierCounter = loyaltyTierCounter.ToString();
                },
                () =>
                {
                    _model.LoyaltyTierCounter = "0";
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.LoyaltyIsEnrolled",
                (ReadTestDataValueResult result) =>
                {
                    // Same rule as Login.LiveCall: a null stored value or true gives true, and the
                    // default delegate also gives true.
                    _model.LoyaltyIsEnrolled = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
                },
                () =>
                {
                    _model.LoyaltyIsEnrolled = true;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.LoyaltySystemOnline",
                (ReadTestDataValueResult result) =>
                {
                    _model.LoyaltySystemOnline = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
                },
                () =>
                {
                    _model.LoyaltySystemOnline = true;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.PointsExpiring",
                (ReadTestDataValueResult result) =>
                {
                    int pointsExpiringValue = 0;
                    // Same int normalization: unparsable or out-of-range text is stored as "0".
                    int.TryParse(result.GetPropertyValue<string>(), out pointsExpiringValue);
                    _model.PointsExpiring = pointsExpiringValue.ToString();
                },
                () =>
                {
                    _model.PointsExpiring = "0";
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.PointsExpirationDate",
                (ReadTestDataValueResult result) =>
                {
                    DateTime? expirationDate = null;
                    DateTime expirationDateValue;
                    // DateTime.TryParse uses the current culture, the same culture SaveValues
                    // formats with. Null or unparsable text fails and leaves the model date null.
                    if (DateTime.TryParse(result.GetPropertyValue<string>(), out expirationDateValue))
                    {
                        expirationDate = expirationDateValue;
                    }
                    _model.PointsExpirationDate = expirationDate;
                },
                () =>
                {
                    _model.PointsExpirationDate = null;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.PromptForPerks",
                (ReadTestDataValueResult result) =>
                {
                    bool promptForPerks = false;
                    // bool.TryParse accepts "True" or "false" in any letter case, with surrounding
                    // whitespace. Anything else, including null, leaves false. Unlike the
                    // Login.LiveCall-style flags, a missing or unreadable value here therefore
                    // means false.
                    bool.TryParse(result.GetPropertyValue<string>(), out promptForPerks);
                    _model.PromptForPerks = promptForPerks;
                },
                () =>
                {
                    _model.PromptForPerks = false;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.PromptForEarlyId",
                (ReadTestDataValueResult result) =>
                {
                    bool promptForEarlyId = false;
                    bool.TryParse(result.GetPropertyValue<string>(), out promptForEarlyId);
                    _model.PromptForEarlyId = promptForEarlyId;
                },
                () =>
                {
                    _model.PromptForEarlyId = false;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.TextClubEnabled",
                (ReadTestDataValueResult result) =>
                {
                    bool textClubEnabled = false;
                    bool.TryParse(result.GetPropertyValue<string>(), out textClubEnabled);
                    _model.TextClubEnabled = textClubEnabled;
                },
                () =>
                {
                    _model.TextClubEnabled = false;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.NumberOfSampleStoredPromos",
                (ReadTestDataValueResult result) =>
                {
                    int numberOfSampleStoredPromos = 0;
                    // Unparsable text becomes 0; the int is stored directly, not as text.
                    int.TryParse(result.GetPropertyValue<string>(), out numberOfSampleStoredPromos);
                    _model.NumberOfSampleStoredPromos = numberOfSampleStoredPromos;
                },
                () =>
                {
                    _model.NumberOfSampleStoredPromos = 0;
                }));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds one LoginResponseErrorItem for each KioskLoginResponseErrors member except the
        /// two skipped below, then adds every LoyaltyTiers value to the tier combo box. It returns
        /// true on every path, so the check in LoadValues always passes.
        /// </summary>
        private bool PopulateComboBoxes()
        {
            // The lists are filled once; a later load reuses them.
            if (_responseItems.Count > 0)
            {
                return true;
            }

            // Enum.GetValues returns the values sorted by their underlying numbers, so that is the
            // order items appear in the error combo box.
            KioskLoginResponseErrors[] kioskLoginResponseErrors = (KioskLoginResponseErrors[])Enum.GetValues(typeof(KioskLoginResponseErrors));

            foreach (KioskLoginResponseErrors value in kioskLoginResponseErrors)
            {
                // These two members get no item, so they can neither be picked in the combo box
                // nor matched by a stored code on load.
                if (value == KioskLoginResponseErrors.KioskLoginResponseErrors_ReplacementForErrorsTextErrorCode
                    || value == KioskLoginResponseErrors.KioskLoginResponseErrors_ReplacementForErrorsNumErrorCode)
                {
                    continue;
                }

                Type enumType = typeof(KioskLoginResponseErrors);
                // Finds the member by its name and keeps the one declared on the enum type itself.
                // With inherit false, GetCustomAttributes reads only the attributes placed
                // directly on that member.
                object[] customAttributes = enumType.GetMember(value.ToString())
                                                        .FirstOrDefault(m => m.DeclaringType == enumType)
                                                        .GetCustomAttributes(typeof(ResponseCodeAttribute), false);
                string name = value.ToString();
                // The first ResponseCodeAttribute's Name becomes the code. A member without that
                // attribute gets a null Code, which SaveValues writes as null.
                string code = (customAttributes.Count() > 0) ? (customAttributes[0] as ResponseCodeAttribute)?.Name : null;
                LoginResponseErrorItem loginResponseErrorItem = new LoginResponseErrorItem()
                {
                    Code = code,
                    ResponseName = name
                };
                _responseItems.Add(loginResponseErrorItem);
                // The same instance goes into both collections, so an item found in _responseItems
                // is also an entry of the combo box.
                LoginResponseErrorComboBox.Items.Add(loginResponseErrorItem);
            }

            foreach (var value in Enum.GetValues(typeof(LoyaltyTiers)))
            {
                // Adds the boxed enum values themselves, in Enum.GetValues order; the combo box
                // shows their names through ToString.
                LoyaltyTierComboBox.Items.Add(value);
            }

            return true;
        }

        /// <summary>
        /// Creates the utility with this page's category name and routes the error messages it
        /// reports to the page header's status line.
        /// </summary>
        private void InitializeTestDataUtility()
        {
            _testDataUtility = new TestDataUtility()
            {
                CategoryName = "ProxyServiceCustomerProfile"
            };
            // Any error the utility reports replaces the header status text, for example the
            // "Loading..." that LoadValues sets.
            _testDataUtility.UpdateUIErrorMessage = (string errorMessage) =>
            {
                PreferencePageHeaderUserControl.SetStatusText(errorMessage);
            };
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it or see its exceptions. The semaphore
        /// makes a load and a save that start close together run one after the other. The steps run
        /// in order: status text, one-time creation of the utility, one-time combo fill, reset of
        /// the success flag, binding, read, then applying the delegates.
        /// </summary>
        public async void LoadValues(IPreferencePage preferencePage)
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Loading...");

                // Created on the first load only; later loads reuse the same utility and its error
                // callback.
                if (_testDataUtility == null)
                {
                    InitializeTestDataUtility();
                }
                // The combo boxes must be filled before the read, because the Login.ErrorCode
                // delegate searches _responseItems for the stored code.
                if (PopulateComboBoxes())
                {
                    // Reset before every read, so a success flag left by an earlier load cannot
                    // clear the status for this one.
                    _testDataUtility.ReadDataSucceeded = false;
                    // Binding the model before the read lets the page show each value as the
                    // delegates assign it.
                    DataContext = _model;
                    await _testDataUtility.ReadKCSTestDataProperties(_testDataReadPropertyItems);
                    // Receives the same list that was just read, with the delegates that move the
                    // results into _model.
                    _testDataUtility.ProcessReadActions(_testDataReadPropertyItems);
                    // Only a reported success clears the status text. Otherwise the header keeps
                    // "Loading..." or whatever message the utility sent through
                    // UpdateUIErrorMessage.
                    if (_testDataUtility.ReadDataSucceeded)
                    {
                        PreferencePageHeaderUserControl.SetStatusText(null);
                    }
                }
            }
            finally
            {
                // Released in finally, so an exception during the read does not leave later loads
                // and saves waiting forever.
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Writes each model value as a string under its key, one awaited write at a time, in the
        /// order shown. It needs an earlier LoadValues, because only that creates _testDataUtility.
        /// It returns true once every write has finished. An exception from a write ends the method
        /// after the semaphore is released, and the later keys are not written.
        /// </summary>
        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            await _semaphoreSlim.WaitAsync();
            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Saving...");

                // Each model getter runs through Dispatcher.Invoke, so these reads happen on the
                // model's thread even when the method continues elsewhere after an await.
                await _testDataUtility.WriteKCSTestDataProperty("Login.LiveCall", _model.LiveCall.ToString());
                // Writes the selected item's Code. No selection, or an item without a code, writes
                // null. On load this code is matched against _responseItems to find the same item
                // again.
                await _testDataUtility.WriteKCSTestDataProperty("Login.ErrorCode", _model?.LoginResponseError?.Code?.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("Login.CustomerProfileNumber", _model.CustomerProfileNumber);
                await _testDataUtility.WriteKCSTestDataProperty("Login.FirstName", _model.FirstName);
                await _testDataUtility.WriteKCSTestDataProperty("Login.LoginEmail", _model.LoginEmail);
                await _testDataUtility.WriteKCSTestDataProperty("Login.MobilePhoneNumber", _model.MobilePhoneNumber);
                int loyaltyPointBalance = 0;
                int.TryParse(_model.LoyaltyPointBalance, out loyaltyPointBalance);
                // Writes the model text as it stands. The load path parses it to int, so "abc"
                // typed here comes back as "0" on the next load.
                await _testDataUtility.WriteKCSTestDataProperty("Login.LoyaltyPointBalance", _model.LoyaltyPointBalance?.ToString());
                // The enum name from ToString is the form that Enum.TryParse in the
                // Login.LoyaltyTier delegate reads back.
                await _testDataUtility.WriteKCSTestDataProperty("Login.LoyaltyTier", _model.LoyaltyTier.ToString());
                int loyaltyTierCounter = 0;
                int.TryParse(_model.LoyaltyTierCounter, out loyaltyTierCounter);
                await _testDataUtility.WriteKCSTestDataProperty("Login.LoyaltyTierCounter", _model.LoyaltyTierCounter?.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("Login.LoyaltyIsEnrolled", _model.LoyaltyIsEnrolled.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("Login.LoyaltySystemOnline", _model.LoyaltySystemOnline.ToString());
                int pointsExpiring = 0;
                int.TryParse(_model.PointsExpiring, out pointsExpiring);
                await _testDataUtility.WriteKCSTestDataProperty("Login.PointsExpiring", _model.PointsExpiring?.ToString());
                // Formatted with the current culture's default pattern, which DateTime.TryParse on
                // load also uses; that pattern drops fractions of a second. A null date writes
                // null and loads back as null.
                await _testDataUtility.WriteKCSTestDataProperty("Login.PointsExpirationDate", _model.PointsExpirationDate?.ToString());
                // bool.ToString gives "True" or "False", which bool.TryParse in the matching load
                // delegate reads back unchanged.
                await _testDataUtility.WriteKCSTestDataProperty("Login.PromptForPerks", _model.PromptForPerks.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("Login.PromptForEarlyId", _model.PromptForEarlyId.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("Login.TextClubEnabled", _model.TextClubEnabled.ToString());
                // Written as the int's text, which int.TryParse reads back on load.
                await _testDataUtility.WriteKCSTestDataProperty("Login.NumberOfSampleStoredPromos", _model.NumberOfSampleStoredPromos.ToString());

                return true;
            }
            finally
            {
                // Released even when a write throws, so the next load or save can proceed.
                _semaphoreSlim.Release();
            }
        }

        #endregion
    }
}
