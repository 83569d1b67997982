/*
 * Provides the kiosk's marketing opt-in services: asynchronous email confirmation, asynchronous
 * opt-in submission, and a set of settings kept in the machine settings store. Email confirmation
 * goes through the private SendEmailConfirm, which either makes a live call or builds a simulated
 * response from the stored settings. The live path is routed to one of two back ends by a
 * configuration flag. Each background job posts its RemoteServiceResult through ICallbackService
 * rather than calling back directly, and the public overload turns that result into an
 * IEmailConfirmResult. The only mutable instance state is m_working, a count of background jobs in
 * progress that CanSwitch reads.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Session;
using Error = Brarito.KioskEngine.ComponentModel.Error;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Brarito.KioskServices.Proxy
{
	/// <summary>
	/// Every settings property looks up the settings store on each get or set and caches nothing,
	/// so a value written elsewhere is seen on the next read.
	/// </summary>
	internal class MarketingServices : IMarketingServices
	{
		/// <summary>
		/// Each constant in RegistryKeys names a value under this one path, so all of these
		/// settings share a single location in the store.
		/// </summary>
		private const string RegistryPath = @"Remote Services\Marketing Optin Services";
		private static class RegistryKeys
		{
			public const string ConfirmationStatusCode = "ConfirmationStatusCode";
			public const string CustomerProfileNumber = "CustomerProfileNumber";
			public const string EmailVerified = "EmailVerified";
			public const string LiveCall = "LiveCall";
			public const string MobilePhoneNumber = "MobilePhoneNumber";
			public const string PromptForEarlyId = "PromptForEarlyId";
			public const string PromptForPerks = "PromptForPerks";
			public const string SimulateCommunicationsFailure = "SimulateCommunicationsFailure";
			public const string TextClubEnabled = "TextClubEnabled";
		}

		/// <summary>
		/// Count of thread-pool jobs that have started and not yet finished. It is changed only
		/// through Interlocked, and each job decrements it in a finally block so an exception
		/// cannot leave it raised.
		/// </summary>
		private int m_working = 0;

		internal MarketingServices()
		{
		}

		public void SendEmailConfirm(long kioskId, string emailAddress, string accountNumber, SendEmailConfirmCallback completeCallback)
		{
			// The private overload reports a raw RemoteServiceResult, and this lambda converts it
			// with GetEmailConfirmResult before invoking the caller's typed callback. If that
			// conversion fails, the caller receives null.
			SendEmailConfirm(kioskId, emailAddress, accountNumber, (remoteServiceResult) => completeCallback.Invoke(GetEmailConfirmResult(remoteServiceResult)));
		}
		public void KioskOptIn(long kioskId, List<IOptInItem> optInItems, RemoteServiceCallback callback)
		{
			IRentalSession rentalSession = ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession();

			// Work runs on the thread pool, so this method returns at once, and the outcome
			// reaches the caller only through the callback service.
			ThreadPool.QueueUserWorkItem(o =>
			{
				// The count rises only once the pool starts the job, so CanSwitch does not see a
				// job that is still queued.
				Interlocked.Increment(ref m_working);

				ErrorList errors = null;

				try
				{
					// Only items whose OptInMethodData is non-empty are sent, and a null list
					// counts as empty. For example, with three items of which one has data, one
					// item is sent. The query is lazy, so Any and the API call each enumerate it
					// again.
					IEnumerable<IOptInItem> optInItemsWithData = (optInItems ?? new List<IOptInItem>()).Where(x => !string.IsNullOrEmpty(x.OptInMethodData));
					if (optInItemsWithData.Any())
					{
						errors = PerformKioskOptInApiCall(kioskId, optInItemsWithData);
					}
					else
					{
						// If no item qualifies, no remote call is made and the count in the
						// message covers the whole original list. Two items with empty data give
						// "2 items were missing OptInMethodData", and a null list gives "0 items".
						errors = new ErrorList() { 
							Error.NewError("U001", "No Valid Optins To Send", (optInItems?.Count() ?? 0) + " items were missing OptInMethodData"),
						};
					}
				}
				catch (Exception ex)
				{
					LogHelper.Instance.Log("An unhandled exception was raised in PromotionServices.KioskOptIn.", ex);
					// An exception is turned into an error entry so that the callback below still
					// receives a result.
					errors = new ErrorList() {
						Error.NewError("Exception", "Opt-in call failed", ex.Message),
					};
				}
				finally
				{
					try
					{
						// With no callback, or no registered callback service, the result is
						// dropped and nothing is reported.
						if (callback != null)
						{
							ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
							if (callbackService != null)
							{
								RemoteServiceResult responseResult = new RemoteServiceResult()
								{
									Success = true
								};

								if (errors != null)
								{
									responseResult.Errors.AddRange(errors);
									// Success starts true and is recomputed from ContainsError on
									// the merged list, so a null error list leaves it true.
									responseResult.Success = !responseResult.Errors.ContainsError();
								}

								callbackService.EnqueueCallback(new RemoteServiceCallbackEntry()
								{
									Callback = callback,
									Result = responseResult,
									Message = "Invoking callback from PromotionServices.KioskOptIn."
								});
							}
						}
					}
					finally
					{
						// Kept in an inner finally so that the counter goes back down even if
						// building or enqueueing the callback throws.
						Interlocked.Decrement(ref m_working);
					}
				}
			});
		}
		
		/// <summary>
		/// Returns the private data holder below, which the caller fills before passing it to
		/// KioskOptIn.
		/// </summary>
		public IOptInItem NewOptInItem()
		{
			return new OptInItem();
		}

		#region OptInItem class

		private class OptInItem : IOptInItem
		{
			public long ItemId { get; set; }
			public KioskOptIntItemType Item_Type { get; set; }
			public OptInMethodType OptInMethodType { get; set; }
			public string OptInMethodData { get; set; }
			public string TemplateName { get; set; }
			public string CampaignName { get; set; }

			public OptInItem()
			{

			}
		}

		#endregion

		#region Settings
		public ConfirmationStatus ConfirmationStatusCode
		{
			get
			{
				// A missing value reads as "DoNotShow". Enum.Parse ignores case here, but a stored
				// text that matches no ConfirmationStatus name or number makes this getter throw.
				string propVal = ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue(RegistryPath, RegistryKeys.ConfirmationStatusCode, "DoNotShow");
				return (ConfirmationStatus)Enum.Parse(typeof(ConfirmationStatus), propVal, true);
			}
			set
			{
				ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue(RegistryPath, RegistryKeys.ConfirmationStatusCode, value);
			}
		}
		public string CustomerProfileNumber
		{
			get
			{
				return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue(RegistryPath, RegistryKeys.CustomerProfileNumber, string.Empty);
			}
			set
			{
				ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue(RegistryPath, RegistryKeys.CustomerProfileNumber, value);
			}
		}
		public bool? EmailVerified
		{
			get
			{
				// Reads back as null when the value is missing or is not a bool string. The setter
				// stores value.ToString(), so true is stored as "True" and parses back to true,
				// while null is stored as an empty string, fails TryParse and comes back as null.
				bool? emailVerified = null;

				if (bool.TryParse(ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>(RegistryPath, RegistryKeys.EmailVerified, null), out bool bValue))
				{
					emailVerified = bValue;
				}

				return emailVerified;
			}
			set
			{
				ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue(RegistryPath, RegistryKeys.EmailVerified, value.ToString());
			}
		}
		public bool LiveCall
		{
			get
			{
				// Defaults to true, so a machine without this value makes live calls.
				return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>(RegistryPath, RegistryKeys.LiveCall, true);
			}
			set
			{
				ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue(RegistryPath, RegistryKeys.LiveCall, value);
			}
		}
		public string MobilePhoneNumber
		{
			get
			{
				return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>(RegistryPath, RegistryKeys.MobilePhoneNumber, string.Empty);
			}
			set
			{
				ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue(RegistryPath, RegistryKeys.MobilePhoneNumber, value);
			}
		}
		public bool PromptForEarlyId
		{
			get
			{
				return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>(RegistryPath, RegistryKeys.PromptForEarlyId, false);
			}
			set
			{
				ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue(RegistryPath, RegistryKeys.PromptForEarlyId, value);
			}
		}
		public bool PromptForPerks
		{
			get
			{
				return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>(RegistryPath, RegistryKeys.PromptForPerks, false);
			}
			set
			{
				ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue(RegistryPath, RegistryKeys.PromptForPerks, value);
			}
		}
		public bool TextClubEnabled
		{
			get
			{
				return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>(RegistryPath, RegistryKeys.TextClubEnabled, false);
			}
			set
			{
				ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue(RegistryPath, RegistryKeys.TextClubEnabled, value);
			}
		}
		public void Reset()
		{
			// Left for Future usage
		}
		/// <summary>
		/// Consulted only by SendSimulatedCall, which means it has no effect while LiveCall is
		/// true.
		/// </summary>
		public bool SimulateCommunicationsFailure
		{
			get
			{
				return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>(RegistryPath, RegistryKeys.SimulateCommunicationsFailure, false);
			}
			set
			{
				ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue(RegistryPath, RegistryKeys.SimulateCommunicationsFailure, value);
			}
		}
		#endregion

		public bool CanSwitch()
		{
			// True only when no started job is between its increment and decrement. Jobs still
			// waiting in the thread pool are not counted.
			return m_working == 0;
		}

		protected IRemoteServiceResult PerformEmailConfirmationApiCall(long kioskId, string emailAddress, string accountNumber)
		{
			// The flag is read on every call, so changing the configuration redirects the next
			// call without recreating this object.
			if (ServiceLocator.Instance.GetService<IConfiguration>().SendMarketingApisToKioskClientService)
			{
				return KCSPerformEmailConfirmationApiCall(kioskId, emailAddress, accountNumber);
			}
			else
			{
				return KSPerformEmailConfirmationApiCall(kioskId, emailAddress, accountNumber);
			}
		}
		protected ErrorList PerformKioskOptInApiCall(long kioskId, IEnumerable<IOptInItem> optInItems)
		{
			if (ServiceLocator.Instance.GetService<IConfiguration>().SendMarketingApisToKioskClientService)
			{
				return KCSPerformKioskOptInApiCall(kioskId, optInItems);
			}
			else
			{
				return KSPerformKioskOptInApiCall(kioskId, optInItems);
			}
		}
		
		/// <summary>
		/// Maps the snake_case property bag built by SendLiveCall or SendSimulatedCall into the
		/// typed result. Any exception, for example from a GetProperty conversion, is logged and
		/// turned into a null return.
		/// </summary>
		private IEmailConfirmResult GetEmailConfirmResult(IRemoteServiceResult result)
		{
			try
			{
				var emailConfirmResult = new EmailConfirmResult
				{
					Success = result.Success,
					Errors = result.Errors,
					CustomerProfileNumber = result.GetProperty<string>("customer_profile_number"),
					MobilePhoneNumber = result.GetProperty<string>("mobile_phone_number"),
					PromptForPerks = result.GetProperty<bool>("prompt_for_perks"),
					PromptForEarlyId = result.GetProperty<bool>("prompt_for_early_id"),
					TextClubEnabled = result.GetProperty<bool>("text_club_enabled"),
					EmailVerified = result.GetProperty<bool?>("email_verified")
				};

				ConfirmationStatus confirmationStatus = ConfirmationStatus.Unconfirmed;
				string confirmStatusResult = result.GetProperty<string>("confirmation_status");

				// This Enum.TryParse overload is case-sensitive. An empty or unknown value, such
				// as the String.Empty written by the KS path when ConfirmationStatus is absent,
				// leaves the status as Unconfirmed.
				if (Enum.TryParse(confirmStatusResult, out ConfirmationStatus result2))
				{
					confirmationStatus = result2;
				}

				emailConfirmResult.ConfirmationStatus = confirmationStatus;
				return emailConfirmResult;
			}
			catch (Exception ex)
			{
				LogHelper.Instance.LogException("Unhandled Exception processing Email result", ex);
				return null;
			}
		}
		private void SendEmailConfirm(long kioskId, string emailAddress, string accountNumber, RemoteServiceCallback completeCallback)
		{
			// LiveCall is re-read on each request, so switching between live and simulated mode
			// takes effect immediately.
			if (LiveCall)
			{
				SendLiveCall(kioskId, emailAddress, accountNumber, completeCallback);
			}
			else
			{
				SendSimulatedCall(completeCallback);
			}
		}
		private void SendLiveCall(long kioskId, string emailAddress, string accountNumber, RemoteServiceCallback completeCallback)
		{
			IRentalSession rentalSession = ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession();

			ThreadPool.QueueUserWorkItem(o =>
			{
				RemoteServiceResult result = new RemoteServiceResult();
				// Set before the remote call, so it is present even if the call throws. In that
				// case only this flag and ExecutionTime reach the callback.
				result.Properties["is_online"] = true;

				using (ExecutionTimer executionTimer = new ExecutionTimer())
				{
					try
					{
						Interlocked.Increment(ref m_working);

						IRemoteServiceResult responseResult = PerformEmailConfirmationApiCall(kioskId, emailAddress, accountNumber);

						result.Success = responseResult.Success;
						// Copies every response property, which is how the keys that
						// GetEmailConfirmResult reads are carried across.
						foreach (var entry in responseResult.Properties)
							result.Properties.Add(entry);

						if (responseResult.Errors != null)
						{
							result.Errors.AddRange(responseResult.Errors);
						}
					}
					catch (Exception ex)
					{
						// The exception is logged and swallowed, and the finally block still
						// enqueues the callback.
						LogHelper.Instance.Log("An unhandled exception was raised in BaseMarketingServices.SendLiveCall.", ex);
					}
					finally
					{
						try
						{
							// Elapsed is read inside the using block, before the timer is
							// disposed.
							result.ExecutionTime = executionTimer.Elapsed;

							// Invoke our callback.
							ServiceLocator.Instance.GetService<ICallbackService>().EnqueueCallback(new RemoteServiceCallbackEntry()
							{
								Callback = completeCallback,
								Result = result,
								Message = "Invoking completeCallback from BaseMarketingServices.SendLiveCall."
							});
						}
						finally
						{
							// Matches the increment at the start of the try, whether the job
							// succeeded or failed.
							Interlocked.Decrement(ref m_working);
						}
					}
				}
			});
		}
		private void SendSimulatedCall(RemoteServiceCallback completeCallback)
		{
			ThreadPool.QueueUserWorkItem(o =>
			{
				LogHelper.Instance.Log("Simulated call to KioskServices.MarketingOptinServices.");
				RemoteServiceResult result = new RemoteServiceResult();

				using (ExecutionTimer executionTimer = new ExecutionTimer())
				{
					try
					{
						Interlocked.Increment(ref m_working);

						// The failure simulation returns a failed, offline, busy result carrying a
						// Release instruction. Its confirmation_status of Unconfirmed and null
						// email_verified make GetEmailConfirmResult report Unconfirmed and a null
						// EmailVerified.
						if (SimulateCommunicationsFailure)
						{
							result.Properties["has_errors"] = false;
							result.Success = false;

							RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
							{
								Type = InstructionType.Release
							};
							result.InnerInstructions.Add(instruction);
							result.Properties["server_name"] = "Simulated";
							result.Properties["server_busy"] = true;
							result.Properties["is_online"] = false;
							result.Properties["confirmation_status"] = ConfirmationStatus.Unconfirmed.ToString();
							result.Properties["email_verified"] = null;
						}
						else
						{
							result.Success = true;
							result.Properties["has_errors"] = false;
							// The success simulation echoes the stored settings back as the
							// response, so a tester shapes the result by changing those settings.
							// A bad stored ConfirmationStatusCode makes this getter throw, and the
							// catch below then takes over.
							result.Properties["confirmation_status"] = ConfirmationStatusCode.ToString();
							result.Properties["customer_profile_number"] = CustomerProfileNumber;
							result.Properties["mobile_phone_number"] = MobilePhoneNumber;
							result.Properties["prompt_for_perks"] = PromptForPerks;
							result.Properties["prompt_for_early_id"] = PromptForEarlyId;
							result.Properties["text_club_enabled"] = TextClubEnabled;
							result.Properties["email_verified"] = EmailVerified;

							result.Properties["server_name"] = "Simulated";
							result.Properties["server_busy"] = false;
							result.Properties["is_online"] = true;

							// Holds the server time in three forms: ticks, a DateTimeKind name,
							// and a string with second precision.
							Dictionary<string, object> serverTime = new Dictionary<string, object>();
							DateTime theTime = DateTime.Now;
							serverTime.Add("theDate", theTime.Ticks);
							serverTime.Add("dateTimeKind", DateTimeKind.Utc.ToString());
							serverTime.Add("dateString", theTime.ToString("yyyy-MM-ddTHH:mm:ss"));
							result.Properties["server_time"] = serverTime;
						}
					}
					catch (Exception ex)
					{
						LogHelper.Instance.Log("An unhandled exception was raised in MarketingOptinServicesProxy.SimulatedCall.", ex);
						// The catch path still reports Success with an Unconfirmed status, and it
						// marks server_name as "Catch" so that this outcome can be told apart in
						// logs.
						result.Success = true;
						result.Properties["server_name"] = "Catch";
						result.Properties["confirmation_status"] = ConfirmationStatus.Unconfirmed.ToString();
					}
					finally
					{
						try
						{
							result.ExecutionTime = executionTimer.Elapsed;
							LogHelper.Instance.Log("IRemoteServiceResult: {0}", result?.ToObfuscatedString());

							// Invoke our callback.
							ServiceLocator.Instance.GetService<ICallbackService>().EnqueueCallback(new RemoteServiceCallbackEntry()
							{
								Callback = completeCallback,
								Result = result,
								Message = "Invoking completeCallback from MarketingOptinServicesProxy.SimulatedCall."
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
		/// Delegates entirely to the Marketing client of IKioskClientService and logs its base URL
		/// first.
		/// </summary>
		private IRemoteServiceResult KCSPerformEmailConfirmationApiCall(long kioskId, string emailAddress, string accountNumber)
		{
			LogHelper.Instance.Log("Live call to KioskClientService EmailConfirmation, URL: {0}", ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);

			return ServiceLocator.Instance.GetService<IKioskClientService>().Marketing.EmailConfirmation(kioskId, emailAddress, accountNumber);
		}
		private ErrorList KCSPerformKioskOptInApiCall(long kioskId, IEnumerable<IOptInItem> optInItems)
		{
			LogHelper.Instance.Log("Live call to KioskClientService KioskOptIn, URL: {0}", ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);

			return ServiceLocator.Instance.GetService<IKioskClientService>().Marketing.KioskOptIn(kioskId, optInItems);
		}
		/// <summary>
		/// Sends a synchronous EmailConfirm message through KioskServicesProxy and maps the
		/// PascalCase keys of the response onto the snake_case property names that
		/// GetEmailConfirmResult reads.
		/// </summary>
		private IRemoteServiceResult KSPerformEmailConfirmationApiCall(long kioskId, string emailAddress, string accountNumber)
		{
			IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();

			// Ticks keep full precision while dateString keeps whole seconds only. For example, a
			// time of 14:05:09.750 is written as ending in T14:05:09, and the 750 ms survive only
			// in theDate.
			Dictionary<string, object> timestampMessage = new Dictionary<string, object>();
			DateTime now = DateTime.Now;
			timestampMessage.Add("theDate", now.Ticks);
			timestampMessage.Add("dateTimeKind", DateTimeKind.Unspecified.ToString());
			timestampMessage.Add("dateString", now.ToString("yyyy-MM-ddTHH:mm:ss"));
			LogHelper.Instance.Log("Live call to KioskServices EmailConfirmation, URL: {0}", KioskServicesProxy.Instance.Url);
			// A new ClientId is generated for every message, so two calls never share one.
			IDictionary<string, object> response = KioskServicesProxy.Instance.ExecuteMessage(new
			{
				MessageType = "EmailConfirm",
				TimeStamp = timestampMessage,
				EmailAddress = emailAddress,
				AccountNumber = accountNumber,
				ClientId = Guid.NewGuid(),
				KioskId = kioskId,
				EngineVersion = macroService["EngineVersion"],
				AppVersion = macroService["ProductVersion"],
				KeepAlive = false
			});

			// A missing Success key means failure. A value that is not a bool makes the cast
			// throw, and the exception propagates to SendLiveCall's catch.
			RemoteServiceResult result = new RemoteServiceResult()
			{
				Success = response.ContainsKey("Success") ? (bool)response["Success"] : false,
			};
			// Missing keys become empty strings, false, or null. ConfirmationStatus is cast to the
			// enum and then turned into its name so that GetEmailConfirmResult can parse it back.
			result.Properties["confirmation_status"] = response.ContainsKey("ConfirmationStatus") ? ((ConfirmationStatus)response["ConfirmationStatus"]).ToString() : String.Empty;
			result.Properties["customer_profile_number"] = response.ContainsKey("CustomerProfileNumber") ? ((string)response["CustomerProfileNumber"]) : String.Empty;
			result.Properties["mobile_phone_number"] = response.ContainsKey("MobilePhoneNumber") ? ((string)response["MobilePhoneNumber"]) : String.Empty;
			result.Properties["prompt_for_perks"] = response.ContainsKey("PromptForPerks") ? (bool)response["PromptForPerks"] : false;
			result.Properties["prompt_for_early_id"] = response.ContainsKey("PromptForEarlyId") ? (bool)response["PromptForEarlyId"] : false;
			result.Properties["text_club_enabled"] = response.ContainsKey("TextClubEnabled") ? (bool)response["TextClubEnabled"] : false;
			result.Properties["email_verified"] = response.ContainsKey("EmailVerified") ? (bool?)response["EmailVerified"] : null;

			// Errors are accepted in two shapes: an ArrayList, whose items are copied through
			// Error.NewError, or an IEnumerable of Error, whose items are added as they are. Any
			// other shape is ignored.
			if (response.ContainsKey("Errors"))
			{
				if (response["Errors"] is ArrayList)
				{
					foreach (var item in response["Errors"] as ArrayList)
					{
						Error error = item as Error;
						result.Errors.Add(Error.NewError(error.Code, error.Description, error.Details));
					}
				}
				else if (response["Errors"] is IEnumerable<Error>)
				{
					foreach (Error error in response["Errors"] as IEnumerable<Error>)
					{
						result.Errors.Add(error);
					}
				}
			}

			return result;
		}
		private ErrorList KSPerformKioskOptInApiCall(long kioskId, IEnumerable<IOptInItem> optInItems)
		{
			LogHelper.Instance.Log("Live call to KioskServices KioskOptIn, URL: {0}", KioskServicesProxy.Instance.Url);

			IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();
			// Unlike email confirmation, the opt-in is not sent directly. It is handed to
			// IQueueService under the "KioskOptIn" name, and whatever ErrorList Enqueue returns is
			// passed back to KioskOptIn.
			return ServiceLocator.Instance.GetService<IQueueService>().Enqueue(200, "KioskOptIn", new
			{
				MessageType = "KioskOptIn",
				ClientId = Guid.NewGuid(),
				KioskId = kioskId,
				EngineVersion = macroService["EngineVersion"],
				AppVersion = macroService["ProductVersion"],
				TimeStamp = DateTime.Now,
				OptInItems = optInItems
			});
		}
	}
}
