/*
 * Exposes kiosk store settings kept in IMachineSettingsStore and runs four installer lookups in
 * the background: pending states, banners for a state, stores for a banner and state, and a
 * store's ops market. Each public lookup reads
 * IConfiguration.SendInstallerApisToKioskClientService on every call. It then hands off to a KCS
 * worker, which calls IKioskClientService.Installer inside Task.Run, or to a KS worker, which
 * sends a typed message through KioskServicesProxy on the thread pool. Every worker builds a
 * RemoteServiceResult, adds ExecutionTime and stand_alone, and queues it with the caller's
 * callback on ICallbackService instead of returning it. Workers share only the m_working counter,
 * which CanSwitch reads.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Installer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Brarito.KioskServices.Proxy
{
    /// <summary>
    /// Apart from m_working, no state is kept in fields. Every property goes through ServiceLocator
    /// on each access, so a value written through one property is what the next read of the same
    /// setting returns, and nothing here can go out of date.
    /// </summary>
    internal class StoreServices : IStoreServices
    {
        /// <summary>
        /// Number of lookup workers currently inside their body. Each worker increments it with
        /// Interlocked as the first step inside its try and decrements it in the innermost finally,
        /// so it returns to its earlier value even when the remote call, the result building or the
        /// enqueue throws. The increment happens only once the worker starts running, so a lookup
        /// that is still queued is not yet counted.
        /// </summary>
        protected int m_working;

        /// <summary>
        /// True only when no worker is between its increment and decrement. The value is a snapshot
        /// read without Interlocked, so a worker may start right after this returns true.
        /// </summary>
        public bool CanSwitch() => m_working == 0;

        /// <summary>
        /// Returns the stored Store/Environment value, or null when none has ever been stored.
        /// </summary>
        public string GetEnvironment() => Environment;

        /// <summary>
        /// Returns the stored Store/Application value, or null when none has been stored.
        /// </summary>
        public string GetApplication() => Application;

        public DateTime? GetRebootTime()
        {
            // Goes through the RebootTime property, so the first call on a kiosk with no stored
            // time also generates and persists one. A time-only string such as "03:45" parses to
            // that time on the current date. A stored value that does not parse yields null
            // instead of throwing.
            return DateTime.TryParse(RebootTime, out DateTime result) ? new DateTime?(result) : new DateTime?();
        }

        /// <summary>
        /// Reads the Store/RunInitialSync flag, which is false when it was never written.
        /// </summary>
        public bool ShouldRunInitialSync() => RunInitialSync;

        /// <summary>
        /// Falls back to "Foreground" when no sync type is stored.
        /// </summary>
        public string GetInitialSyncType() => InitialSyncType;

        /// <summary>
        /// Writes straight through to the settings store, so ShouldRunInitialSync sees the new
        /// value at once.
        /// </summary>
        public void SetRunInitialSync(bool flag) => RunInitialSync = flag;

        /// <summary>
        /// Defaults to false. With no stored value, every lookup takes its simulated branch,
        /// reports success with empty lists or placeholder ops-market values, and makes no remote
        /// call. Each worker reads it once after incrementing m_working, so a change only affects
        /// workers that have not yet reached that check.
        /// </summary>
        public bool LiveCall
        {
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Store Services", nameof(LiveCall), false);
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Store Services", nameof(LiveCall), value);
        }

        /// <summary>
        /// Stored under the Store section, while LiveCall and the pending arrays are stored under
        /// Remote Services\Store Services.
        /// </summary>
        public bool RunInitialSync
        {
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Store", nameof(RunInitialSync), false);
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Store", nameof(RunInitialSync), value);
        }

        /// <summary>
        /// Delegates to IApplicationState instead of the settings store. KS workers consult it
        /// through IsServicesOnline before any live call, and every worker copies it into the
        /// stand_alone property of its result in its finally block.
        /// </summary>
        public bool IsStandAlone
        {
            get => ServiceLocator.Instance.GetService<IApplicationState>().IsStandAlone;
            set => ServiceLocator.Instance.GetService<IApplicationState>().IsStandAlone = value;
        }

        /// <summary>
        /// The getter uses the StoreNumberString() helper on the settings store, while the setter
        /// writes Store/ID directly.
        /// </summary>
        public string StoreNumberString
        {
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().StoreNumberString();
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Store", "ID", value);
        }

        /// <summary>
        /// Yields 0 when the store number is null, empty or not a whole number. For example, "0123"
        /// gives 123 and "12A" gives 0, so 0 cannot be told apart from a missing number.
        /// </summary>
        public int StoreNumberInteger => int.TryParse(ServiceLocator.Instance.GetService<IMachineSettingsStore>().StoreNumberString(), out int result) ? result : 0;

        public string Environment
        {
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Store", nameof(Environment), null);
            // Writes the setting first. Then, only if an IResourceBundleService is registered,
            // sets its "environment" filter to the same value; without that service only the
            // setting changes.
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Store", nameof(Environment), value);
                IResourceBundleService resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
                if (resourceBundleService != null)
                    resourceBundleService.Filter["environment"] = value;
            }
        }

        public string Application
        {
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Store", nameof(Application), null);
            // Same two-step write as Environment, with the filter key "application".
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Store", nameof(Application), value);
                IResourceBundleService resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
                if (resourceBundleService != null)
                    resourceBundleService.Filter["application"] = value;
            }
        }

        public string RebootTime
        {
            // Assigns a reboot time lazily on first read and returns the stored string unchanged
            // on later reads.
            get
            {
                IMachineSettingsStore service = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
                string str = service.GetValue<string>("Store", nameof(RebootTime), null);
                // Null and empty both count as unset, so setting RebootTime to "" makes the next
                // read generate a fresh time.
                if (string.IsNullOrEmpty(str))
                {
                    string uniqueId1 = IdHelper.GeneratePseudoUniqueId(1, "12345");
                    string uniqueId2 = IdHelper.GeneratePseudoUniqueId(2, "012345");
                    // Both generated strings are parsed with int.Parse, which throws if either is
                    // not numeric. The 00 format pads each part to two digits, so strings "3" and
                    // "07" give "03:07".
                    str = $"{int.Parse(uniqueId1):00}:{int.Parse(uniqueId2):00}";
                    // Persisting the generated value keeps every later read, and GetRebootTime, on
                    // the same time instead of drawing a new one.
                    service.SetValue("Store", nameof(RebootTime), str);
                }
                return str;
            }
            // Stored as given, without validation. A value that is not a time makes GetRebootTime
            // return null.
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Store", nameof(RebootTime), value);
        }

        public string[] PendingStates
        {
            // Stored string arrays that read as an empty array when absent. The lookup methods in
            // this class neither read nor write them; lookup results only travel through
            // callbacks.
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Store Services", nameof(PendingStates), new string[0]);
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Store Services", nameof(PendingStates), value);
        }

        public string[] PendingBanners
        {
            // Same storage pattern and empty-array default as PendingStates.
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Store Services", nameof(PendingBanners), new string[0]);
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Store Services", nameof(PendingBanners), value);
        }

        public string[] PendingStores
        {
            // Same storage pattern and empty-array default as PendingStates.
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Store Services", nameof(PendingStores), new string[0]);
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Store Services", nameof(PendingStores), value);
        }

        public string InitialSyncType
        {
            // Defaults to "Foreground", matching what GetInitialSyncType reports on a kiosk with
            // no stored value.
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Store", nameof(InitialSyncType), "Foreground");
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Store", nameof(InitialSyncType), value);
        }

        public bool SynchronizeTimeToServer
        {
            // Defaults to true, unlike LiveCall and RunInitialSync, which default to false.
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Store", nameof(SynchronizeTimeToServer), true);
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Store", nameof(SynchronizeTimeToServer), value);
        }

        public void GetPendingStates(RemoteServiceCallback completeCallback)
        {
            // Returns immediately. The flag is read on every call, so changing it redirects the
            // next lookup to the other backend. The result reaches completeCallback only through
            // ICallbackService, with the list under "states".
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendInstallerApisToKioskClientService)
            {
                KCSGetPendingStates(completeCallback);
                return;
            }

            KSGetPendingStates(completeCallback);
        }

        public void GetPendingBanners(
          int stateId,
          RemoteServiceCallback completeCallback)
        {
            // stateId is passed through unchecked to whichever backend the flag selects. Results
            // arrive under "banners".
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendInstallerApisToKioskClientService)
            {
                KCSGetPendingBanners(stateId, completeCallback);
                return;
            }

            KSGetPendingBanners(stateId, completeCallback);
        }

        public void GetPendingStores(
          int bannerId,
          int stateId,
          RemoteServiceCallback completeCallback)
        {
            // Both workers receive bannerId and stateId by name. The KCS installer call takes them
            // in the opposite order, stateId first.
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendInstallerApisToKioskClientService)
            {
                KCSGetPendingStores(bannerId, stateId, completeCallback);
                return;
            }

            KSGetPendingStores(bannerId, stateId, completeCallback);
        }

        public void GetOpsMarket(string storeNumber, RemoteServiceCallback completeCallback)
        {
            // storeNumber is parsed inside the worker, not here. A non-numeric value is not
            // rejected at this point; it comes back as a failed result carrying the placeholder
            // ops_market and server values.
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendInstallerApisToKioskClientService)
            {
                KCSGetOpsMarket(storeNumber, completeCallback);
                return;
            }

            KSGetOpsMarket(storeNumber, completeCallback);
        }

        /// <summary>
        /// Does no setup, because all data is read through ServiceLocator when needed.
        /// </summary>
        internal StoreServices()
        {
        }

        /// <summary>
        /// Queued with Task.Run and never consults IsServicesOnline, so stand-alone mode or a busy
        /// server does not stop the call, and is_online stays true.
        /// </summary>
        private void KCSGetPendingStates(RemoteServiceCallback completeCallback)
        {
            Task.Run(() =>
            {
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    // Defaults are set before the try, so the catch and finally paths still
                    // deliver a result containing is_online and an empty states list.
                    RemoteServiceResult remoteResult = new RemoteServiceResult();
                    remoteResult.Properties["is_online"] = true;
                    remoteResult.Properties["states"] = new List<IState>();

                    try
                    {
                        // Paired with the decrement in the innermost finally. Every exit from this
                        // worker body passes through that finally.
                        Interlocked.Increment(ref m_working);
                        if (LiveCall)
                        {
                            IKioskClientService service = ServiceLocator.Instance.GetService<IKioskClientService>();
                            LogHelper.Instance.Log("Live call to KioskClientService GetPendingStates, URL: {0}", ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);
                            // A null response is handled as a failure with an empty list. An
                            // exception from the service or its transport goes to the catch below.
                            PendingStatesResponse states = service.Installer.GetPendingStates();
                            if (states == null)
                            {
                                LogHelper.Instance.Log("ProxyService GetPendingStates api returned a null response");
                                remoteResult.Success = false;
                            }
                            else
                            {
                                // Success is copied before the list is filled. If building the
                                // list then throws, the catch keeps that Success value along with
                                // whatever states were already added.
                                remoteResult.Success = states.Success;
                                // This is the same list instance already stored in Properties, so
                                // items added to it show up in the result without reassigning the
                                // key.
                                var pendingStates = remoteResult.Properties["states"] as List<IState>;
                                // The response's Description becomes the state's Name.
                                states.States.ForEach(s => pendingStates.Add(new State() { Id = s.Id, Name = s.Description }));
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating call to ProxyServiceStoreServices.GetPendingStates.");
                            // Simulated branch: no remote call, Success true, states list left
                            // empty.
                            remoteResult.Success = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only logs. Success is not touched, so the callback still fires with
                        // whatever Success value was reached before the exception.
                        LogHelper.Instance.Log("An unhandled exception was raised in ProxyServiceStoreServices.GetPendingStates.", ex);
                    }
                    finally
                    {
                        try
                        {
                            // Read before the using block disposes the timer, so ExecutionTime
                            // covers the whole call, including any failure.
                            remoteResult.ExecutionTime = executionTimer.Elapsed;
                            remoteResult.Properties["stand_alone"] = IsStandAlone;
                            // Queues the callback instead of calling it directly. If no
                            // ICallbackService is registered, the ?. skips the enqueue and
                            // completeCallback is never invoked for this lookup.
                            ServiceLocator.Instance.GetService<ICallbackService>()?.EnqueueCallback(new RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = remoteResult,
                                Message = "Invoking completeCallback from ProxyServiceStoreServices.GetPendingStates."
                            });
                        }
                        finally
                        {
                            // Inner finally: the count drops even if reading IsStandAlone or
                            // enqueueing throws, so CanSwitch is not left false by a failed
                            // delivery.
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }

        private void KSGetPendingStates(RemoteServiceCallback completeCallback)
        {
            // Runs on ThreadPool.QueueUserWorkItem and talks to KioskServicesProxy with
            // dictionary-shaped replies. Unlike the KCS worker, it checks IsServicesOnline first.
            ThreadPool.QueueUserWorkItem(o =>
            {
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    RemoteServiceResult remoteResult = new RemoteServiceResult();
                    remoteResult.Properties["is_online"] = true;
                    remoteResult.Properties["states"] = new List<IState>();

                    try
                    {
                        Interlocked.Increment(ref m_working);
                        if (LiveCall)
                        {
                            if (IsServicesOnline)
                            {
                                LogHelper.Instance.Log("Live call to KioskServices GetPendingStates, URL: {0}", KioskServicesProxy.Instance.Url);
                                IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
                                // The anonymous object is the request message. MessageType selects
                                // the operation, a fresh MessageId is generated for each call, and
                                // EngineVersion and ProductVersion are looked up by key on the
                                // macro service.
                                IDictionary<string, object> dictionary = KioskServicesProxy.Instance.ExecuteMessage(
                                  new
                                  {
                                      MessageType = "GetPendingStates",
                                      MessageId = Guid.NewGuid(),
                                      EngineVersion = service["EngineVersion"],
                                      ProductVersion = service["ProductVersion"]
                                  });
                                // A missing Success key counts as failure. When the key is
                                // present, its value is unboxed with (bool), so a value of any
                                // other type throws into the catch.
                                remoteResult.Success = dictionary.ContainsKey("Success") && (bool)dictionary["Success"];
                                // server_name is set only when the reply carries ServerName, and
                                // only by KS workers, so consumers cannot rely on the key being
                                // present.
                                if (dictionary.ContainsKey("ServerName"))
                                    remoteResult.Properties["server_name"] = dictionary["ServerName"];
                                // Filled separately and stored only after the loop completes. If
                                // any item fails to convert, the result keeps the empty default
                                // list.
                                List<IState> stateList = new List<IState>();
                                if (dictionary.ContainsKey("States"))
                                {
                                    // States must be an ArrayList of string-keyed dictionaries. Id
                                    // is unboxed with (int), so it must be a boxed int, and a
                                    // missing Description becomes an empty string.
                                    foreach (IDictionary<string, object> state in (ArrayList)dictionary["States"])
                                    {
                                        stateList.Add(new State()
                                        {
                                            Id = (int)state["Id"],
                                            Name = state.ContainsKey("Description") ? (string)state["Description"] : string.Empty
                                        });
                                    }
                                }
                                remoteResult.Properties["states"] = stateList;
                            }
                            else
                            {
                                // Offline branch: no message is sent, Success is not assigned, and
                                // the empty states list stays in place. Only is_online changes.
                                LogHelper.Instance.Log("IsOnline is false or stand alone, not issuing realtime call to IStoreServices.GetPendingStates.");
                                remoteResult.Properties["is_online"] = false;
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating call to IStoreServices.GetPendingStates.");
                            // Simulated branch: nothing is sent, and the result reports success
                            // with an empty list.
                            remoteResult.Success = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in StoreServicesProxy.GetPendingStates.", ex);
                    }
                    finally
                    {
                        try
                        {
                            remoteResult.ExecutionTime = executionTimer.Elapsed;
                            remoteResult.Properties["stand_alone"] = IsStandAlone;
                            ServiceLocator.Instance.GetService<ICallbackService>()?.EnqueueCallback(new RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = remoteResult,
                                Message = "Invoking completeCallback from StoreServicesProxy.GetPendingStates."
                            });
                        }
                        finally
                        {
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Same shape as KCSGetPendingStates. It asks the installer for the banners of stateId and
        /// copies Id and Name into Banner objects under "banners", without any IsServicesOnline
        /// check.
        /// </summary>
        private void KCSGetPendingBanners(
          int stateId,
          RemoteServiceCallback completeCallback)
        {
            Task.Run(() =>
            {
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    RemoteServiceResult remoteResult = new RemoteServiceResult();
                    remoteResult.Properties["is_online"] = true;
                    remoteResult.Properties["banners"] = new List<IBanner>();

                    try
                    {
                        Interlocked.Increment(ref m_working);
                        if (LiveCall)
                        {
                            IKioskClientService service = ServiceLocator.Instance.GetService<IKioskClientService>();
                            LogHelper.Instance.Log("Live call to KioskClientService GetPendingBanners, URL: {0}", ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);
                            // A null response is reported as a failure with an empty banners list.
                            PendingBannersResponse banners = service.Installer.GetPendingBannersForState(stateId);
                            if (banners == null)
                            {
                                LogHelper.Instance.Log("ProxyService GetPendingBanners api returned a null response");
                                remoteResult.Success = false;
                            }
                            else
                            {
                                // Success is copied before the items are appended to the list
                                // already stored under "banners". An exception while appending
                                // leaves this Success value in place.
                                remoteResult.Success = banners.Success;
                                var pendingBanners = remoteResult.Properties["banners"] as List<IBanner>;
                                banners.Banners.ForEach(b => pendingBanners.Add(new Banner() { Id = b.Id, Name = b.Name }));
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating call to IStoreServices.GetPendingBanners.");
                            remoteResult.Success = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only logs. Success keeps the value it had when the exception was raised.
                        LogHelper.Instance.Log("An unhandled exception was raised in StoreServicesProxy.GetPendingBanners.", ex);
                    }
                    finally
                    {
                        try
                        {
                            remoteResult.ExecutionTime = executionTimer.Elapsed;
                            remoteResult.Properties["stand_alone"] = IsStandAlone;
                            ServiceLocator.Instance.GetService<ICallbackService>()?.EnqueueCallback(new RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = remoteResult,
                                Message = "Invoking completeCallback from StoreServicesProxy.GetPendingBanners."
                            });
                        }
                        finally
                        {
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Sends a GetPendingBanners message carrying StateId, gated by IsServicesOnline like the
        /// other KS workers.
        /// </summary>
        private void KSGetPendingBanners(
          int stateId,
          RemoteServiceCallback completeCallback)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    RemoteServiceResult remoteResult = new RemoteServiceResult();
                    remoteResult.Properties["is_online"] = true;
                    remoteResult.Properties["banners"] = new List<IBanner>();

                    try
                    {
                        Interlocked.Increment(ref m_working);
                        if (LiveCall)
                        {
                            if (IsServicesOnline)
                            {
                                LogHelper.Instance.Log("Live call to KioskServices GetPendingBanners, URL: {0}", KioskServicesProxy.Instance.Url);
                                IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
                                IDictionary<string, object> dictionary = KioskServicesProxy.Instance.ExecuteMessage(
                                  new
                                  {
                                      MessageType = "GetPendingBanners",
                                      MessageId = Guid.NewGuid(),
                                      StateId = stateId,
                                      EngineVersion = service["EngineVersion"],
                                      ProductVersion = service["ProductVersion"]
                                  });
                                // Same Success rule as the other KS workers: a missing key is
                                // false, and a non-bool value throws into the catch.
                                remoteResult.Success = dictionary.ContainsKey("Success") && (bool)dictionary["Success"];
                                if (dictionary.ContainsKey("ServerName"))
                                    remoteResult.Properties["server_name"] = dictionary["ServerName"];
                                List<IBanner> banners = new List<IBanner>();
                                if (dictionary.ContainsKey("Banners"))
                                {
                                    // Unlike states, Name has no fallback. It is cast directly, so
                                    // a non-string value throws, and because banners is stored
                                    // only after the loop, the result keeps the empty default
                                    // list.
                                    foreach (IDictionary<string, object> banner in (ArrayList)dictionary["Banners"])
                                    {
                                        banners.Add(new Banner()
                                        {
                                            Id = (int)banner["Id"],
                                            Name = (string)banner["Name"]
                                        });
                                    }
                                }
                                remoteResult.Properties["banners"] = banners;
                            }
                            else
                            {
                                LogHelper.Instance.Log("IsOnline is false or stand alone, not issuing realtime call to IStoreServices.GetPendingBanners.");
                                // Offline branch: Success is not assigned, and only is_online is
                                // set to false.
                                remoteResult.Properties["is_online"] = false;
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating call to IStoreServices.GetPendingBanners.");
                            remoteResult.Success = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in StoreServicesProxy.GetPendingBanners.", ex);
                    }
                    finally
                    {
                        try
                        {
                            remoteResult.ExecutionTime = executionTimer.Elapsed;
                            remoteResult.Properties["stand_alone"] = IsStandAlone;
                            ServiceLocator.Instance.GetService<ICallbackService>()?.EnqueueCallback(new RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = remoteResult,
                                Message = "Invoking completeCallback from StoreServicesProxy.GetPendingBanners."
                            });
                        }
                        finally
                        {
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Maps each pending kiosk returned by the installer into a Store under "stores". Like the
        /// other KCS workers, it skips the IsServicesOnline check.
        /// </summary>
        private void KCSGetPendingStores(
          int bannerId,
          int stateId,
          RemoteServiceCallback completeCallback)
        {
            Task.Run(() =>
            {
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    RemoteServiceResult remoteResult = new RemoteServiceResult();
                    remoteResult.Properties["is_online"] = true;
                    remoteResult.Properties["stores"] = new List<IStore>();

                    try
                    {
                        Interlocked.Increment(ref m_working);
                        if (LiveCall)
                        {
                            IKioskClientService service = ServiceLocator.Instance.GetService<IKioskClientService>();
                            LogHelper.Instance.Log("Live call to KioskClientService GetPendingStores, URL: {0}", ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);
                            // The installer API takes stateId before bannerId, the reverse of this
                            // method's parameter order. A null reply becomes a failure with an
                            // empty list.
                            PendingKiosksResponse kiosks = service.Installer.GetPendingKiosksForStateAndBanner(stateId, bannerId);
                            if (kiosks == null)
                            {
                                LogHelper.Instance.Log("ProxyService GetPendingKiosksForStateAndBanner api returned a null response");
                                remoteResult.Success = false;
                            }
                            else
                            {
                                remoteResult.Success = kiosks.Success;
                                var pendingStores = remoteResult.Properties["stores"] as List<IStore>;
                                // Copies all eight fields one to one into the list already stored
                                // under "stores". Success was copied from the reply first.
                                kiosks.PendingKiosks.ForEach(k => pendingStores.Add(new Store()
                                {
                                    Id = k.Id,
                                    City = k.City,
                                    State = k.State,
                                    ZipCode = k.ZipCode,
                                    DueTime = k.DueTime,
                                    Address = k.Address,
                                    MarketName = k.MarketName,
                                    KaseyaMarketName = k.KaseyaMarketName
                                }));
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating call to IStoreServices.GetPendingStores.");
                            remoteResult.Success = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in StoreServicesProxy.GetPendingStores.", ex);
                    }
                    finally
                    {
                        try
                        {
                            remoteResult.ExecutionTime = executionTimer.Elapsed;
                            remoteResult.Properties["stand_alone"] = IsStandAlone;
                            ServiceLocator.Instance.GetService<ICallbackService>()?.EnqueueCallback(new RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = remoteResult,
                                Message = "Invoking completeCallback from StoreServicesProxy.GetPendingStores."
                            });
                        }
                        finally
                        {
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The message type is GetPendingKiosks, and the reply's list key is PendingKiosks, not
        /// Stores.
        /// </summary>
        private void KSGetPendingStores(
          int bannerId,
          int stateId,
          RemoteServiceCallback completeCallback)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    RemoteServiceResult remoteResult = new RemoteServiceResult();
                    remoteResult.Properties["is_online"] = true;
                    remoteResult.Properties["stores"] = new List<IStore>();

                    try
                    {
                        Interlocked.Increment(ref m_working);
                        if (LiveCall)
                        {
                            if (IsServicesOnline)
                            {
                                LogHelper.Instance.Log("Live call to KioskServices GetPendingStores, URL: {0}", KioskServicesProxy.Instance.Url);
                                IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
                                IDictionary<string, object> dictionary = KioskServicesProxy.Instance.ExecuteMessage(
                                  new
                                  {
                                      MessageType = "GetPendingKiosks",
                                      MessageId = Guid.NewGuid(),
                                      BannerId = bannerId,
                                      StateId = stateId,
                                      EngineVersion = service["EngineVersion"],
                                      ProductVersion = service["ProductVersion"]
                                  });
                                // A missing Success key counts as failure. The list below is
                                // parsed regardless of the Success value.
                                remoteResult.Success = dictionary.ContainsKey("Success") && (bool)dictionary["Success"];
                                if (dictionary.ContainsKey("ServerName"))
                                    remoteResult.Properties["server_name"] = dictionary["ServerName"];
                                List<IStore> storeList = new List<IStore>();
                                if (dictionary.ContainsKey("PendingKiosks"))
                                {
                                    // Every field is cast without a ContainsKey check. A non-int
                                    // Id or a non-string field throws, and the result keeps the
                                    // empty default list because storeList is stored only after
                                    // the loop.
                                    foreach (IDictionary<string, object> pendingKiosk in (ArrayList)dictionary["PendingKiosks"])
                                    {
                                        storeList.Add(new Store()
                                        {
                                            Id = (int)pendingKiosk["Id"],
                                            City = (string)pendingKiosk["City"],
                                            State = (string)pendingKiosk["State"],
                                            ZipCode = (string)pendingKiosk["ZipCode"],
                                            DueTime = (string)pendingKiosk["DueTime"],
                                            Address = (string)pendingKiosk["Address"],
                                            MarketName = (string)pendingKiosk["MarketName"],
                                            KaseyaMarketName = (string)pendingKiosk["KaseyaMarketName"]
                                        });
                                    }
                                }
                                remoteResult.Properties["stores"] = storeList;
                            }
                            else
                            {
                                LogHelper.Instance.Log("IsOnline is false or stand alone, not issuing realtime call to IStoreServices.GetPendingStores.");
                                // Offline branch: Success is not assigned, stores stays empty, and
                                // only is_online becomes false.
                                remoteResult.Properties["is_online"] = false;
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating call to IStoreServices.GetPendingStores.");
                            remoteResult.Success = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in StoreServicesProxy.GetPendingStores.", ex);
                    }
                    finally
                    {
                        try
                        {
                            remoteResult.ExecutionTime = executionTimer.Elapsed;
                            remoteResult.Properties["stand_alone"] = IsStandAlone;
                            ServiceLocator.Instance.GetService<ICallbackService>()?.EnqueueCallback(new RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = remoteResult,
                                Message = "Invoking completeCallback from StoreServicesProxy.GetPendingStores."
                            });
                        }
                        finally
                        {
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Unlike the list workers, no defaults are set before the try. Instead, every branch,
        /// including the catch, sets Success, is_online, ops_market and the server key, so the
        /// callback always sees all four.
        /// </summary>
        private void KCSGetOpsMarket(string storeNumber, RemoteServiceCallback completeCallback)
        {
            Task.Run(() =>
            {
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    RemoteServiceResult remoteResult = new RemoteServiceResult();
                    try
                    {
                        Interlocked.Increment(ref m_working);
                        if (LiveCall)
                        {
                            IKioskClientService service = ServiceLocator.Instance.GetService<IKioskClientService>();
                            LogHelper.Instance.Log("Live call to KioskClientService GetOpsMarket, URL: {0}", ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);
                            // int.Parse throws on a null or non-numeric storeNumber, such as
                            // "A12", which sends control to the catch. A null opsMarketResult also
                            // ends in the catch at the member access on the next line.
                            var opsMarketResult = service.Installer.GetOpsMarketForKiosk(int.Parse(storeNumber));
                            remoteResult.Success = opsMarketResult.Success;
                            // is_online is true whenever the installer answered, whatever the
                            // stand-alone state.
                            remoteResult.Properties["is_online"] = true;
                            remoteResult.Properties["ops_market"] = opsMarketResult.OpsMarket;
                            remoteResult.Properties["kaseya_server"] = opsMarketResult.KaseyaServer;
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating call to IStoreServices.GetOpsMarket.");
                            // The simulated branch reports success but marks is_online false and
                            // returns the same placeholder values that the failure path and the KS
                            // worker use.
                            remoteResult.Success = true;
                            remoteResult.Properties["is_online"] = false;
                            remoteResult.Properties["ops_market"] = "UnNamed";
                            remoteResult.Properties["kaseya_server"] = "Kaseya6";
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in StoreServicesProxy.GetOpsMarket.", ex);
                        // Failure fills the same keys with placeholders, so consumers can read
                        // them without checking, and must use Success to tell a failure apart from
                        // a simulated result.
                        remoteResult.Success = false;
                        remoteResult.Properties["is_online"] = false;
                        remoteResult.Properties["ops_market"] = "UnNamed";
                        remoteResult.Properties["kaseya_server"] = "Kaseya6";
                    }
                    finally
                    {
                        try
                        {
                            remoteResult.ExecutionTime = executionTimer.Elapsed;
                            remoteResult.Properties["stand_alone"] = IsStandAlone;
                            ServiceLocator.Instance.GetService<ICallbackService>()?.EnqueueCallback(new RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = remoteResult,
                                Message = "Invoking completeCallback from StoreServicesProxy.GetOpsMarket."
                            });
                        }
                        finally
                        {
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }

        private void KSGetOpsMarket(string storeNumber, RemoteServiceCallback completeCallback)
        {
            // Besides failure, there are three outcomes: a live reply, offline (IsServicesOnline
            // false) and simulated. The last two both report Success true with is_online false and
            // the placeholder values.
            ThreadPool.QueueUserWorkItem(o =>
            {
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    RemoteServiceResult remoteResult = new RemoteServiceResult();
                    try
                    {
                        Interlocked.Increment(ref m_working);
                        if (LiveCall)
                        {
                            if (IsServicesOnline)
                            {
                                LogHelper.Instance.Log("Live call to KioskServices GetOpsMarket, URL: {0}", KioskServicesProxy.Instance.Url);
                                IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
                                // StoreNumber is parsed while the message is built, so a bad store
                                // number throws before anything is sent.
                                IDictionary<string, object> dictionary = KioskServicesProxy.Instance.ExecuteMessage(new
                                {
                                    MessageType = "GetOpsMarket",
                                    MessageId = Guid.NewGuid(),
                                    EngineVersion = service["EngineVersion"],
                                    ProductVersion = service["ProductVersion"],
                                    StoreNumber = int.Parse(storeNumber)
                                });
                                remoteResult.Success = dictionary.ContainsKey("Success") && (bool)dictionary["Success"];
                                remoteResult.Properties["is_online"] = true;
                                // Each field falls back to its placeholder when the reply omits
                                // it, so is_online true together with "UnNamed" means the server
                                // answered without an OpsMarket.
                                remoteResult.Properties["ops_market"] = dictionary.ContainsKey("OpsMarket") ? dictionary["OpsMarket"] : "UnNamed";
                                remoteResult.Properties["kaseya_server"] = dictionary.ContainsKey("KaseyaServer") ? dictionary["KaseyaServer"] : "Kaseya6";
                            }
                            else
                            {
                                LogHelper.Instance.Log("IsOnline is false or stand alone, not issuing realtime call to IStoreServices.GetOpsMarket.");
                                // Offline counts as success here. The list workers leave Success
                                // unassigned when offline.
                                remoteResult.Success = true;
                                remoteResult.Properties["is_online"] = false;
                                remoteResult.Properties["ops_market"] = "UnNamed";
                                remoteResult.Properties["kaseya_server"] = "Kaseya6";
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating call to IStoreServices.GetOpsMarket.");
                            remoteResult.Success = true;
                            remoteResult.Properties["is_online"] = false;
                            remoteResult.Properties["ops_market"] = "UnNamed";
                            remoteResult.Properties["kaseya_server"] = "Kaseya6";
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in StoreServicesProxy.GetOpsMarket.", ex);
                        // Same placeholder values as the offline and simulated branches, but
                        // Success false.
                        remoteResult.Success = false;
                        remoteResult.Properties["is_online"] = false;
                        remoteResult.Properties["ops_market"] = "UnNamed";
                        remoteResult.Properties["kaseya_server"] = "Kaseya6";
                    }
                    finally
                    {
                        try
                        {
                            remoteResult.ExecutionTime = executionTimer.Elapsed;
                            remoteResult.Properties["stand_alone"] = IsStandAlone;
                            ServiceLocator.Instance.GetService<ICallbackService>()?.EnqueueCallback(new RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = remoteResult,
                                Message = "Invoking completeCallback from StoreServicesProxy.GetOpsMarket."
                            });
                        }
                        finally
                        {
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }

        private bool IsServicesOnline
        {
            // Evaluated fresh on every read and used only by the KS workers.
            get
            {
                IHealthServices service = ServiceLocator.Instance.GetService<IHealthServices>();
                // False when no IHealthServices is registered, when it reports the server busy, or
                // when the application is stand-alone. Any one of these keeps KS workers from
                // sending a message.
                return service != null && !service.IsServerBusy && !IsStandAlone;
            }
        }

        /// <summary>
        /// Plain holder filled by both state workers. Callers receive it through the IState list
        /// stored under "states".
        /// </summary>
        protected sealed class State : IState
        {
            public int Id { get; set; }

            public string Name { get; set; }
        }

        /// <summary>
        /// Plain holder filled by both banner workers and exposed through IBanner in the "banners"
        /// list.
        /// </summary>
        protected sealed class Banner : IBanner
        {
            public int Id { get; set; }

            public string Name { get; set; }
        }

        /// <summary>
        /// Plain holder filled by both store workers and exposed through IStore in the "stores"
        /// list. Every field except Id is a string, and the KS worker casts each one without
        /// parsing, so DueTime stays in whatever text form the backend sends.
        /// </summary>
        protected sealed class Store : IStore
        {
            public int Id { get; set; }

            public string City { get; set; }

            public string State { get; set; }

            public string ZipCode { get; set; }

            public string DueTime { get; set; }

            public string Address { get; set; }

            public string MarketName { get; set; }

            public string KaseyaMarketName { get; set; }
        }
    }
}
