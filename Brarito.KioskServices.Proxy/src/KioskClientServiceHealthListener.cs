/*
 * Forwards kiosk health data (ping payloads, alerts, audit events, kiosk events and function
 * checks) to the IKioskClientService data endpoints. Each public override queues an async lambda
 * on the thread pool and returns at once, wrapping that work in the base class's
 * WorkingIncrement/WorkingDecrement pair. IConfiguration flags decide whether each kind of data is
 * sent at all. Except in SendKioskEvents, Caller.LiveCall chooses between the real remote call and
 * a simulated path that only logs or sends an email. Alerts, audit events and function checks
 * report their outcome as a RemoteServiceResult queued on ICallbackService when a callback is
 * given.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Brarito.KioskServices.Proxy
{
  /// <summary>
  /// The HealthServicesProxy given to the constructor goes to the base class. The Caller used here
  /// for LiveCall, UpdateFirstPingSent and SendEmail comes from that base.
  /// </summary>
  internal class KioskClientServiceHealthListener : BaseHealthServicesBroadcast
  {
    /// <summary>
    /// Ping returns before any remote work starts. The three dictionaries are sent concurrently
    /// inside the queued work item.
    /// </summary>
    public override void Ping(Guid messageId, int kioskId, Dictionary<string, string> versions, Dictionary<string, string> statistics, Dictionary<string, string> properties)
    {
      // QueueUserWorkItem takes an async void lambda, so nothing observes exceptions after the
      // first await. The try/catch inside is what keeps a failure here from escaping to the thread
      // pool.
      ThreadPool.QueueUserWorkItem(async o =>
      {
        // The increment sits before the try and the matching decrement sits in finally, so every
        // path through the work item keeps the counter balanced.
        WorkingIncrement();
        try
        {
          if (Caller.LiveCall)
          {
            LogHelper.Instance.Log($"Live call for KioskClientServiceHealthListener.Ping, original message id: {messageId}");
            // Each helper checks its own configuration flag and whether its dictionary is empty,
            // so some or all of them can finish without a remote call. If any helper throws, for
            // example Any() on a null dictionary, the combined task faults and control jumps to
            // the catch.
            await Task.WhenAll(
                SendKioskVersions(kioskId, versions),
                SendKioskStatistics(kioskId, statistics),
                SendKioskProperties(kioskId, properties));
            // This runs only if all three helpers finished without throwing. That includes the
            // case where every helper skipped its call.
            Caller.UpdateFirstPingSent();
          }
          else
          {
            LogHelper.Instance.Log("Simulating call to KioskClientServiceHealthListener.Ping");
          }
        }
        catch (Exception e)
        {
          LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceHealthListener.Ping.", e);
        }
        finally
        {
          WorkingDecrement();
        }
      });
    }

    /// <summary>
    /// When the flag is off, nothing is queued, so neither action nor callback is ever invoked for
    /// this alert.
    /// </summary>
    public override void SendAlert(Guid messageId, int kioskId, string alertType, string subType, string message, DateTime dateTime, RemoteServiceCallback callback, Action action, bool skipQueue)
    {
      if (ServiceLocator.Instance.GetService<IConfiguration>().SendKioskAlertsToKioskDataService)
      {
        ThreadPool.QueueUserWorkItem(async o =>
        {
          // This stays null in test mode, so the callback below reports Success = true.
          ErrorList errors = null;
          bool failed = false;
          try
          {
            // The increment runs inside the try here. The decrement is in the nested finally
            // below, so it still runs whichever branch is taken.
            WorkingIncrement();
            if (Caller.LiveCall)
            {
              LogHelper.Instance.Log($"Enqueue call to KioskClientService.SendAlert, message id: {messageId}");

              // The alert type arrives as a string and is converted with
              // AlertTypes.ToAlertTypeNumeric before it is sent.
              var response = await
                ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskAlert(
                  messageId,
                  kioskId,
                  AlertTypes.ToAlertTypeNumeric(alertType),
                  subType,
                  message,
                  dateTime);
              if (response.Success)
              {
                LogHelper.Instance.Log("Call to KioskClientService.SendAlert successful");
              }
              else
              {
                LogHelper.Instance.Log($"Call to KioskClientService.SendAlert failed, errors: {JsonConvert.SerializeObject(response.Errors)}");
                // The remote errors are converted to component-model errors and kept in the errors
                // field. The finally block uses them to build the callback result.
                errors = response.Errors.ToKEComponentModelErrors();
              }
            }
            else
            {
              // This is for test purposes only.
              LogHelper.Instance.Log("Simulating enqueue to KioskClientService.SendAlert");
              // The email subject carries the alert type, kiosk ID and time, and the body is the
              // alert message. The errors field stays null on this path.
              Caller.SendEmail($"Test Alert: {alertType}, Kiosk ID: {kioskId}, Date Time: {dateTime}", message);
            }
          }
          catch (Exception e)
          {
            LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServicesHealthListener.SendAlert.", e);
            // This flag overrides whatever errors were collected and forces the callback result to
            // fail.
            failed = true;
          }
          finally
          {
            // The inner try/finally makes WorkingDecrement run even if the action or the callback
            // enqueue throws.
            try
            {
              LogHelper.Instance.Log("Invoking action from KioskClientServicesHealthListener.SendAlert");
              // The action runs on every outcome (success, error response, exception or
              // simulation) and always before any callback is queued.
              action?.Invoke();
              if (callback != null)
              {
                ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                if (callbackService != null)
                {
                  // Success starts as true and is then narrowed. With no errors and no exception
                  // it stays true. If the call throws, errors stays null but failed is true, so
                  // the result reaches the queue with Success false.
                  RemoteServiceResult result = new RemoteServiceResult { Success = true };
                  if (errors != null)
                  {
                    // Errors are copied one at a time through AddError, using code, description
                    // and details. The other methods use AddRange instead.
                    foreach (var err in errors)
                    {
                      result.AddError(err.Code, err.Description, err.Details);
                    }
                    // Success follows ContainsError, not the count of entries. A non-empty list
                    // for which ContainsError returns false therefore still reports success.
                    result.Success = !result.Errors.ContainsError();
                  }
                  if (failed)
                  {
                    result.Success = false;
                  }
                  // The callback is not invoked here. It is queued with its result on
                  // ICallbackService. If that service cannot be resolved, the callback is never
                  // invoked.
                  callbackService.EnqueueCallback(new RemoteServiceCallbackEntry
                  {
                    Callback = callback,
                    Result = result,
                    Message = $"Invoking callback from KioskServicesHealthListener.SendAlert."
                  });
                }
              }
            }
            finally
            {
              WorkingDecrement();
            }
          }
        });
      }
      else
      {
        LogHelper.Instance.Log("KioskClientServicesHealthListener.SendAlert - bypassing kiosk alert to cloud due to configuration flag being off");
      }
    }

    /// <summary>
    /// Follows the same pattern as SendAlert: flag check, work item, live or simulated call, then a
    /// callback result. This method takes no extra action delegate.
    /// </summary>
    public override void SendAuditEvent(Guid messageId, int kioskId, string eventType, DateTime logDate, string userName, string message, string source, RemoteServiceCallback callback)
    {
      if (ServiceLocator.Instance.GetService<IConfiguration>().SendAuditEventsToKioskDataService)
      {
        ThreadPool.QueueUserWorkItem(async o =>
        {
          // Unlike SendAlert, the increment happens before the try. The nested finally still pairs
          // it with one decrement.
          WorkingIncrement();
          ErrorList errors = null;
          bool failed = false;
          try
          {
            if (Caller.LiveCall)
            {
              LogHelper.Instance.Log("Enqueue call to remote KioskClientServiceHealthListener.SendAuditEvent endpoint");
              var response = await
                ServiceLocator.Instance.GetService<IKioskClientService>().Data.AuditEvent(
                  messageId,
                  kioskId,
                  eventType,
                  logDate,
                  userName,
                  message,
                  source);
              if (response.Success)
              {
                LogHelper.Instance.Log("Call to KioskClientService.AuditEvent successful");
              }
              else
              {
                LogHelper.Instance.Log($"Call to KioskClientService.AuditEvent failed, errors: {JsonConvert.SerializeObject(response.Errors)}");
                errors = response.Errors.ToKEComponentModelErrors();
              }
            }
            else
            {
              // This is for test purposes only.
              LogHelper.Instance.Log("Simulating enqueue to KioskClientServiceHealthListener.SendAuditEvent");
              // In simulation, the email subject lists the event type, kiosk ID, log date, user
              // name and source, and the body is the message. Because errors stays null, the
              // callback reports success.
              Caller.SendEmail($"Test Audit Event: {eventType}, Kiosk ID: {kioskId}, Date Time: {logDate}, User Name: {userName}, Source: {source}", message);
            }
          }
          catch (Exception e)
          {
            LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceHealthListener.SendAuditEvent.", e);
            failed = true;
          }
          finally
          {
            try
            {
              if (callback != null)
              {
                ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                if (callbackService != null)
                {
                  RemoteServiceResult result = new RemoteServiceResult { Success = true };
                  if (errors != null)
                  {
                    // The converted errors are added in one batch. Success is then recomputed from
                    // ContainsError, as in SendAlert.
                    result.Errors.AddRange(errors);
                    result.Success = !result.Errors.ContainsError();
                  }
                  if (failed)
                  {
                    result.Success = false;
                  }
                  callbackService.EnqueueCallback(new RemoteServiceCallbackEntry
                  {
                    Callback = callback,
                    Result = result,
                    Message = $"Invoking callback from KioskClientServiceHealthListener.SendAuditEvent."
                  });
                }
              }
            }
            finally
            {
              WorkingDecrement();
            }
          }
        });
      }
      else
      {
        LogHelper.Instance.Log("KioskClientServiceHealthListener.SendAuditEvent - bypassing kiosk audit event to cloud due to configuration flag being off");
      }
    }

    /// <summary>
    /// Unlike the other senders, this one makes the remote call without checking Caller.LiveCall.
    /// It also has no callback, so a failure response or exception is only logged. The kiosk ID
    /// here is a long.
    /// </summary>
    public override void SendKioskEvents(Guid messageId, long kioskId, DateTime createdOn, IList<KioskEvent> events)
    {
      if (ServiceLocator.Instance.GetService<IConfiguration>().SendKioskEventsToKioskDataService)
      {
        ThreadPool.QueueUserWorkItem(async o =>
        {
          WorkingIncrement();
          try
          {
            LogHelper.Instance.Log("Enqueue call to remote KioskClientServiceHealthListener.SendKioskEvents");
            var response = await
              ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskEvents(
                messageId,
                kioskId,
                createdOn,
                events);
            // The outcome is only logged. No error list is kept, because nothing is reported back
            // to the caller.
            if (response.Success)
            {
              LogHelper.Instance.Log($"Call to KioskClientService.KioskEvents successful");
            }
            else
            {
              LogHelper.Instance.Log($"Call to KioskClientService.KioskEvents failed, errors: {JsonConvert.SerializeObject(response.Errors)}");
            }
          }
          catch (Exception e)
          {
            LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceHealthListener.SendKioskEvents.", e);
          }
          finally
          {
            WorkingDecrement();
          }
        });
      }
      else
      {
        LogHelper.Instance.Log("KioskClientServiceHealthListener.SendKioskEvents - bypassing kiosk events to cloud due to configuration flag being off");
      }
    }

    /// <summary>
    /// Two completion signals are possible. The callback is queued through ICallbackService. If the
    /// callback is given but that service cannot be resolved, dotNetCallBack runs instead. If the
    /// callback is null, neither one fires.
    /// </summary>
    public override void SendKioskFunctionCheck(Guid messageId, int kioskId, string userName, DateTime reportTime, string verticalSlot, string initTest, string vendDoor, string trackTest, string snapDecode, string touchScreenDriver, string cameraDriver, RemoteServiceCallback callback, Action dotNetCallBack)
    {
      if (ServiceLocator.Instance.GetService<IConfiguration>().SendKioskFunctionChecksToKioskDataService)
      {
        ThreadPool.QueueUserWorkItem(async o =>
        {
          ErrorList errors = null;
          bool failed = false;
          try
          {
            // The increment sits inside the try, and its decrement is in the nested finally below.
            WorkingIncrement();
            if (Caller.LiveCall)
            {
              LogHelper.Instance.Log("Enqueue call to KioskServicesHealthListener.SendKioskFunctionCheck");
              var response = await
                ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskFunctionCheck(
                  messageId,
                  kioskId,
                  userName,
                  reportTime,
                  verticalSlot,
                  initTest,
                  vendDoor,
                  trackTest,
                  snapDecode,
                  touchScreenDriver,
                  cameraDriver);
              if (response.Success)
              {
                LogHelper.Instance.Log($"Call to KioskClientService.KioskFunctionCheck successful");
              }
              else
              {
                LogHelper.Instance.Log($"Call to KioskClientService.KioskFunctionCheck failed, errors: {JsonConvert.SerializeObject(response.Errors)}");
                errors = response.Errors.ToKEComponentModelErrors();
              }
            }
            else
            {
              // Unlike alerts and audit events, the simulated path sends no email. It leaves
              // errors null, so a queued callback reports success.
              LogHelper.Instance.Log("Simulating enqueue to KioskServicesHealthListener.SendKioskFunctionCheck");
            }
          }
          catch (Exception exception)
          {
            LogHelper.Instance.Log("An unhandled exception was raised in KioskServicesHealthListener.SendKioskFunctionCheck!", exception);
            failed = true;
          }
          finally
          {
            try
            {
              if (callback != null)
              {
                ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                if (callbackService != null)
                {
                  RemoteServiceResult result = new RemoteServiceResult { Success = true };
                  if (errors != null)
                  {
                    // The remote errors are appended in one batch, and Success is recomputed from
                    // ContainsError. An exception still forces failure just below.
                    result.Errors.AddRange(errors);
                    result.Success = !result.Errors.ContainsError();
                  }

                  if (failed)
                  {
                    result.Success = false;
                  }
                  callbackService.EnqueueCallback(new RemoteServiceCallbackEntry
                  {
                    Callback = callback,
                    Result = result,
                    Message = $"Invoking callback from KioskServicesHealthListener.SendKioskFunctionCheck."
                  });
                }
                else
                {
                  // This fallback runs without a RemoteServiceResult, so the caller learns only
                  // that the work ended, not whether it succeeded.
                  dotNetCallBack?.Invoke();
                }
              }
            }
            finally
            {
              WorkingDecrement();
            }
          }
        });
      }
      else
      {
        LogHelper.Instance.Log("KioskClientServiceHealthListener.SendKioskFunctionCheck - bypassing kiosk events to cloud due to configuration flag being off");
      }
    }

    /// <summary>
    /// The constructor is internal, so instances can only be created inside this assembly. The
    /// caller is passed straight to the base.
    /// </summary>
    internal KioskClientServiceHealthListener(HealthServicesProxy caller)
        : base(caller)
    {
    }

    /// <summary>
    /// Awaited by Ping through Task.WhenAll. If the flag is off or the dictionary is empty, the
    /// method logs and finishes without a remote call. Any exception from the remote call
    /// propagates to Ping's catch.
    /// </summary>
    private async Task
      SendKioskProperties(int kioskId, IDictionary<string, string> properties)
    {
      if (ServiceLocator.Instance.GetService<IConfiguration>().SendKioskPropertiesToKioskDataService)
      {
        if (properties.Any())
        {
          await ServiceLocator.Instance.GetService<IKioskClientService>().Data
            .KioskProperties(kioskId, properties);
        }
        else
        {
          LogHelper.Instance.Log("KioskClientServicesHealthListener.SendKioskProperties() - bypassing live call due to no properties information to send up");
        }
      }
      else
      {
        LogHelper.Instance.Log("KioskClientServicesHealthListener.SendKioskProperties() - bypassing live call due to configuration flag being off");
      }
    }

    /// <summary>
    /// Same gating as SendKioskProperties, using its own statistics flag. An empty statistics
    /// dictionary is skipped with a log line, not sent.
    /// </summary>
    private async Task
      SendKioskStatistics(int kioskId, IDictionary<string, string> statistics)
    {
      if (ServiceLocator.Instance.GetService<IConfiguration>().SendKioskStatisticsToKioskDataService)
      {
        if (statistics.Any())
        {
          await ServiceLocator.Instance.GetService<IKioskClientService>().Data
            .KioskStatistics(kioskId, statistics);
        }
        else
        {
          LogHelper.Instance.Log("KioskClientServicesHealthListener.SendKioskStatistics() - bypassing live call due to no statistics information to send up");
        }
      }
      else
      {
        LogHelper.Instance.Log("KioskClientServicesHealthListener.SendKioskStatistics() - bypassing live call due to configuration flag being off");
      }
    }

    /// <summary>
    /// Same gating as the other ping helpers, controlled by the versions flag. Only a non-empty
    /// versions dictionary is sent.
    /// </summary>
    private async Task
      SendKioskVersions(int kioskId, IDictionary<string, string> versions)
    {
      if (ServiceLocator.Instance.GetService<IConfiguration>().SendKioskVersionsToKioskDataService)
      {
        if (versions.Any())
        {
          await ServiceLocator.Instance.GetService<IKioskClientService>().Data
            .KioskVersions(kioskId, versions);
        }
        else
        {
          LogHelper.Instance.Log("KioskClientServicesHealthListener.SendKioskVersions() - bypassing live call due to no version information to send up");
        }
      }
      else
      {
        LogHelper.Instance.Log("KioskClientServicesHealthListener.SendKioskVersions() - bypassing live call due to configuration flag being off");
      }
    }
  }
}
