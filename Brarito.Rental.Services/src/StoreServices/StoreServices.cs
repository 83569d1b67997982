/*
 * Exposes kiosk store settings and installer lookups. Most properties read and write keys in the
 * "Store" section of the machine settings store, resolving it through the service locator on each
 * access, so nothing is cached in this class; Environment and Application also push a new value
 * into the resource bundle service's filter. The four lookup methods each run on a thread-pool
 * task, call the kiosk client service's installer API, build a RemoteServiceResult and queue it
 * with the caller's callback instead of returning it. m_working counts these tasks while they run.
 * The Get, Should and Set methods wrap the properties.
 */
using Brarito.Core;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.StoreServices
{
    /// <summary>
    /// Services Store session data
    /// </summary>
    public class StoreServices : IStoreServices
    {
        #region Protected Fields

        /// <summary>
        /// The number of current background operations
        /// </summary>
        protected int m_working = 0;

        #endregion

        #region Properties

        /// <summary>
        /// Should we run an initial inventory scan and a send inventory sync
        /// </summary>
        public bool RunInitialSync
        {
            // false is passed as the default, so the initial scan and sync happen only once
            // something stores true, for example SetRunInitialSync.
            get => ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>().GetValue("Store", "RunInitialSync", false);
            set => ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>().SetValue("Store", "RunInitialSync", value);
        }

        /// <summary>
        /// Should the kiosk's clock follow the server's (031's health listener reads it)
        /// </summary>
        public bool SynchronizeTimeToServer
        {
            // Unlike RunInitialSync this defaults to true, so syncing is on unless false has been
            // stored.
            get => ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>().GetValue("Store", "SynchronizeTimeToServer", true);
            set => ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>().SetValue("Store", "SynchronizeTimeToServer", value);
        }

        /// <summary>
        /// Is this kiosk in StandAlone mode
        /// </summary>
        public bool IsStandAlone
        {
            // Not kept in machine settings but forwarded to the shared application state, which is
            // also where the lookups' stand_alone value comes from.
            get => ServiceLocator.Instance.GetService<IApplicationState>().IsStandAlone;
            set => ServiceLocator.Instance.GetService<IApplicationState>().IsStandAlone = value;
        }

        /// <summary>
        /// The store number as a string
        /// </summary>
        public string StoreNumberString
        {
            // Reads through the StoreNumberString helper rather than GetValue, while the setter
            // writes the Store/ID key directly.
            get => global::Brarito.KioskEngine.ComponentModel.StringExtensionMethods.StoreNumberString(ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>());
            set => ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>().SetValue("Store", "ID", value);
        }

        /// <summary>
        /// The store number as an integer
        /// </summary>
        public int StoreNumberInteger
        {
            get
            {
                // Same source as StoreNumberString, then parsed: "1234" gives 1234, while null,
                // empty, non-numeric or out-of-range text falls through to 0.
                string s = global::Brarito.KioskEngine.ComponentModel.StringExtensionMethods.StoreNumberString(ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>());
                if (int.TryParse(s, out int result))
                {
                    return result;
                }

                return default;
            }
        }

        /// <summary>
        /// The Store's environment
        /// </summary>
        public string Environment
        {
            // No default is passed here, so the result is whatever GetValue gives for this key.
            get => ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>().GetValue<string>("Store", "Environment");
            set
            {
                // The setting is saved before the bundle filter is touched, so it changes even
                // when no resource bundle service is registered.
                ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>().SetValue("Store", "Environment", value);

                var service = ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IResourceBundleService>();

                // The bundle service is optional; without it only the stored setting changes.
                if (service != null)
                {
                    // Keeps the bundle filter's environment entry equal to the value just saved.
                    service.Filter["environment"] = value;
                }
            }
        }

        /// <summary>
        /// The Store's Application
        /// </summary>
        public string Application
        {
            get => ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>().GetValue<string>("Store", "Application");
            set
            {
                // Same order as Environment: save first, then update the filter's application
                // entry if the service exists.
                ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>().SetValue("Store", "Application", value);
                var service = ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IResourceBundleService>();

                if (service != null)
                {
                    service.Filter["application"] = value;
                }
            }
        }

        /// <summary>
        /// The Store's Reboot time
        /// </summary>
        public string RebootTime
        {
            get
            {
                // Resolved once and reused because this getter may both read and write the
                // setting.
                var machineSettingsStore = ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>();
                var value = machineSettingsStore.GetValue<string>("Store", "RebootTime");

                // A first read with nothing stored creates a time and saves it, so later reads and
                // GetRebootTime see the same value.
                if (string.IsNullOrEmpty(value))
                {
                    var hourPart = IdHelper.GeneratePseudoUniqueId(1, "12345");
                    var minutePart = IdHelper.GeneratePseudoUniqueId(2, "012345");
                    // Both parts are parsed and zero-padded to two digits, e.g. parts "3" and "7"
                    // become "03:07"; a part that is not numeric makes int.Parse throw.
                    value = $"{int.Parse(hourPart):00}:{int.Parse(minutePart):00}";
                    // Saving the generated time keeps it fixed for this kiosk, so it is not made
                    // again on each read.
                    machineSettingsStore.SetValue("Store", "RebootTime", value);
                }

                return value;
            }
            // Storing null or empty makes the next read generate and save a new time.
            set => ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>().SetValue("Store", "RebootTime", value);
        }

        /// <summary>
        /// The type of inital sync to run
        /// </summary>
        public string InitialSyncType
        {
            // Defaults to "Foreground" when nothing is stored.
            get => ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>().GetValue("Store", "InitialSyncType", "Foreground");
            set => ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.IMachineSettingsStore>().SetValue("Store", "InitialSyncType", value);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the Store's environment
        /// </summary>
        public string GetEnvironment()
        {
            return Environment;
        }

        /// <summary>
        /// Gets the Store's application
        /// </summary>
        public string GetApplication()
        {
            return Application;
        }

        /// <summary>
        /// Gets the Reboot Time for the Store
        /// </summary>
        public DateTime? GetRebootTime()
        {
            // A time-only string such as "03:07" parses to today's date at that time; text that
            // does not parse gives null. Reading RebootTime here may create and save a time.
            return DateTime.TryParse(RebootTime, out DateTime rebootTime) ? rebootTime : (DateTime?)null;
        }

        /// <summary>
        /// Gets whether or not we should run initial inventory scans
        /// </summary>
        public bool ShouldRunInitialSync()
        {
            return RunInitialSync;
        }

        /// <summary>
        /// Gets the store's initial sync type
        /// </summary>
        public string GetInitialSyncType()
        {
            return InitialSyncType;
        }

        /// <summary>
        /// Tells the Shell whether or not it should run the initial sync.
        /// </summary>
        /// <param name="flag"></param>
        public void SetRunInitialSync(bool flag)
        {
            // Saved through RunInitialSync, so the flag stays until set again.
            RunInitialSync = flag;
        }

        /// <summary>
        /// Gets the list of states that need to have new kisoks installed.
        /// </summary>
        public void GetPendingStates(global::Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback completeCallback)
        {
            // Returns at once; the request and the callback run on a thread-pool task, so the
            // caller gets its answer only through completeCallback.
            Task.Run(() =>
            {
                using (ExecutionTimer timer = new ExecutionTimer())
                {
                    var result = new RemoteServiceResult();

                    // is_online and an empty states list are set before the call, so the callback
                    // finds both keys even when the request fails.
                    result.Properties["is_online"] = true;
                    result.Properties["states"] = new List<IState>();
                    try
                    {
                        // Raised inside the try and lowered in the innermost finally, so the
                        // counter goes back down in every outcome.
                        Interlocked.Increment(ref m_working);
                        var service = ServiceLocator.Instance.GetService<IKioskClientService>();

                        LogHelper.Instance.Log($"Live call to KioskClientService GetPendingStates, URL: {ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl}");

                        // Runs synchronously on this background thread.
                        var pendingStatesResult = service.Installer.GetPendingStates();

                        // A null response marks failure and returns early; the finally blocks
                        // still run, so the callback is queued with Success false and an empty
                        // list.
                        if (pendingStatesResult == null)
                        {
                            LogHelper.Instance.Log("ProxyService GetPendingStates api returned a null response");
                            result.Success = false;
                            return;
                        }

                        // Success mirrors the API's flag, but the states are copied whatever that
                        // flag is.
                        result.Success = pendingStatesResult.Success;
                        // Reads back the list created above so it is filled in place.
                        List<IState> states = result.Properties["states"] as List<IState>;

                        // Each returned state becomes a nested State, with its Description stored
                        // as Name.
                        pendingStatesResult.States.ForEach(s => states.Add(new State { Id = s.Id, Name = s.Description }));
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and swallowed; Success is not set here, so it
                        // keeps any value assigned before the throw, and the list may be partly
                        // filled.
                        LogHelper.Instance.Log($"An unhandled exception was raised in ProxyServiceStoreServices.GetPendingStates.", ex);
                    }
                    finally
                    {
                        try
                        {
                            // Timing, stand_alone and queuing happen in every outcome: success,
                            // null response or exception.
                            result.ExecutionTime = timer.Elapsed;
                            result.Properties["stand_alone"] = IsStandAlone;
                            // If no callback service is registered, ?. skips the queue and
                            // completeCallback is never called.
                            ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.ICallbackService>()?.EnqueueCallback(new global::Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = result,
                                Message = $"Invoking completeCallback from ProxyServiceStoreServices.GetPendingStates."
                            });
                        }
                        finally
                        {
                            // Nested finally so the count drops even if reading IsStandAlone or
                            // queuing the callback throws.
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }
        #endregion

        #region GetPendingBanners

        /// <summary>
        /// Gets the list of banners that need to have new kisoks installed for a specific state.
        /// </summary>
        public void GetPendingBanners(int stateId, global::Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback completeCallback)
        {
            // Same background pattern as GetPendingStates: preset keys, one installer call, then
            // timing, stand_alone and the queued callback in the finally.
            Task.Run(() =>
            {
                using (ExecutionTimer timer = new ExecutionTimer())
                {
                    var result = new RemoteServiceResult();

                    result.Properties["is_online"] = true;
                    // Created up front so the callback always finds a banners key, empty on
                    // failure.
                    result.Properties["banners"] = new List<IBanner>();

                    try
                    {
                        Interlocked.Increment(ref m_working);
                        var service = ServiceLocator.Instance.GetService<IKioskClientService>();

                        LogHelper.Instance.Log($"Live call to KioskClientService GetPendingBanners, URL: {ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl}");

                        // stateId is passed straight through without any range check.
                        var pendingBannersResult = service.Installer.GetPendingBannersForState(stateId);

                        // Early return still runs the finally blocks, so the callback gets Success
                        // false and no banners.
                        if (pendingBannersResult == null)
                        {
                            LogHelper.Instance.Log("ProxyService GetPendingBanners api returned a null response");
                            result.Success = false;

                            return;
                        }

                        // The API's Success flag is copied, and banners are added even when it is
                        // false.
                        result.Success = pendingBannersResult.Success;
                        List<IBanner> banners = result.Properties["banners"] as List<IBanner>;

                        // Each response banner is copied into a nested Banner by Id and Name.
                        pendingBannersResult.Banners.ForEach(b => banners.Add(new Banner { Id = b.Id, Name = b.Name }));
                    }
                    catch (Exception ex)
                    {
                        // Logged and swallowed; Success keeps any value set before the throw.
                        LogHelper.Instance.Log($"An unhandled exception was raised in StoreServicesProxy.GetPendingBanners.", ex);
                    }
                    finally
                    {
                        try
                        {
                            result.ExecutionTime = timer.Elapsed;
                            // stand_alone is read at completion time, so it reflects the mode when
                            // the callback is queued, not when the call started.
                            result.Properties["stand_alone"] = IsStandAlone;
                            // Skipped without a callback service, in which case completeCallback
                            // never runs.
                            ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.ICallbackService>()?.EnqueueCallback(new global::Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = result,
                                Message = $"Invoking completeCallback from StoreServicesProxy.GetPendingBanners."
                            });
                        }
                        finally
                        {
                            // Decrement pairs with the increment in the try, whatever happens
                            // while queuing.
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }
        #endregion

        #region protected sealed class State

        /// <summary>
        /// Implements the IState interface
        /// </summary>
        protected sealed class State : IState
        {
            #region Properties

            /// <summary>
            /// Filled by GetPendingStates from each response entry.
            /// </summary>
            public int Id { get; set; }
            public string Name { get; set; }

            #endregion
        }
        #endregion

        #region GetPendingStores
        /// <summary>
        /// Gets the list of stores that need to have new kisoks installed for a specific state and banner.
        /// </summary>
        public void GetPendingStores(int bannerId, int stateId, global::Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback completeCallback)
        {
            // Same background pattern as the other lookups, keyed by a banner and a state.
            Task.Run(() =>
            {
                using (ExecutionTimer timer = new ExecutionTimer())
                {
                    var result = new RemoteServiceResult();

                    result.Properties["is_online"] = true;
                    // Preset empty so the callback always has a stores key.
                    result.Properties["stores"] = new List<IStore>();

                    try
                    {
                        Interlocked.Increment(ref m_working);
                        var service = ServiceLocator.Instance.GetService<IKioskClientService>();

                        LogHelper.Instance.Log($"Live call to KioskClientService GetPendingStores, URL: {ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl}");

                        // The installer API takes stateId first, while this method's parameters
                        // list bannerId first.
                        var pendingKiosksResult = service.Installer.GetPendingKiosksForStateAndBanner(stateId, bannerId);

                        // A null response sets Success false and returns; the finally still queues
                        // the callback with an empty list.
                        if (pendingKiosksResult == null)
                        {
                            LogHelper.Instance.Log("ProxyService GetPendingKiosksForStateAndBanner api returned a null response");
                            result.Success = false;

                            return;
                        }

                        result.Success = pendingKiosksResult.Success;
                        List<IStore> stores = result.Properties["stores"] as List<IStore>;

                        // Every field of each pending kiosk is copied one to one into a nested
                        // Store.
                        pendingKiosksResult.PendingKiosks.ForEach(k => stores.Add(new Store { Id = k.Id, City = k.City, State = k.State, ZipCode = k.ZipCode, DueTime = k.DueTime, Address = k.Address, MarketName = k.MarketName, KaseyaMarketName = k.KaseyaMarketName}));
                    }
                    catch (Exception ex)
                    {
                        // Logged and swallowed; entries added before the throw stay in the list.
                        LogHelper.Instance.Log($"An unhandled exception was raised in StoreServicesProxy.GetPendingStores.", ex);
                    }
                    finally
                    {
                        try
                        {
                            result.ExecutionTime = timer.Elapsed;
                            result.Properties["stand_alone"] = IsStandAlone;
                            // Queued only if a callback service is registered.
                            ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.ICallbackService>()?.EnqueueCallback(new global::Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = result,
                                Message = $"Invoking completeCallback from StoreServicesProxy.GetPendingStores."
                            });
                        }
                        finally
                        {
                            // Keeps m_working balanced for this task.
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }
        #endregion

        #region protected sealed class Banner

        /// <summary>
        /// Implements the IBanner interface
        /// </summary>
        protected sealed class Banner : IBanner
        {
            #region Properties

            /// <summary>
            /// Filled by GetPendingBanners from each response entry.
            /// </summary>
            public int Id { get; set; }
            public string Name { get; set; }

            #endregion
        }
        #endregion

        #region protected sealed class Store

        /// <summary>
        /// Implements the IStore interface
        /// </summary>
        protected sealed class Store : IStore
        {
            #region Properties

            /// <summary>
            /// Each field mirrors the pending kiosk entry of the same name copied in
            /// GetPendingStores.
            /// </summary>
            public int Id { get; set; }
            public string City { get; set; }
            public string State { get; set; }
            public string ZipCode { get; set; }
            public string DueTime { get; set; }
            public string Address { get; set; }
            public string MarketName { get; set; }
            public string KaseyaMarketName { get; set; }

            #endregion
        }
        #endregion

        /// <summary>
        /// Gets the market designation for the store
        /// </summary>
        public void GetOpsMarket(string storeNumber, global::Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallback completeCallback)
        {
            // Unlike the other lookups this one always answers: on any failure it reports fallback
            // market values instead of empty results.
            Task.Run(() =>
            {
                using (ExecutionTimer timer = new ExecutionTimer())
                {
                    // No keys are preset; the try on success and the catch on failure each write
                    // is_online, ops_market and kaseya_server.
                    var result = new RemoteServiceResult();

                    try
                    {
                        Interlocked.Increment(ref m_working);
                        var service = ServiceLocator.Instance.GetService<IKioskClientService>();

                        LogHelper.Instance.Log($"Live call to KioskClientService GetOpsMarket, URL: {ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl}");

                        // int.Parse throws on a null or non-numeric store number, which lands in
                        // the catch and gives the fallback values.
                        var opsMarketResult = service.Installer.GetOpsMarketForKiosk(int.Parse(storeNumber));

                        // A null response would throw on .Success here and reach the same catch.
                        result.Success = opsMarketResult.Success;
                        result.Properties["is_online"] = true;
                        result.Properties["ops_market"] = opsMarketResult.OpsMarket;
                        result.Properties["kaseya_server"] = opsMarketResult.KaseyaServer;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log($"An unhandled exception was raised in StoreServicesProxy.GetOpsMarket.", ex);
                        // Failure reports offline, with named fallbacks so the callback always has
                        // a market and server to use.
                        result.Success = false;
                        result.Properties["is_online"] = false;
                        result.Properties["ops_market"] = "UnNamed"; // Default when the market lookup fails
                        result.Properties["kaseya_server"] = "Kaseya6"; // Default when the market lookup fails
                    }
                    finally
                    {
                        try
                        {
                            // Runs for both the success and the fallback result before queuing.
                            result.ExecutionTime = timer.Elapsed;
                            result.Properties["stand_alone"] = IsStandAlone;
                            // If no callback service is registered, the result is dropped and
                            // completeCallback is not called.
                            ServiceLocator.Instance.GetService<global::Brarito.KioskEngine.ComponentModel.ICallbackService>()?.EnqueueCallback(new global::Brarito.KioskEngine.ComponentModel.KioskServices.RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = result,
                                Message = $"Invoking completeCallback from StoreServicesProxy.GetOpsMarket."
                            });
                        }
                        finally
                        {
                            // Lowered even if queuing throws, pairing with the increment at the
                            // start of the try.
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }
    }
}
