using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.KioskEngine.PreferenceManager.ProxyService
{
    [PreferencePage(Name = "Store Services", Path = "Kiosk Client Service/Proxy Service/Store Services", TreeOrder = 310)]
    public partial class StoreServicesUserControl : UserControl, IPreferencePageHost
    {
        // A UI model to hold the values to display.
        private ProxyServiceStoreServicesModel _model = new ProxyServiceStoreServicesModel();

        /// <summary>
        /// List of TestDataReadPropertyItem items.
        /// We will use these to invoke actions when data properties are read from the data file.
        /// </summary>
        private List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();
        /// <summary>
        /// Created on the first LoadValues call, so SaveValues relies on LoadValues having run at
        /// least once before Save is clicked.
        /// </summary>
        private TestDataUtility _testDataUtility;

        /// <summary>
        /// Allows one holder at a time, so a load and a save never run at the same time on this
        /// page.
        /// </summary>
        private SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        public StoreServicesUserControl()
        {
            InitializeComponent();

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("StoreServices.LiveCall", (result) => 
            {
                // A missing value counts as live, so a test data file without this key keeps real
                // calls to the store service; only a stored false switches it to test data.
                _model.LiveCall = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
            }, 
            () => 
            {
                // The page stays on live calls when no value is found, which also matches the
                // model's default of true.
                _model.LiveCall = true;
            }));
        }

        private void InitializeTestDataUtility()
        {
            _testDataUtility = new TestDataUtility();

            // Test Data Category
            _testDataUtility.CategoryName = "ProxyServiceStoreServices";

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
            // Because this method is async void, the caller cannot await it or catch its
            // exceptions; the finally block still releases the semaphore.
            await semaphoreSlim.WaitAsync();

            try
            {
                // Display message
                PreferencePageHeaderUserControl.SetStatusText("Loading...");

                // If the Test Data Utility object has not been instantiated, instantiate it.
                if (_testDataUtility == null)
                {
                    // Instantiate the Test Data Utility object.
                    InitializeTestDataUtility();
                }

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
                    // Only a successful read clears the "Loading..." text; on failure the header
                    // keeps whatever UpdateUIErrorMessage last wrote.
                    PreferencePageHeaderUserControl.SetStatusText(null);
                }
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Called when Save is clicked
        /// </summary>
        /// <param name="preferencePage"></param>
        /// <returns></returns>
        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            await semaphoreSlim.WaitAsync();

            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Saving...");

                // Save the testdata properties to the test data file location.
                await _testDataUtility.WriteKCSTestDataProperty("StoreServices.LiveCall", _model.LiveCall.ToString());

                // True is returned once the write has finished; an exception from the write
                // propagates to the caller instead.
                return true;
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        //------------------------------------------------------------------
        //------------------------------------------------------------------
        // A data model class to hold values to display in the UI.
        //------------------------------------------------------------------
        //------------------------------------------------------------------
        private class ProxyServiceStoreServicesModel : DependencyObject
        {
            // LiveCall
            public static readonly DependencyProperty LiveCallProperty =
                DependencyProperty.Register("LiveCall", typeof(bool), typeof(ProxyServiceStoreServicesModel), new FrameworkPropertyMetadata(true));
            public bool LiveCall
            {
                get
                {
                    // Accessors marshal to the UI thread through Dispatcher.Invoke, so the load
                    // and save callbacks can touch LiveCall from any thread.
                    return Dispatcher.Invoke(delegate { return (bool)GetValue(LiveCallProperty); });
                }
                set
                {
                    Dispatcher.Invoke(delegate { SetValue(LiveCallProperty, value); });
                }
            }
        }  // class ProxyServiceStoreServicesModel
    }
}
