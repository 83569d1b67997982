/*
 * Serves HTTP endpoints that read or write kiosk engine internals: versions of loaded assemblies
 * and bundles, store details, preference values, machine settings and one application-state flag.
 * Each action starts a Stopwatch, creates a typed response and resolves the needed service from
 * ServiceLocator inside Task.Run. It then records the elapsed milliseconds on the response and
 * serializes it with the JSON formatter under the response's own StatusCode. Most lookups use
 * null-conditional calls, so an unregistered service leaves Content unset instead of throwing, but
 * the application-state actions dereference IApplicationState without that guard.
 */
namespace Brarito.KioskEngine.API.Controllers.PreferencesManager
{
  using Brarito.Core;
  using Brarito.REDS.Framework;
  using Brarito.KioskEngine.ComponentModel;
  using Brarito.KioskEngine.ComponentModel.ApiService.EngineCore;
  using Brarito.Rental.Model;
  using Brarito.Rental.Model.DataService;
  using Brarito.Rental.Model.Profile;
  using Swashbuckle.Swagger.Annotations;
  using System;
  using System.Net.Http;
  using System.Reflection;
  using System.Web.Http;
  using System.Threading.Tasks;
  using System.Diagnostics;
  using Newtonsoft.Json;

  public class EngineCoreController : ApiController
    {
        [HttpGet]
        [Route("api/enginecore/getkioskengineversions")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, Type = typeof(EngineCoreKioskEngineVersionResponse))]
        [SwaggerResponse(System.Net.HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> GetVersions()
        {
            // Started before the work so that the time recorded at the end covers the assembly
            // scan, the bundle listing and the logging.
            Stopwatch timer = Stopwatch.StartNew();
            EngineCoreKioskEngineVersionResponse response = new EngineCoreKioskEngineVersionResponse();

            await Task.Run(() =>
            {
                // Both lists are filled through this reference into response.Content, so nothing
                // has to be assigned back afterwards.
                KioskEngineVersions kioskEngineVersions = response.Content;

                AppDomain.CurrentDomain.GetAssemblies().ForEach((eachAssembly) =>
                {
                    AssemblyName assemblyName = eachAssembly?.GetName();
                    // This is a nullable bool that is null when the assembly has no name, and the
                    // == true test below treats that as no match.
                    var isBraritoAssembly = assemblyName?.Name?.ToUpper()?.StartsWith("BRARITO");
                    // Matching uses the upper-cased simple name: "Brarito.Core" passes the prefix
                    // test and "KioskEngine" passes the exact test, but "KioskEngine.Host" matches
                    // neither and is left out.
                    if ((isBraritoAssembly == true) || (assemblyName?.Name?.ToUpper() == "KIOSKENGINE"))
                    {
                        kioskEngineVersions.Assemblies.Add(new AssemblyInfo()
                        {
                            Name = assemblyName.Name,
                            Version = assemblyName.Version?.ToString()
                        });
                    }
                });

                // Sorting by name makes the output independent of the order in which the AppDomain
                // loaded assemblies, and string.CompareTo compares culture-sensitively.
                kioskEngineVersions.Assemblies.Sort((AssemblyInfo a, AssemblyInfo b) =>
                {
                    return a.Name.CompareTo(b.Name);
                });

                var resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
                // If there is no resource bundle service or its Bundles collection is null, no
                // bundle entries are added and the call still succeeds.
                resourceBundleService?.Bundles?.ForEach((eachBundle) =>
                {
                    kioskEngineVersions.Bundles.Add(new BundleInfo()
                    {
                        Name = eachBundle?.Name,
                        Version = eachBundle?.Version?.ToString()
                    });
                });

                kioskEngineVersions.Bundles.Sort((BundleInfo a, BundleInfo b) =>
                {
                    return a.Name.CompareTo(b.Name);
                });

                // The whole version list is serialized into the log on every call.
                LogHelper.Instance.Log("EngineCoreController.GetVersions result=" + JsonConvert.SerializeObject(response.Content));
            });

            // Measured after Task.Run has completed, so the time covers all of the work and not
            // just the dispatch.
            response.SetResponseTime((int?)timer.ElapsedMilliseconds);
            // The HTTP status of the reply is taken from response.StatusCode, so a status set on
            // the response object becomes the status the caller sees.
            return Request.CreateResponse(response.StatusCode, response, Configuration.Formatters.JsonFormatter);
        }

        [HttpGet]
        [Route("api/enginecore/getstoreinfo")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, Type = typeof(GetStoreInfoResponse))]
        [SwaggerResponse(System.Net.HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> GetStoreInfo()
        {
            Stopwatch timer = Stopwatch.StartNew();
            GetStoreInfoResponse response = new GetStoreInfoResponse();

            await Task.Run(() =>
            {
                var dataService = ServiceLocator.Instance.GetService<IDataService>();
                // A missing data service and a missing store are handled the same way: Content is
                // not assigned and nothing is logged.
                Store store = dataService?.GetStore();
                if (store != null)
                {
                    // Fields are copied one by one into the StoreInfo contract, so a new Store
                    // field reaches callers only once it is added here. Market is always created:
                    // when store.Market is null it carries MarketId 0 and a null MarketName, while
                    // the top-level MarketId is copied separately from store.MarketId.
                    response.Content = new StoreInfo
                    {
                        Address = store.Address,
                        Address1 = store.Address1,
                        Address2 = store.Address2,
                        BannerId = store.BannerId,
                        City = store.City,
                        CollectionMethod = store.CollectionMethod,
                        County = store.County,
                        DigitalPurchaseTaxRate = store.DigitalPurchaseTaxRate,
                        InvSync = store.InvSync,
                        Market = new MarketInfo
                        {
                            MarketId = store.Market?.MarketId ?? 0,
                            MarketName = store.Market?.MarketName
                        },
                        MarketId = store.MarketId,
                        OpenDate = store.OpenDate,
                        PurchasePrice = store.PurchasePrice,
                        PurchaseTaxRate = store.PurchaseTaxRate,
                        RentalTaxRate = store.RentalTaxRate,
                        ReturnOnlyModeDate = store.ReturnOnlyModeDate,
                        ReturnTime = store.ReturnTime,
                        Sellthru = store.Sellthru,
                        ServiceFee = store.ServiceFee,
                        ServiceFeeTaxRate = store.ServiceFeeTaxRate,
                        State = store.State,
                        StoreId = store.StoreId,
                        VendorId = store.VendorId,
                        Zip = store.Zip
                    };
                    // The log line holds the full serialized store record for each successful
                    // call.
                    LogHelper.Instance.Log("EngineCoreController.GetStoreInfo result=" + JsonConvert.SerializeObject(response.Content));
                }
            });

            response.SetResponseTime((int?)timer?.ElapsedMilliseconds);
            return Request.CreateResponse(response.StatusCode, response, Configuration.Formatters.JsonFormatter);
        }

        [HttpGet]
        [Route("api/enginecore/getpreferencevalue")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, Type = typeof(GetPreferenceValueResponse))]
        [SwaggerResponse(System.Net.HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> GetPreferenceValue(string pageName, string settingName)
        {
            Stopwatch timer = Stopwatch.StartNew();
            GetPreferenceValueResponse response = new GetPreferenceValueResponse();

            await Task.Run(() =>
            {
                // The value is read as a string keyed by page and setting name. Without a
                // preference service, result is null, so Content is null and the log shows an
                // empty result.
                var result = ServiceLocator.Instance.GetService<IPreferenceService>()?.GetValue<string>(pageName, settingName);
                response.Content = result;
                LogHelper.Instance.Log($"EngineCoreController.GetPreferenceValue pageName={pageName}, settingName={settingName}, result={result}");
            });

            response.SetResponseTime((int?)timer?.ElapsedMilliseconds);
            return Request.CreateResponse(response.StatusCode, response, Configuration.Formatters.JsonFormatter);
        }

        [HttpGet]
        [Route("api/enginecore/machinesettingvalue")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, Type = typeof(MachineSettingValueResponse))]
        [SwaggerResponse(System.Net.HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> GetMachineSettingValue(string settingPath, string settingName)
        {
            Stopwatch timer = Stopwatch.StartNew();
            // Path and name are echoed back before any lookup, so the reply identifies the
            // requested setting even when no value is found.
            MachineSettingValueResponse response = new MachineSettingValueResponse
            {
                SettingPath = settingPath,
                SettingName = settingName
            };

            await Task.Run(() =>
            {
                // Without a settings store, result is null, Content is null and the log shows an
                // empty result.
                var result = ServiceLocator.Instance.GetService<IMachineSettingsStore>()?.GetValue<string>(settingPath, settingName);
                response.Content = result;
                LogHelper.Instance.Log($"EngineCoreController.GetMachineSettingValue settingPath={settingPath}, settingName={settingName}, result={result}");
            });

            response.SetResponseTime((int?)timer?.ElapsedMilliseconds);
            return Request.CreateResponse(response.StatusCode, response, Configuration.Formatters.JsonFormatter);
        }

        [HttpPost]
        [Route("api/enginecore/machinesettingvalue")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, Type = typeof(MachineSettingValueResponse))]
        [SwaggerResponse(System.Net.HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> SetMachineSettingValue(string settingPath, string settingName, string value)
        {
            Stopwatch timer = Stopwatch.StartNew();
            MachineSettingValueResponse response = new MachineSettingValueResponse
            {
                SettingPath = settingPath,
                SettingName = settingName
            };

            await Task.Run(() =>
            {
                // If no settings store is registered, this call is skipped without an error.
                ServiceLocator.Instance.GetService<IMachineSettingsStore>()?.SetValue<string>(settingPath, settingName, value);
                // Content is taken from the submitted value, not read back from the store.
                response.Content = value;
                LogHelper.Instance.Log($"EngineCoreController.SetMachineSettingValue settingPath={settingPath}, settingName={settingName}, value={value}");
            });

            response.SetResponseTime((int?)timer?.ElapsedMilliseconds);
            return Request.CreateResponse(response.StatusCode, response, Configuration.Formatters.JsonFormatter);
        }

        [HttpGet]
        [Route("api/enginecore/applicationstatevalue")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, Type = typeof(ApplicationStateValueResponse))]
        [SwaggerResponse(System.Net.HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> GetApplicationStateValue(string settingName)
        {
            Stopwatch timer = Stopwatch.StartNew();
            ApplicationStateValueResponse response = new ApplicationStateValueResponse
            {
                SettingName = settingName
            };

            await Task.Run(() =>
            {
                var applicationState = ServiceLocator.Instance.GetService<IApplicationState>();

                // Only the exact, case-sensitive name "IsStandAlone" is recognized; any other name
                // leaves Content unset and only the log line runs.
                if (settingName == "IsStandAlone")
                {
                    // bool.ToString yields "True" or "False".
                    response.Content = applicationState.IsStandAlone.ToString();
                }

                LogHelper.Instance.Log($"EngineCoreController.GetApplicationStateValue settingName={settingName}, result={response.Content}");
            });

            response.SetResponseTime((int?)timer?.ElapsedMilliseconds);
            return Request.CreateResponse(response.StatusCode, response, Configuration.Formatters.JsonFormatter);
        }

        [HttpPost]
        [Route("api/enginecore/applicationstatevalue")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, Type = typeof(ApplicationStateValueResponse))]
        [SwaggerResponse(System.Net.HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> SetApplicationStateValue(string settingName, string value)
        {
            Stopwatch timer = Stopwatch.StartNew();
            ApplicationStateValueResponse response = new ApplicationStateValueResponse
            {
                SettingName = settingName
            };

            await Task.Run(() =>
            {
                var applicationState = ServiceLocator.Instance.GetService<IApplicationState>();

                if (settingName == "IsStandAlone")
                {
                    bool isStandAloneValue;
                    // bool.TryParse accepts "true" or "false" in any casing, with surrounding
                    // whitespace. Input such as "yes" or "1" fails, which leaves the flag
                    // unchanged and Content unset.
                    if (bool.TryParse(value, out isStandAloneValue))
                    {
                        applicationState.IsStandAlone = isStandAloneValue;
                        // Content is read back from the state object after the assignment, so it
                        // shows the value the property now holds.
                        response.Content = applicationState.IsStandAlone.ToString();
                    }
                }

                // The log records response.Content, so a rejected value shows up as empty and not
                // as the raw input.
                LogHelper.Instance.Log($"EngineCoreController.SetApplicationStateValue settingName={settingName}, value={response.Content}");
            });

            response.SetResponseTime((int?)timer?.ElapsedMilliseconds);
            return Request.CreateResponse(response.StatusCode, response, Configuration.Formatters.JsonFormatter);
        }
    }
}
