/*
 * Answers installer lookups for ops market, pending states, banners and kiosks, either from a
 * proxy API or from fixed sample data. Each public method first asks GetUseTestData, which
 * consults the kiosk configuration and a stored test-data switch. When that returns true, the
 * method builds a canned response. Otherwise it calls the matching proxy method and unwraps its
 * Response, returning null if the proxy result is null. The sample values live in the nested
 * Constants class.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using KioskClientService.API.Models.InstallerModels;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.Services.TestData;
using Microsoft.Extensions.Logging;

namespace KioskClientService.API.Services.Installer
{
    public class InstallerService : IInstallerService
    {
        private readonly ILogger<InstallerService> _logger;
        private readonly IProxyApi _proxyApi;
        private readonly ITestDataService _testDataService;
        private readonly IKioskConfiguration _kioskConfiguration;

        public InstallerService(
            ILogger<InstallerService> logger
            , IProxyApi proxyApi
            , ITestDataService testDataService
            , IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration)
        {
            _logger = logger;
            _proxyApi = proxyApi;
            _testDataService = testDataService;
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
        }

        public async Task<OpsMarketResponse> GetOpsMarket(int kioskid)
        {
            // The local named liveCall holds GetUseTestData's result, so true selects the canned
            // response and false selects the proxy call.
            bool liveCall = await this.GetUseTestData(Constants.TestData.StoreServices.LiveCall);
            OpsMarketResponse opsMarketResponse = null;
            if (liveCall)
            {
                // The kiosk id is not used when the sample response is returned.
                opsMarketResponse = GetTestDataOpsMarketResponse();
            }
            else
            {
                var opsMarket = await _proxyApi.GetOpsMarket(kioskid);
                // A null proxy result gives a null response rather than an exception.
                opsMarketResponse = opsMarket?.Response;
            }

            return opsMarketResponse;
        }

        /// <summary>
        /// Builds a successful response from the fixed ops market values without calling the proxy.
        /// </summary>
        private OpsMarketResponse GetTestDataOpsMarketResponse()
        {
            _logger?.LogInformation("returning test data result");
            var response = new OpsMarketResponse();
            response.OpsMarket = Constants.TestValues.OpsMarket;
            response.KaseyaServer = Constants.TestValues.KaseyaServer;
            response.Success = true;
            return response;
        }

        public async Task<PendingKiosksResponse> GetPendingKiosks(short stateid, int bannerId)
        {
            bool liveCall = await this.GetUseTestData(Constants.TestData.StoreServices.LiveCall);
            PendingKiosksResponse pendingKiosksResponse = null;
            if (liveCall)
            {
                // The state and banner arguments are not used on this path, so the same two sample
                // kiosks come back for any input.
                pendingKiosksResponse = GetTestDataPendingKiosksResponse();
            }
            else
            {
                var pendingKiosks = await _proxyApi.GetPendingKiosks(stateid, bannerId);
                pendingKiosksResponse = pendingKiosks?.Response;
            }

            return pendingKiosksResponse;
        }

        private PendingKiosksResponse GetTestDataPendingKiosksResponse()
        {
            _logger?.LogInformation("returning test data result");
            var response = new PendingKiosksResponse();
            // Each TestValues access builds a new object, so responses never share instances.
            response.PendingKiosks.Add(Constants.TestValues.TestKiosk1);
            response.PendingKiosks.Add(Constants.TestValues.TestKiosk2);
            response.Success = true;
            return response;
        }

        public async Task<PendingBannersResponse> GetPendingBanners(int stateid)
        {
            bool liveCall = await this.GetUseTestData(Constants.TestData.StoreServices.LiveCall);
            PendingBannersResponse pendingBannersResponse = null;
            if (liveCall)
            {
                // The stateid is ignored here, so every state gets the same two sample banners.
                pendingBannersResponse = GetTestDataPendingBannersResponse();
            }
            else
            {
                var pendingBanners = await _proxyApi.GetPendingBanners(stateid);
                pendingBannersResponse = pendingBanners?.Response;
            }

            return pendingBannersResponse;
        }

        private PendingBannersResponse GetTestDataPendingBannersResponse()
        {
            _logger?.LogInformation("returning test data result");
            var response = new PendingBannersResponse();
            response.Banners.Add(Constants.TestValues.TestBanner1);
            response.Banners.Add(Constants.TestValues.TestBanner2);
            response.Success = true;
            return response;
        }

        public async Task<PendingStatesResponse> GetPendingStates()
        {
            bool liveCall = await this.GetUseTestData(Constants.TestData.StoreServices.LiveCall);
            PendingStatesResponse pendingStatesResponse = null;
            if (liveCall)
            {
                pendingStatesResponse = GetTestDataPendingStateResponse();
            }
            else
            {
                var pendingStates = await _proxyApi.GetPendingStates();
                pendingStatesResponse = pendingStates?.Response;
            }

            return pendingStatesResponse;
        }

        private PendingStatesResponse GetTestDataPendingStateResponse()
        {
            _logger?.LogInformation("returning test data result");
            var response = new PendingStatesResponse();
            response.States.Add(Constants.TestValues.TestState1);
            response.States.Add(Constants.TestValues.TestState2);
            response.Success = true;
            return response;
        }

        /// <summary>
        /// Returns true only when test data is enabled in configuration, the stored value is read
        /// successfully, and that value is exactly false. A missing switch, a failed read, null or
        /// true all give false and send the caller to the proxy. For example, enabled with a stored
        /// false returns true, and enabled with a stored true returns false.
        /// </summary>
        private async Task<bool> GetUseTestData(string liveCallPropertyName)
        {
            var result = false;

            // A null configuration or a null TestData section counts as disabled.
            if (_kioskConfiguration?.TestData?.TestDataEnabled ?? false)
            {
                var testValue = await _testDataService?.ReadTestDataValueAsync(
                    Constants.TestData.CategoryName, liveCallPropertyName);
                if (testValue?.Success == true)
                {
                    // Read as a nullable bool so an absent value can be told apart from false.
                    var liveCall = testValue.GetPropertyValue<bool?>();
                    if (liveCall == false)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Private to this class, keeping the test-data switch names and sample values next to the
        /// methods that use them.
        /// </summary>
        private static class Constants
        {
            public class TestData
            {
                /// <summary>
                /// Category and property name passed to the test-data service to locate the switch.
                /// </summary>
                public const string CategoryName = "ProxyServiceStoreServices";

                public class StoreServices
                {
                    public const string LiveCall = "StoreServices.LiveCall";
                }
            }

            public static class TestValues
            {
                /// <summary>
                /// Expression-bodied properties, so each read returns a fresh object.
                /// </summary>
                public static State TestState1 =>
                    new State {Id = 1, Description = "State1"};

                public static State TestState2 =>
                    new State {Id = 2, Description = "State2"};

                public static Banner TestBanner1 =>
                    new Banner {Id = 1, Name = "Banner1"};

                public static Banner TestBanner2 =>
                    new Banner {Id = 2, Name = "Banner2"};

                public static PendingKiosk TestKiosk1 =>
                    new PendingKiosk
                    {
                        Id = 1,
                        Address = "1 Main street",
                        City = "SomePlace",
                        State = "SomeState",
                        MarketName = "Market1",
                        ZipCode = "99999",
                        DueTime = "09:00PM"
                    };

                public static PendingKiosk TestKiosk2 =>
                    new PendingKiosk
                    {
                        Id = 2,
                        Address = "2 Main street",
                        City = "SomePlace",
                        State = "SomeState",
                        MarketName = "Market1",
                        ZipCode = "99999",
                        DueTime = "09:00PM"
                    };

                /// <summary>
                /// Fixed values copied into the sample ops market response.
                /// </summary>
                public const string OpsMarket = "UnNamed";
                public const string KaseyaServer = "Kaseya6";
            }
        }
    }
}
