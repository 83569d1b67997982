using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Authentication;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Authentication;

namespace Brarito.Rental.Services.Authentication
{
	public class AuthenticationServices : IAuthenticationServices
	{

		/// <summary>
		/// Max number of retrys before we lock the account
		/// </summary>
		private const int _maxRetries = 5;

		/// <summary>
		/// How long before the retry count is cleared?
		/// </summary>
		readonly TimeSpan _retryTime = TimeSpan.FromMinutes(1);

		/// <summary>
		/// How long does a user have to wait after locked to be able to retry?
		/// </summary>
		private TimeSpan LockoutTime => TimeSpan.FromMinutes(ServiceLocator.Instance.GetService<IConfiguration>()?.LoginLockoutMinutes ?? 5);

		/// <summary>
		/// Dictionary of users and their failed login attempts
		/// </summary>
		readonly Dictionary<string, UserLoginInfo> _loginFailures = new Dictionary<string, UserLoginInfo>();

		/// <summary>
		/// Counts the number of authentications underway
		/// for diagnostic purposes and debugging. Synchronized.
		/// </summary>
		private int m_working;

		public void Authenticate(string storeNumber, string userName, string password, bool useLdapAuthentication, RemoteServiceCallback completeCallback)
		{

			// A locked user is answered at once, without calling the service. These rejections are
			// not recorded, so they never extend the lockout.
			if (IsUserAccountLocked(userName))
			{
				SendLockoutResponse(userName, completeCallback);
				return;
			}

			// Attempts are recorded before the caller's callback runs.
			CallKCSAuthenticate(storeNumber, userName, password, useLdapAuthentication, r => RecordLoginAttempts(userName, r, completeCallback));
		}

		/// <summary>
		/// Goes to the live KioskClientService to authenticate the user
		/// Network disruption or KioskClientService service issues are considered fallback cases.
		/// </summary>
		/// <param name="storeNumber"></param>
		/// <param name="userName"></param>
		/// <param name="password"></param>
		/// <param name="completeCallback"></param>
		[SuppressMessage("ReSharper", "AccessToDisposedClosure")]
		private void CallKCSAuthenticate(string storeNumber, string userName, string password, bool useLdapAuthentication, RemoteServiceCallback completeCallback)
		{
			// Runs on a worker thread. The caller gets the result only through the callback queue.
			Task.Run(() =>
			{
				var result = new RemoteServiceResult();
				// Assumed online until a null response or an exception says otherwise. Only online
				// failures count toward lockout.
				result.Properties["is_online"] = true;

				using (var et = new ExecutionTimer())
				{
					try
					{
						Interlocked.Increment(ref m_working);

						LogHelper.Instance.Log("Live call to KioskClientService Authenticate, URL: {0}", ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);

						var storeServices = ServiceLocator.Instance.GetService<IStoreServices>();
						if (!storeServices.IsStandAlone)
						{
							var client = ServiceLocator.Instance.GetService<IKioskClientService>();

							// int.Parse throws on a non-numeric store number. The catch below
							// reports that as an offline Error.
							var request = new AuthenticateRequest
							{
								KioskId = int.Parse(storeNumber),
								UseNTAuthentication = useLdapAuthentication,
								Password = EncryptionHelper.Encrypt(password),
								Username = userName
							};

							var response = client.Authentication.Authenticate(request);

							if (response == null)
							{
								result.Properties["response"] = AuthenticationResponse.Error.ToString();
								result.Success = false;
								result.Properties["is_online"] = false;
							}
							else if (response.Success)
							{
								result.Properties["response"] = AuthenticationResponse.Success.ToString();
								result.Success = true;
							}
							else
							{
								result.Success = false;
								var firstError = response.Errors.FirstOrDefault();
								// The first error's code becomes the response. With no errors,
								// Error is used.
								result.Properties["response"] = firstError == null ? AuthenticationResponse.Error.ToString() : firstError.Code;
							}
						}
						else
						{
							LogHelper.Instance.Log("In stand alone mode, skipping call to authenticate.");
							// Stand-alone mode accepts any credentials. LDAP requests get Success
							// and all others get SuccessLightAuth.
							result.Properties["response"] = useLdapAuthentication ? AuthenticationResponse.Success.ToString() : AuthenticationResponse.SuccessLightAuth.ToString();
						}
					}
					catch (Exception e)
					{
						// Any exception marks the result offline, so it is not counted as a failed
						// login attempt.
						LogHelper.Instance.Log("An unhandled exception was raised in AuthenticationServicesProxy.Authenticate.", e);
						result.Properties["response"] = AuthenticationResponse.Error.ToString();
						result.Properties["is_online"] = false;
					}
					finally
					{
						// The nested finally decrements the working counter even if enqueuing the
						// callback throws.
						try
						{
							result.ExecutionTime = et.Elapsed;
							result.Properties["stand_alone"] = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
							LogHelper.Instance.Log("IRemoteServiceResult: {0}", result?.ToObfuscatedString());
							ServiceLocator.Instance.GetService<ICallbackService>()?.EnqueueCallback(new RemoteServiceCallbackEntry { Callback = completeCallback, Result = result, Message = "Invoking completeCallback from AuthenticationServicesProxy.Authenticate." });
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
		/// Fetches if a user is locked. This keeps track of number of retries and lockout time
		/// </summary>
		/// <param name="userName"></param>
		/// <returns></returns>
		bool IsUserAccountLocked(string userName)
		{
			if (_loginFailures.ContainsKey(userName))
			{
				UserLoginInfo loginInfo = _loginFailures[userName];
				// Locked only after at least five failures, and only within LockoutTime of the
				// last one. With the default of 5 minutes, the lock lifts five minutes after the
				// last counted failure.
				return loginInfo.FailedAttempts >= _maxRetries &&
					(DateTime.Now - loginInfo.LastAttemptTime) < LockoutTime;
			}
			return false;
		}

		private void RecordLoginAttempts(string userName, IRemoteServiceResult result, RemoteServiceCallback completeCallback)
		{
			try
			{
				if (result.Success)
				{
					//
					// Remove the login failure if it exists
					//
					if (_loginFailures.ContainsKey(userName))
					{
						_loginFailures.Remove(userName);
					}
					return;
				}

				//
				// Only count failures when the service was reached
				//
				if (!(bool)result.Properties["is_online"])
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
					var loginInfo = _loginFailures[userName];

					// 
					// If we're still in the retry time limit then just increment the failed attempts
					// 
					if (DateTime.Now - loginInfo.FirstAttemptTime > _retryTime)
					{
						// A failure more than one minute after the window's first failure starts a
						// new count at 1. Five failures must therefore fall within one minute to
						// lock the account.
						loginInfo.FailedAttempts = 1;
						loginInfo.FirstAttemptTime = DateTime.Now;
					}
					else
					{
						loginInfo.FailedAttempts++;
					}

					// LockoutTime is measured from this time, so every counted failure restarts
					// the lockout period.
					loginInfo.LastAttemptTime = DateTime.Now;
				}
			}
			catch (Exception exc)
			{
				LogHelper.Instance.LogException("Exception encountered while recording failed login", exc);
			}
			finally
			{
				// The caller's callback always runs, even when recording throws.
				completeCallback.Invoke(result);
			}
		}

		/// <summary>
		/// Sends a response that the user is locked
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="completeCallback"></param>
		void SendLockoutResponse(string userName, RemoteServiceCallback completeCallback)
		{
			LogHelper.Instance.Log("AuthenticationServicesProxy ignoring request from locked accout: UserName " + userName);
			var lockoutResult = new RemoteServiceResult { Success = false };
			lockoutResult.Properties["response"] = AuthenticationResponse.AccountLocked.ToString();
			lockoutResult.Properties["is_online"] = true;
			// Reports is_online true so the caller treats the lockout as a real answer rather than
			// a fallback.
			completeCallback.Invoke(lockoutResult);
		}

		class UserLoginInfo
		{
			public string UserId { get; set; }
			public int FailedAttempts { get; set; }
			public DateTime LastAttemptTime { get; set; }
			public DateTime FirstAttemptTime { get; set; }
		}
	}
}
