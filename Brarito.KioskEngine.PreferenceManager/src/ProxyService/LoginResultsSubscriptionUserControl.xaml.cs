/*
 * Serves a preference page that edits the subscription fields of the proxy service's login test
 * data. The constructor registers one read item per property key, pairing a setter for the read
 * value with a fallback that clears the field. LoadValues fills the combo boxes, binds the shared
 * model, reads all keys and applies those actions. SaveValues writes each model field back under
 * the same key. One semaphore makes load and save run one at a time, and the test-data utility is
 * created on the first load.
 */
namespace Brarito.KioskEngine.PreferenceManager.ProxyService
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using Controls;
    using KioskClientServiceClient.TestData;
    using Preferences;
    using Brarito.Rental.Model.KioskClientService.CustomerProfile;
    using Brarito.Rental.Model.KioskClientService.Subscriptions;

    [PreferencePageAttribute(Name = "Subscriptions",
                                    Path = "Kiosk Client Service/Proxy Service/Login Results/Subscriptions",
                                    TreeOrder = 334)]
    public partial class LoginResultsSubscriptionUserControl : UserControl, IPreferencePageHost
    {
        /// <summary>
        /// The model type is defined by the general login results page; this page reads and writes
        /// only its subscription fields, and the model becomes the DataContext on load.
        /// </summary>
        private readonly LoginResultsGeneralUserControl.ProxyServiceLoginResultsModel _model = new LoginResultsGeneralUserControl.ProxyServiceLoginResultsModel();
        TestDataUtility _testDataUtility;
        /// <summary>
        /// With a count of one, a load and a save each hold it across their awaits, so the two
        /// never interleave.
        /// </summary>
        SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Filled once in the constructor; each key here must match the one used in SaveValues so
        /// that a saved value is read back into the same field.
        /// </summary>
        readonly List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();

        public LoginResultsSubscriptionUserControl()
        {
            InitializeComponent();

            // Each item's first delegate stores the value read for its key, and the second clears
            // the field to null.
            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Login.EligibleSubscriptionPlanIds",
                    (result) =>
                    {
                        _model.EligibleSubscriptionPlanIds = result.GetPropertyValue<string>();
                    },
                    () =>
                    {
                        _model.EligibleSubscriptionPlanIds = null;
                    })
                );
            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Login.BraritoPlusSubscriptionPlanId",
                    (result) =>
                    {
                        _model.BraritoPlusSubscriptionPlanId = result.GetPropertyValue<string>();
                    },
                    () =>
                    {
                        _model.BraritoPlusSubscriptionPlanId = null;
                    })
                );
            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Login.BraritoPlusSubscriptionCampaignId",
                    (result) =>
                    {
                        _model.BraritoPlusSubscriptionCampaignId = result.GetPropertyValue<string>();
                    },
                    () =>
                    {
                        _model.BraritoPlusSubscriptionCampaignId = null;
                    })
                );

            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Login.BraritoPlusSubscriptionTier",
                    (result) =>
                    {
                        _model.BraritoPlusSubscriptionTier = result.GetPropertyValue<string>();
                    },
                    () =>
                    {
                        _model.BraritoPlusSubscriptionTier = null;
                    })
                );
            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Login.BraritoPlusSubscriptionStatus",
                    (result) =>
                    {
                        _model.BraritoPlusSubscriptionStatus = result.GetPropertyValue<string>();
                    },
                    () =>
                    {
                        _model.BraritoPlusSubscriptionStatus = null;
                    })
                );
            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Login.BraritoPlusSubscriptionEndDate",
                    (result) =>
                    {
                        _model.BraritoPlusSubscriptionEndDate = result.GetPropertyValue<string>();
                    },
                    () =>
                    {
                        _model.BraritoPlusSubscriptionEndDate = null;
                    })
                );
            _testDataReadPropertyItems.Add(
                new TestDataReadPropertyItem("Login.BraritoPlusFree1NightRentalAvailable",
                    (result) =>
                    {
                        // A nullable read maps missing or null to false: null == true is false, so
                        // only an explicit true sets the flag.
                        _model.BraritoPlusFree1NightRentalAvailable = result.GetPropertyValue<bool?>() == true;
                    },
                    () =>
                    {
                        _model.BraritoPlusFree1NightRentalAvailable = false;
                    })
                );
        }

        /// <summary>
        /// Adds one entry per enum member by name, so the combo boxes hold strings that line up
        /// with the model's string-typed tier and status fields. Returns true in every case.
        /// </summary>
        private bool PopulateComboBoxes()
        {
            foreach (BraritoPlusSubscriptionTier braritoPlusSubscriptionTier in Enum.GetValues(typeof(BraritoPlusSubscriptionTier)))
            {
                BraritoPlusSubscriptionTierComboBox.Items.Add(braritoPlusSubscriptionTier.ToString());
            }

            foreach (CustomerSubscriptionPlanStatus customerSubscriptionPlanStatus in Enum.GetValues(typeof(CustomerSubscriptionPlanStatus)))
            {
                BraritoPlusSubscriptionStatusComboBox.Items.Add(customerSubscriptionPlanStatus.ToString());
            }

            return true;
        }

        private void InitializeTestDataUtility()
        {
            _testDataUtility = new TestDataUtility();
            _testDataUtility.CategoryName = "ProxyServiceCustomerProfile";
            // Read and write errors appear as the page header's status text.
            _testDataUtility.UpdateUIErrorMessage = (errorMessage) =>
            {
                this.PreferencePageHeaderUserControl.SetStatusText(errorMessage);
            };
        }
        public async void LoadValues(IPreferencePage preferencePage)
        {
            // Waits while a save is in progress; it is released in finally so that a thrown read
            // cannot block later loads or saves.
            await semaphoreSlim.WaitAsync();
            try
            {
                this.PreferencePageHeaderUserControl.SetStatusText("Loading...");
                // Created once, then kept for later loads and for SaveValues.
                if (_testDataUtility == null)
                {
                    InitializeTestDataUtility();
                }

                if (PopulateComboBoxes())
                {
                    // Cleared before reading so that only this read can mark success; otherwise a
                    // stale true would wipe any error shown in the header.
                    _testDataUtility.ReadDataSucceeded = false;

                    this.DataContext = _model;
                    // Read first, then apply: ProcessReadActions runs each item's delegates
                    // against the values just read.
                    await _testDataUtility.ReadKCSTestDataProperties(_testDataReadPropertyItems);
                    _testDataUtility.ProcessReadActions(_testDataReadPropertyItems);
                    // On failure the header keeps whichever text was set last, either "Loading..."
                    // or the error message from UpdateUIErrorMessage.
                    if (_testDataUtility.ReadDataSucceeded)
                    {
                        this.PreferencePageHeaderUserControl.SetStatusText();
                    }

                }
            }
            finally
            {
                semaphoreSlim.Release();
            }

        }

        /// <summary>
        /// Needs LoadValues to have run first, since only that method creates _testDataUtility.
        /// Writes each field under the key it was read from and returns true once all writes
        /// finish.
        /// </summary>
        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            await semaphoreSlim.WaitAsync();
            try
            {
                this.PreferencePageHeaderUserControl.SetStatusText("Saving...");

                await _testDataUtility.WriteKCSTestDataProperty("Login.EligibleSubscriptionPlanIds", _model.EligibleSubscriptionPlanIds);
                await _testDataUtility.WriteKCSTestDataProperty("Login.BraritoPlusSubscriptionPlanId", _model.BraritoPlusSubscriptionPlanId);
                await _testDataUtility.WriteKCSTestDataProperty("Login.BraritoPlusSubscriptionCampaignId", _model.BraritoPlusSubscriptionCampaignId);

                await _testDataUtility.WriteKCSTestDataProperty("Login.BraritoPlusSubscriptionTier", _model.BraritoPlusSubscriptionTier);
                await _testDataUtility.WriteKCSTestDataProperty("Login.BraritoPlusSubscriptionStatus", _model.BraritoPlusSubscriptionStatus);

                string endDateAsStr = null;
                DateTime endDate;
                // TryParse uses the current culture. Text it cannot parse, including null or
                // empty, is saved as null instead of the raw text.
                if (DateTime.TryParse(_model.BraritoPlusSubscriptionEndDate, out endDate))
                {
                    // Rewritten as month/day/year with invariant separators, so the stored form
                    // does not depend on the machine's culture.
                    endDateAsStr = endDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                }
                await _testDataUtility.WriteKCSTestDataProperty("Login.BraritoPlusSubscriptionEndDate", endDateAsStr);
                // bool.ToString yields "True" or "False".
                await _testDataUtility.WriteKCSTestDataProperty("Login.BraritoPlusFree1NightRentalAvailable", _model.BraritoPlusFree1NightRentalAvailable.ToString());

                return true;
            }
            finally
            {
                semaphoreSlim.Release();
            }

        }
    }
}
