/*
 * Authenticates kiosk users either against a remote service or through a configurable simulation,
 * and locks out a user after repeated failed logins. Authenticate first checks the in-memory
 * failure table. A locked user gets an immediate AccountLocked result. Any other request runs on a
 * background worker through one of two live back ends or the simulator, chosen by machine settings
 * and configuration. Each worker fills a RemoteServiceResult with string-keyed properties such as
 * response and is_online and queues it on the callback service. The wrapped callback then updates
 * the failure table before the caller's callback runs. The m_working counter tracks calls in
 * flight so CanSwitch can report when none are running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Authentication;
using Error = Brarito.Rental.Model.Error;

namespace Brarito.KioskServices.Proxy
{
  internal class AuthenticationServices : IAuthenticationServices
  {
    private const int _maxRetries = 5;

    /// <summary>
    /// Count of authentication calls currently running on background workers. Each worker
    /// increments it at the start of its try block and decrements it in an inner finally, so the
    /// count drops even if logging or queuing the result throws.
    /// </summary>
    protected int m_working;

    /// <summary>
    /// Window for counting consecutive failures: a failure more than one minute after the first
    /// counted failure restarts the count at 1 instead of adding to it.
    /// </summary>
    private readonly TimeSpan _retryTime = TimeSpan.FromMinutes(1.0);

    /// <summary>
    /// Failed-login state per user name. It uses the default case-sensitive string comparison, so
    /// "Kiosk" and "kiosk" are tracked separately. An entry is removed on a successful login and is
    /// otherwise kept.
    /// </summary>
    private readonly Dictionary<string, UserLoginInfo> _loginFailures = new Dictionary<string, UserLoginInfo>();

    internal AuthenticationServices()
    {
    }

    /// <summary>
    /// True only when no background authentication call is in flight.
    /// </summary>
    public bool CanSwitch()
    {
      return this.m_working == 0;
    }

    /// <summary>
    /// Locked users never reach a back end: their AccountLocked result goes straight to the
    /// caller's callback on the calling thread. That result is not recorded as another failure, so
    /// retries during a lockout do not extend it. For other users the caller's callback is wrapped
    /// so RecordLoginAttempts sees the result first.
    /// </summary>
    public void Authenticate(string storeNumber, string userName, string password, bool useLdapAuthentication, RemoteServiceCallback completeCallback)
    {
      if (this.IsUserAccountLocked(userName))
      {
        this.SendLockoutResponse(userName, completeCallback);
      }
      else
      {
        // LiveCall is read from machine settings on every call and defaults to false, so without a
        // stored setting the simulator answers.
        if (this.LiveCall)
        {
          this.PerformLiveCall(storeNumber, userName, password, useLdapAuthentication, r => this.RecordLoginAttempts(userName, r, completeCallback));
          return;
        }
        this.SimulateCall(storeNumber, userName, password, useLdapAuthentication, r => this.RecordLoginAttempts(userName, r, completeCallback));
      }
    }

    protected void PerformLiveCall(string storeNumber, string userName, string password, bool useLdapAuthentication, RemoteServiceCallback completeCallback)
    {
      // The configuration flag is read per call. When it is true the KioskClientService client
      // handles the request; otherwise the KioskServices message proxy does.
      if (ServiceLocator.Instance.GetService<IConfiguration>().SendAuthenticationApisToKioskClientService)
        this.KCSPerformLiveCall(storeNumber, userName, password, useLdapAuthentication, completeCallback);
      else
        this.KSPerformLiveCall(storeNumber, userName, password, useLdapAuthentication, completeCallback);
    }

    protected void SimulateCall(
      string storeNumber,
      string userName,
      string password,
      bool useLdapAuthentication,
      RemoteServiceCallback completeCallback)
    {
      ThreadPool.QueueUserWorkItem(delegate(object o)
      {
        LogHelper.Instance.Log("Simulating call to IAuthenticationServices.Authenticate.", Array.Empty<object>());
        LogHelper.Instance.LogTo("UserLoginLog", "Authentication Simulated (Live Call is disabled)");

        var remoteServiceResult = new RemoteServiceResult();
        using (var executionTimer = new ExecutionTimer())
        {
          try
          {
            Interlocked.Increment(ref this.m_working);
            var random = new Random();
            var autoResetEvent = new AutoResetEvent(false);
            // Random.Next excludes its upper bound, so this waits 1 to 4 whole seconds. The event
            // is never signaled, so WaitOne only acts as a delay.
            var num = random.Next(1, 5);
            autoResetEvent.WaitOne(num * 1000);
            remoteServiceResult.Properties["store_number"] = storeNumber;
            // The server-busy simulation takes precedence when both failure settings are on. Both
            // failure cases set is_online to false, which makes RecordLoginAttempts skip counting
            // them.
            if (this.SimulateServerBusyError)
            {
              remoteServiceResult.Success = false;
              // Tells the caller to wait 15 minutes, passed as a TimeSpan under wait_time.
              var instruction = new RemoteServiceProviderInstruction
              {
                Type = InstructionType.Wait,
                Parameters = {
                  {
                    "wait_time",
                    new TimeSpan(0, 15, 0)
                  }
                }
              };
              remoteServiceResult.InnerInstructions.Add(instruction);
              remoteServiceResult.Properties["response"] = "Server Busy";
              remoteServiceResult.Properties["is_online"] = false;
            }
            else if (this.SimulateCommunicationsFailure)
            {
              remoteServiceResult.Success = false;
              var instruction = new RemoteServiceProviderInstruction
              {
                Type = InstructionType.Jail
              };
              remoteServiceResult.InnerInstructions.Add(instruction);
              remoteServiceResult.Properties["response"] = "Communications Failure";
              remoteServiceResult.Properties["is_online"] = false;
            }
            else
            {
              // Success is true only when the Users list maps this name to Success. Names with no
              // entry get Failure.
              this.GetUserResponse(userName, out var authenticationResponse);
              remoteServiceResult.Success = authenticationResponse == AuthenticationResponse.Success;
              remoteServiceResult.Properties["response"] = authenticationResponse.ToString();
              remoteServiceResult.Properties["user_name"] = userName;
              remoteServiceResult.Properties["password"] = password;
              remoteServiceResult.Properties["use_ldap"] = useLdapAuthentication;
              remoteServiceResult.Properties["is_online"] = true;
            }

            remoteServiceResult.Properties["stand_alone"] = ServiceLocator.Instance
              .GetService<IStoreServices>().IsStandAlone;
            // The return inside try still runs the finally block, which times, logs and queues the
            // result.
            return;
          }
          catch (Exception ex)
          {
            LogHelper.Instance.Log("An unhandled exception was raised in AuthenticationServicesProxy.Authenticate.",
              ex);
            // Success is not assigned here, so it keeps the value the new RemoteServiceResult
            // started with. Setting is_online to false keeps this outcome out of the failure
            // count.
            remoteServiceResult.Properties["response"] = AuthenticationResponse.Error.ToString();
            remoteServiceResult.Properties["is_online"] = false;
            return;
          }
          finally
          {
            try
            {
              // Elapsed is read inside the using block, so it covers the simulated delay and the
              // building of the result.
              remoteServiceResult.ExecutionTime = executionTimer.Elapsed;

              LogHelper.Instance.Log(string.Format("IRemoteServiceResult: {0}",
                remoteServiceResult == null ? "null" : remoteServiceResult.ToObfuscatedString()));

              // The result is delivered by queuing it on the callback service rather than by
              // calling completeCallback on this worker thread. When no callback service is
              // registered, nothing is queued.
              var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
              if (callbackService != null)
                callbackService.EnqueueCallback(new RemoteServiceCallbackEntry
                {
                  Callback = completeCallback,
                  Result = remoteServiceResult,
                  Message =
                    "Invoking completeCallback from AuthenticationServicesProxy.Authenticate."
                });
            }
            finally
            {
              Interlocked.Decrement(ref this.m_working);
            }
          }
        }
      });
    }

    /// <summary>
    /// Lockout duration, taken from the configuration's LoginLockoutMinutes on each check. Five
    /// minutes is used when no IConfiguration service is registered.
    /// </summary>
    private TimeSpan LockoutTime
    {
      get
      {
        var num = ServiceLocator.Instance.GetService<IConfiguration>()?.LoginLockoutMinutes ?? 5;
        return TimeSpan.FromMinutes(num);
      }
    }

    /// <summary>
    /// Users entries take the form name|Response. Each entry is split on '|' with empty pieces
    /// dropped. The first entry whose first field matches userName, ignoring case, wins, and its
    /// second field is handed to ParseIgnoringCase along with Success. For example,
    /// "clerk|AccountLocked" gives AccountLocked for user CLERK. A user with no matching entry, or
    /// whose entries have fewer than two fields, gets Failure.
    /// </summary>
    private void GetUserResponse(string userName, out AuthenticationResponse response)
    {
      response = AuthenticationResponse.Failure;
      if (Users == null)
      {
        return;
      }

      foreach (var str in Users)
      {
        var array = str.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        if (array.Length >= 2 && string.Compare(array[0], userName, true) == 0)
        {
          response = Enum<AuthenticationResponse>.ParseIgnoringCase(array[1],
            AuthenticationResponse.Success);
          return;
        }
      }
    }

    /// <summary>
    /// A user is locked when the stored record has at least 5 failures and the latest failure is
    /// newer than LockoutTime. Example with a 5-minute lockout: failures at 0s, 10s, 20s, 30s and
    /// 40s leave FailedAttempts at 5, so requests are refused until 5 minutes 40 seconds. After
    /// that the lock lapses by itself without the record being cleared.
    /// </summary>
    private bool IsUserAccountLocked(string userName)
    {
      if (!_loginFailures.ContainsKey(userName))
      {
        return false;
      }

      var user = _loginFailures[userName];
      return user.FailedAttempts >= 5 && DateTime.Now - user.LastAttemptTime < LockoutTime;
    }

    /// <summary>
    /// Runs as the wrapped callback before the caller's callback, which the finally block invokes
    /// even when recording throws. A success removes the user's record. A failure is counted only
    /// when is_online is true, so offline, busy, jailed and error results never lead to a lockout.
    /// </summary>
    private void RecordLoginAttempts(
      string userName,
      IRemoteServiceResult result,
      RemoteServiceCallback completeCallback)
    {
      try
      {
        if (result.Success)
        {
          if (!_loginFailures.ContainsKey(userName))
          {
            return;
          }

          _loginFailures.Remove(userName);
        }
        else
        {
          // The cast expects is_online to be present and boolean. Every result built in this class
          // sets it, and a missing or non-boolean value throws and is logged by the catch below.
          if (!(bool) result.Properties["is_online"])
          {
            return;
          }

          if (!_loginFailures.ContainsKey(userName))
          {
            _loginFailures.Add(userName, new UserLoginInfo
            {
              UserId = userName,
              FailedAttempts = 1,
              FirstAttemptTime = DateTime.Now,
              LastAttemptTime = DateTime.Now
            });
          }
          else
          {
            var user = _loginFailures[userName];
            // Example: a first failure at 0s and another at 50s give a count of 2. A failure at
            // 70s is more than one minute after the first, so the count restarts at 1 with a new
            // start time. Five failures therefore lock the account only when they all fall within
            // one minute of the first.
            if (DateTime.Now - user.FirstAttemptTime > _retryTime)
            {
              user.FailedAttempts = 1;
              user.FirstAttemptTime = DateTime.Now;
            }
            else
            {
              user.FailedAttempts += 1;
            }

            user.LastAttemptTime = DateTime.Now;
          }
        }
      }
      catch (Exception ex)
      {
        LogHelper.Instance.LogException("Exception encountered while recording failed login", ex);
      }
      finally
      {
        completeCallback(result);
      }
    }

    /// <summary>
    /// Builds a failed AccountLocked result with is_online set to true. It calls completeCallback
    /// directly on the calling thread instead of going through the callback service queue.
    /// </summary>
    private void SendLockoutResponse(string userName, RemoteServiceCallback completeCallback)
    {
      LogHelper.Instance.Log(string.Format(
        "AuthenticationServicesProxy ignoring request from locked accout: UserName {0}", userName));
      var result = new RemoteServiceResult
      {
        Success = false
      };
      result.Properties["response"] = AuthenticationResponse.AccountLocked.ToString();
      result.Properties["is_online"] = true;
      completeCallback(result);
    }

    /// <summary>
    /// Runs the request on a Task.Run worker. is_online starts as true and is cleared only when the
    /// service returns null or an exception is caught.
    /// </summary>
    private void KCSPerformLiveCall(
      string storeNumber,
      string userName,
      string password,
      bool useLdapAuthentication,
      RemoteServiceCallback completeCallback)
    {
      Task.Run(delegate
      {
        var remoteServiceResult = new RemoteServiceResult();
        ((IDictionary<string, object>) remoteServiceResult.Properties)["is_online"] = true;
        using (var executionTimer = new ExecutionTimer())
        {
          try
          {
            Interlocked.Increment(ref this.m_working);
            LogHelper.Instance.Log("Live call to KioskClientService Authenticate, URL: {0}", ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);
            // In stand-alone mode no request is sent. LDAP logins report Success and other logins
            // report Failure in the response property, while the Success flag is left unset and
            // is_online stays true.
            if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
            {
              var kioskClientService = ServiceLocator.Instance.GetService<IKioskClientService>();
              // int.Parse throws on a non-numeric store number. The catch below turns that into an
              // Error response with is_online set to false.
              var request = new AuthenticateRequest()
              {
                KioskId = int.Parse(storeNumber),
                UseNTAuthentication = useLdapAuthentication,
                Password = EncryptionHelper.Encrypt(password),
                Username = userName
              };
              var response = kioskClientService.Authentication.Authenticate(request);
              // A null reply is treated as an offline error.
              if (response == null)
              {
                ((IDictionary<string, object>)remoteServiceResult.Properties)["response"] = 
                  AuthenticationResponse.Error.ToString();
                remoteServiceResult.Success = false;
                ((IDictionary<string, object>)remoteServiceResult.Properties)["is_online"] = false;
              }
              else if (response.Success)
              {
                ((IDictionary<string, object>)remoteServiceResult.Properties)["response"] = 
                  AuthenticationResponse.Success.ToString();
                remoteServiceResult.Success = true;
              }
              else
              {
                remoteServiceResult.Success = false;
                // When the service reports failure, the first error's Code becomes the response
                // string exactly as the service sent it. Error is used when the error list is
                // empty.
                Error hasError = response.Errors.FirstOrDefault();
                ((IDictionary<string, object>)remoteServiceResult.Properties)["response"] = 
                  (hasError == null ? AuthenticationResponse.Error.ToString() : hasError.Code);
              }
            }
            else
            {
              LogHelper.Instance.Log("In stand alone mode, skipping call to authenticate.");
              ((IDictionary<string, object>)remoteServiceResult.Properties)["response"] = 
                (useLdapAuthentication
                  ? AuthenticationResponse.Success.ToString()
                  : AuthenticationResponse.Failure.ToString());
            }
          }
          catch (Exception ex)
          {
            LogHelper.Instance.Log("An unhandled exception was raised in AuthenticationServicesProxy.Authenticate.",
              ex);
            ((IDictionary<string, object>) remoteServiceResult.Properties)["response"] =
              AuthenticationResponse.Error.ToString();
            ((IDictionary<string, object>) remoteServiceResult.Properties)["is_online"] = false;
          }
          finally
          {
            try
            {
              // This finally block adds timing and the stand_alone flag to every outcome,
              // including caught exceptions, before queuing the result.
              remoteServiceResult.ExecutionTime = executionTimer.Elapsed;
              ((IDictionary<string, object>) remoteServiceResult.Properties)["stand_alone"] = 
                ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
              LogHelper.Instance.Log("IRemoteServiceResult: {0}",
                remoteServiceResult?.ToObfuscatedString());
              var instance = ServiceLocator.Instance.GetService<ICallbackService>();
              if (instance != null)
              {
                instance.EnqueueCallback(new RemoteServiceCallbackEntry
                {
                  Callback = completeCallback,
                  Result = remoteServiceResult,
                  Message =
                    "Invoking completeCallback from AuthenticationServicesProxy.Authenticate."
                });
              }
            }
            finally
            {
              Interlocked.Decrement(ref this.m_working);
            }
          }
        }
      });
    }

    /// <summary>
    /// Runs on a thread-pool worker and sends the request as a message through KioskServicesProxy,
    /// which returns a dictionary reply.
    /// </summary>
    private void KSPerformLiveCall(
      string storeNumber,
      string userName,
      string password,
      bool useLdapAuthentication,
      RemoteServiceCallback completeCallback)
    {
      ThreadPool.QueueUserWorkItem(o =>
      {
        var remoteServiceResult = new RemoteServiceResult();
        remoteServiceResult.Properties["is_online"] = true;
        using (var executionTimer = new ExecutionTimer())
        {
          try
          {
            Interlocked.Increment(ref this.m_working);
            LogHelper.Instance.Log("Live call to KioskServices Authenticate, URL: {0}",
              KioskServicesProxy.Instance.Url);
            if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
            {
              var service = ServiceLocator.Instance.GetService<IMacroService>();
              // The message is an anonymous object whose property names form the request. It
              // includes a new ReceiptId for each call and version strings read from the macro
              // service.
              var dictionary = KioskServicesProxy.Instance.ExecuteMessage(new
              {
                Method = "Authenticate",
                ReceiptId = Guid.NewGuid(),
                StoreNumber = int.Parse(storeNumber),
                EngineVersion = service["EngineVersion"],
                ProductVersion = service["ProductVersion"],
                UseLdap = useLdapAuthentication,
                Password = EncryptionHelper.Encrypt(password),
                UserName = userName
              });
              // The reply also feeds the health proxy's online status. is_online is false when the
              // reply carries an ExceptionRaised key, and Success requires a Success key holding
              // true.
              HealthServicesProxy.Instance.UpdateOnlineStatus(dictionary);
              remoteServiceResult.Properties["is_online"] = !dictionary.ContainsKey("ExceptionRaised");
              remoteServiceResult.Success = dictionary.ContainsKey("Success") && 
                (bool)dictionary["Success"];
              remoteServiceResult.Properties["response"] = remoteServiceResult.Success
                ? AuthenticationResponse.Success.ToString()
                : AuthenticationResponse.Error.ToString();
              if (dictionary.ContainsKey("ServerName"))
              {
                remoteServiceResult.Properties["server_name"] = dictionary["ServerName"];
              }

              // Only a failed reply without ExceptionRaised is mapped further. When the first
              // entry of the Errors list is a dictionary, its Code is looked up through
              // ResponseCodeAttribute, and no match gives Error. If Errors is missing or empty,
              // the response is Error. If the first entry is not a dictionary, the Error already
              // set above stays.
              if (!remoteServiceResult.Success && !dictionary.ContainsKey("ExceptionRaised"))
              {
                var arrayList = dictionary.ContainsKey("Errors")
                  ? dictionary["Errors"] as ArrayList
                  : null;
                if (arrayList != null && arrayList.Count > 0)
                {
                  if (arrayList[0] is Dictionary<string, object> errorEntry)
                  {
                    var responseCodeObj =
                      ResponseCodeAttribute.GetFieldsForResponseCode(
                        typeof(AuthenticationResponse?), (string)errorEntry["Code"]);
                    remoteServiceResult.Properties["response"] = responseCodeObj == null
                      ? AuthenticationResponse.Error.ToString()
                      : responseCodeObj.ToString();
                  }
                }
                else
                {
                  remoteServiceResult.Properties["response"] = AuthenticationResponse.Error.ToString();
                }
              }
            }
            else
            {
              // Unlike the KioskClientService path, stand-alone mode here sets is_online to false,
              // so RecordLoginAttempts never counts these failures.
              LogHelper.Instance.Log("In stand alone mode, skipping call to authenticate.");
              remoteServiceResult.Properties["response"] = (useLdapAuthentication
                ? AuthenticationResponse.Success.ToString()
                : AuthenticationResponse.Failure.ToString());
              remoteServiceResult.Properties["is_online"] = false;
            }
          }
          catch (Exception ex)
          {
            LogHelper.Instance.Log("An unhandled exception was raised in AuthenticationServicesProxy.Authenticate.",
              ex);
            remoteServiceResult.Properties["response"] = AuthenticationResponse.Error.ToString();
            remoteServiceResult.Properties["is_online"] = false;
          }
          finally
          {
            try
            {
              remoteServiceResult.ExecutionTime = executionTimer.Elapsed;
              remoteServiceResult.Properties["stand_alone"] = ServiceLocator.Instance
                .GetService<IStoreServices>().IsStandAlone;
              LogHelper.Instance.Log("IRemoteServiceResult: {0}",
                remoteServiceResult?.ToObfuscatedString());
              var instance = ServiceLocator.Instance.GetService<ICallbackService>();
              if (instance != null)
              {
                instance.EnqueueCallback(new RemoteServiceCallbackEntry
                {
                  Callback = completeCallback,
                  Result = remoteServiceResult,
                  Message =
                    "Invoking completeCallback from AuthenticationServicesProxy.Authenticate."
                });
              }
            }
            finally
            {
              Interlocked.Decrement(ref this.m_working);
            }
          }
        }
      });
    }

    #region Configuration

    /// <summary>
    /// Each configuration property reads or writes the machine settings store under Remote
    /// Services\Authentication Services on every access. The default shown in each getter applies
    /// when nothing is stored.
    /// </summary>
    public bool EnableLocalAccountCaching
    {
      get
      {
        return ServiceLocator.Instance.GetService<IMachineSettingsStore>()
          .GetValue("Remote Services\\Authentication Services", "EnableLocalAccountCaching", true);
      }
      set
      {
        ServiceLocator.Instance.GetService<IMachineSettingsStore>()
          .SetValue("Remote Services\\Authentication Services", "EnableLocalAccountCaching", value);
      }
    }

    public bool LiveCall
    {
      get
      {
        return ServiceLocator.Instance.GetService<IMachineSettingsStore>()
          .GetValue("Remote Services\\Authentication Services", "LiveCall", false);
      }
      set
      {
        ServiceLocator.Instance.GetService<IMachineSettingsStore>()
          .SetValue("Remote Services\\Authentication Services", "LiveCall", value);
      }
    }

    public void Reset()
    {
    }

    /// <summary>
    /// The stored value is named SimulateCommunicationFailure, which differs from the property
    /// name.
    /// </summary>
    public bool SimulateCommunicationsFailure
    {
      get
      {
        return ServiceLocator.Instance.GetService<IMachineSettingsStore>()
          .GetValue("Remote Services\\Authentication Services", "SimulateCommunicationFailure", false);
      }
      set
      {
        ServiceLocator.Instance.GetService<IMachineSettingsStore>()
          .SetValue("Remote Services\\Authentication Services", "SimulateCommunicationFailure", value);
      }
    }

    /// <summary>
    /// The stored value is named SimulateServerBusyFailure, which differs from the property name.
    /// </summary>
    public bool SimulateServerBusyError
    {
      get
      {
        return ServiceLocator.Instance.GetService<IMachineSettingsStore>()
          .GetValue("Remote Services\\Authentication Services", "SimulateServerBusyFailure", false);
      }
      set
      {
        ServiceLocator.Instance.GetService<IMachineSettingsStore>()
          .SetValue("Remote Services\\Authentication Services", "SimulateServerBusyFailure", value);
      }
    }

    /// <summary>
    /// Entries of the form name|Response feed GetUserResponse in the simulator. When nothing is
    /// stored, the default is an empty array.
    /// </summary>
    public string[] Users
    {
      get
      {
        return ServiceLocator.Instance.GetService<IMachineSettingsStore>()
          .GetValue("Remote Services\\Authentication Services", "Users", new string[0]);
      }
      set
      {
        ServiceLocator.Instance.GetService<IMachineSettingsStore>()
          .SetValue("Remote Services\\Authentication Services", "Users", value);
      }
    }

    /// <summary>
    /// Per-user failure record held in _loginFailures. FirstAttemptTime starts the one-minute
    /// counting window, and LastAttemptTime starts the lockout period.
    /// </summary>
    private class UserLoginInfo
    {
      public string UserId { get; set; }

      public int FailedAttempts { get; set; }

      public DateTime LastAttemptTime { get; set; }

      public DateTime FirstAttemptTime { get; set; }
    }
    #endregion
  }
}
