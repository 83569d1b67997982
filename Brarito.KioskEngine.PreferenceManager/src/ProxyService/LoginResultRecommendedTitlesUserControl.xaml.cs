/*
 * A WPF preference page that edits the recommended-titles values of a proxy-service login test
 * result. The constructor registers one read item per stored property. Each item pairs a setter
 * that copies the read value into the shared model with a reset that restores that field's
 * default. LoadValues binds the model as DataContext, reads the properties through a lazily
 * created TestDataUtility and applies the read actions. SaveValues writes each model field back
 * under the same property names, and it uses the utility without creating it, so LoadValues must
 * run first.
 */
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using Brarito.Rental.Model.Personalization;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Brarito.KioskEngine.PreferenceManager.ProxyService
{
    /// <summary>
    /// Interaction logic for LoginResultRecommendedTitlesUserControl.xaml
    /// </summary>
    [PreferencePage(Name = "Recommended Titles", Path = "Kiosk Client Service/Proxy Service/Login Results/Recommended Titles", TreeOrder = 332)]
    public partial class LoginResultRecommendedTitlesUserControl : UserControl, IPreferencePageHost
    {
        private LoginResultsGeneralUserControl.ProxyServiceLoginResultsModel _model = new LoginResultsGeneralUserControl.ProxyServiceLoginResultsModel();

        private TestDataUtility _testDataUtility;

        private List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();

        /// <summary>
        /// One slot, so a load and a save never overlap; both methods release it in finally, so an
        /// exception does not leave it held.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        public LoginResultRecommendedTitlesUserControl()
        {
            InitializeComponent();
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.TivoQueryId", (result) => { _model.TivoQueryId = result.GetPropertyValue<string>(); },() => { _model.TivoQueryId = null; }));
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.OfferCode", (result) => { _model.OfferCode = result.GetPropertyValue<string>(); }, () => { _model.OfferCode = null; }));
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.RecommendedTitleIdType", (result) => 
            { 
                // Falls back to ProductGroupId when the stored text is null or does not parse; for
                // example "abc" leaves ProductGroupId in place.
                RecommendedTitlesIdType type = RecommendedTitlesIdType.ProductGroupId;
                RecommendedTitlesIdType parsedType;
                if(Enum.TryParse(result.GetPropertyValue<string>(), out parsedType))
                {
                    type = parsedType;
                }
                _model.RecommendedTitleTypeId = type; 
            }, () => { _model.RecommendedTitleTypeId = RecommendedTitlesIdType.ProductGroupId; }));
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.RecommendedIds", (result) => { _model.Ids = result.GetPropertyValue<string>(); }, () => { _model.Ids = null; }));
            // A null or empty stored value becomes the default tag string, the same value the
            // reset action assigns.
            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Login.RecommendedTags", (result) => { string tags = result.GetPropertyValue<string>(); if (string.IsNullOrEmpty(tags)) { tags = "[wishlist] [recommended,wishlist]"; } _model.Tags = tags; }, () => { _model.Tags = "[wishlist] [recommended,wishlist]"; }));
        }

        private void InitializeTestDataUtility()
        {
            string category = "ProxyServiceCustomerProfile";
            _testDataUtility = new TestDataUtility()
            {
                CategoryName = category,
            };
            // Errors reported by the utility appear as status text in the page header.
            _testDataUtility.UpdateUIErrorMessage = (errorMessage) =>
            {
                PreferencePageHeaderUserControl.SetStatusText(errorMessage);
            };
        }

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

                // Cleared before each read so the check below reflects only this load; if it stays
                // false, the status keeps "Loading..." or whatever the error callback wrote.
                _testDataUtility.ReadDataSucceeded = false;

                // The model is bound before the read, so the controls are bound to the same object
                // the read actions then fill.
                this.DataContext = _model;

                await _testDataUtility.ReadKCSTestDataProperties(_testDataReadPropertyItems);

                // Applies the read results to the model through each registered item's setter or
                // reset action.
                _testDataUtility.ProcessReadActions(_testDataReadPropertyItems);

                if (_testDataUtility.ReadDataSucceeded)
                {
                    PreferencePageHeaderUserControl.SetStatusText(null);
                }
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            await semaphoreSlim.WaitAsync();

            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Saving...");

                await _testDataUtility.WriteKCSTestDataProperty("Login.TivoQueryId", _model.TivoQueryId);
                await _testDataUtility.WriteKCSTestDataProperty("Login.OfferCode", _model.OfferCode);
                // Stored as the enum name, which the read action parses back with Enum.TryParse.
                await _testDataUtility.WriteKCSTestDataProperty("Login.RecommendedTitleIdType", _model.RecommendedTitleTypeId.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("Login.RecommendedIds", _model.Ids);
                // The default tag string is written as null; on the next load the empty value
                // turns back into the same default.
                await _testDataUtility.WriteKCSTestDataProperty("Login.RecommendedTags", _model.Tags == "[wishlist] [recommended,wishlist]" ? null : _model.Tags);

                // Returns true whenever no write throws; an exception from a write propagates
                // after the semaphore is released.
                return true;
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }
    }
}
