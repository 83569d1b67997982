using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using DeviceService.ComponentModel;
using Brarito.BrokerServices.Proxy.ComponentModel;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Transactions;
using Brarito.Rental.Model.KioskClientService.TestData;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Model.Transaction;
using Brarito.Rental.Services.Session;
using Brarito.Lua;
using Error = Brarito.Rental.Model.Error;

namespace Brarito.Rental.Services.KioskClientService.Transactions
{
	/// <summary>
	/// Talks to the kiosk client service's transaction endpoints, using the base URL, request
	/// executor and response logging inherited from BaseKioskClientService.
	/// </summary>
	public class KioskClientServiceTransaction : BaseKioskClientService, IKioskClientServiceTransaction
	{
		/// <summary>
		/// Counts the authorize and pickup-validation calls now in progress; it is changed only
		/// through Interlocked, and each increment has a matching decrement in a finally block, so
		/// the count returns to its earlier value even when a call throws.
		/// </summary>
		private int m_working;

		/// <summary>
		/// Holds the route segment that the endpoint URLs below also spell out as literal strings.
		/// </summary>
		const string _apiPath = "api/transaction";

		public KioskClientServiceTransaction() { }

		/// <summary>
		/// Callback form of AuthorizeAsync. Unlike the pickup and reservation variants, it does not
		/// flatten the result into separate properties; the whole IAuthorizeResult object is stored
		/// under the "AuthorizeResult" key.
		/// </summary>
		public void Authorize(Guid sessionId, AuthorizeType authorizeType, string customerProfileNumber,
			RemoteServiceCallback completeCallback)
		{
			// Runs on a thread-pool thread because .Result blocks until the async call finishes;
			// the caller returns at once and hears back only through completeCallback.
			ThreadPool.QueueUserWorkItem((object o) =>
			{
				RemoteServiceResult remoteServiceResult = new RemoteServiceResult();
				IAuthorizeResult result = AuthorizeAsync(sessionId, authorizeType, customerProfileNumber).Result;
				remoteServiceResult.Properties["AuthorizeResult"] = result;
				remoteServiceResult.Success = result.Success;
				completeCallback.Invoke(remoteServiceResult);
			});
		}

		/// <summary>
		/// Authorizes the session's cart against a credit card or, for any other AuthorizeType, a
		/// gift card. A missing session gives an Error response with IsOnline true and no request
		/// sent; stand-alone mode gives a local approval; an exception gives the approved response
		/// marked offline with names defaulting to "NA".
		/// </summary>
		public async Task<IAuthorizeResult> AuthorizeAsync(Guid sessionId, AuthorizeType authorizeType, string customerProfileNumber)
		{
		    // Starts out online; the value is replaced below by the service's reply or by the
		    // offline and exception branches.
		    AuthorizeResult authorizeResult = new AuthorizeResult() {SessionId = sessionId, AuthorizeType = authorizeType};
			authorizeResult.IsOnline = true;
		    IRentalSessionService service = ServiceLocator.Instance.GetService<IRentalSessionService>();
		    // Card holder names for the result come from the current rental session's track data,
		    // which can be null; every later use of it allows for that.
		    ITrackData trackData = service?.GetCurrentSession()?.TrackData;
			IShoppingSessionService shoppingSessionService = ServiceLocator.Instance.GetService<IShoppingSessionService>();
			IShoppingSession sessionObject = shoppingSessionService.GetSession(sessionId.ToString());
			// Used both as the Response when the session is missing and as the fallback when an
			// error code cannot be mapped to a response name.
			string errorString = AuthorizeResponse.Error.ToString();

            // This check runs before the try and before m_working is incremented, so an early
            // return leaves the counter and the timer untouched.
            if (sessionObject == null)
            {
                authorizeResult.Response = errorString;
                return authorizeResult;
            }

		    string approvedString = AuthorizeResponse.Success.ToString();

            // The timer covers both the network call and the stand-alone delay; its Elapsed value
            // is logged in the finally block.
            using (ExecutionTimer executionTimer = new ExecutionTimer())
			{
				try
				{
					// Incremented inside the try so that the nested finally below always pairs it
					// with a decrement, including on the early return from the catch.
					Interlocked.Increment(ref m_working);
					if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
					{
						// Only the wording of the log line depends on IsAuthorizeLiveCall; the
						// request below is sent the same way in both cases.
						var serviceMessage = IsAuthorizeLiveCall ? "Live TransactionService" : "Test data";
						LogHelper.Instance.Log($"{serviceMessage} Authorize call via KCS");
						// int.Parse throws when StoreNumber is not numeric, which sends control to
						// the catch block and yields the offline approved result instead of a
						// request.
						AuthorizeRequest authorizeRequest = new AuthorizeRequest
						{
							MessageId = Guid.NewGuid(),
							KioskId = int.Parse(sessionObject.StoreNumber),
							CreditCard = GetCreditCardData(sessionObject, true),
							TransactionDate = DateTime.Now,
							AuthAcceptFlag = sessionObject.ShoppingCart.AuthAcceptFlag,
							AuthRuleId = sessionObject.ShoppingCart.AuthRuleId,
							AuthAmount = sessionObject.ShoppingCart.AuthAmount,
							SkipAuthRule = sessionObject.ShoppingCart.SkipAuthRule,
							ShoppingCart = ShoppingCartMessageHelper.CreateShoppingCart(sessionId),
                            CustomerProfileNumber = customerProfileNumber
					};
						LogHelper.Instance.Log(string.Format("AuthorizeRequest: {0}", authorizeRequest?.Scrub()));
					    // CreditCard posts to the Authorize endpoint; every other AuthorizeType
					    // uses the gift card endpoint, whose reply is converted into an
					    // AuthorizeResult.
					    if (authorizeType == AuthorizeType.CreditCard)
					    {
					        authorizeResult = await CallAuthorizeAsync(authorizeRequest);
					    }
					    else
					    {
					        authorizeResult = await CallGiftCardAuthorizeAsync(authorizeRequest);
					    }

                        // A null reply, meaning no response body, is replaced by a failed result
                        // carrying a Failure error, so the error-mapping steps below run on it
                        // rather than on null.
                        if (authorizeResult == null)
						{
						    authorizeResult = new AuthorizeResult() {Success = false};
                            authorizeResult.AddError(AuthorizeResponse.Failure.GetResponseCodeAttributeName(), AuthorizeResponse.Failure.ToString());
						}
						// Response is set to the approved string first and only overwritten below
						// when the reply counts as online, so an offline-coded failure keeps this
						// value.
						authorizeResult.Response = approvedString;
						authorizeResult.SessionId = sessionId;
					    // A successful reply's reference number is stored on the cart;
					    // Convert.ToInt64 throws on a non-numeric value, and that exception is
					    // handled by the catch block.
					    if (authorizeResult.Success && !string.IsNullOrEmpty(authorizeResult.ReferenceNumber))
					        sessionObject.ShoppingCart.SetReferenceNumber(Convert.ToInt64(authorizeResult.ReferenceNumber));
						// Starts as the Success name so that a successful reply, or a failure
						// without errors, is judged online below.
						string text = AuthorizeResponse.Success.ToString();
						if (!authorizeResult.Success)
						{
							// Here errors are only read when Success is false; the pickup and
							// reservation variants read them whatever Success says.
							IReadOnlyList<Brarito.Rental.Model.Error> errors = authorizeResult.Errors;
							if (errors != null && (errors?.Count ?? 0) > 0)
							{
							    Error error = authorizeResult.Errors[0];
							    // Maps the first error's code to the name of the AuthorizeResponse
							    // field whose ResponseCodeAttribute matches it; when the error,
							    // its code or the lookup result is null, the generic Error name is
							    // used.
							    text = (ResponseCodeAttribute.GetFieldsForResponseCode(typeof(AuthorizeResponse?), error?.Code ?? errorString)?.ToString() ?? errorString);
							}
						}
						// For example, a code that maps to "DEC" gives IsOnline false and Response
						// stays the approved string, while a code that maps to any name outside
						// the decline list keeps IsOnline true and Response becomes that name.
						authorizeResult.IsOnline = AuthErrorCodeIndicatesOnline(text);
						if (authorizeResult.IsOnline)
						{
							authorizeResult.Response = text;
						}
						// Passing no default means the names are null when there is no track data.
						PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData);
					}
					else
					{
						// Stand-alone mode never contacts the service; it approves locally and
						// marks the result offline.
						LogHelper.Instance.Log("In stand alone mode, skipping realtime call to Authorize.", LogEntryType.Info);
						authorizeResult.Success = true;
						authorizeResult.Response = approvedString;
						authorizeResult.IsOnline = false;
						PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData);
						authorizeResult.ConfirmationStatus = ConfirmationStatus.NotChecked.ToString();
						// The event is created unsignalled and nothing sets it, so this blocks the
						// current thread for the full one second before returning.
						new AutoResetEvent(false).WaitOne(1000);
					}
				}
				catch (Exception ex)
				{
					LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceTransactions.Authorize.", ex);
					authorizeResult.Response = approvedString;
					authorizeResult.IsOnline = false;
					// With defaultToNA true, missing track data gives "NA" for both names instead
					// of null.
					PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData, true);
				    // The finally block still runs after this return, so the returned object also
				    // gets StandAlone set and the counter is decremented.
				    return authorizeResult;
				}
				finally
				{
					// The inner try/finally makes sure the decrement happens even if logging or
					// the store-services lookup throws.
					try
					{
                        LogHelper.Instance.Log(string.Format("Authorize Result: {0}", authorizeResult?.Scrub()));
                        LogHelper.Instance.Log(string.Format("Authorize completed in {0} ms", executionTimer.Elapsed));
						// StandAlone is read again here rather than reused from the branch choice,
						// so it reflects the store setting at the moment the call completes.
						authorizeResult.StandAlone = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
					}
					finally
					{
						Interlocked.Decrement(ref m_working);
					}
				}
			    return authorizeResult;
			}
		}

		/// <summary>
		/// Callback form of PickupAuthorizeAsync; the result is flattened into named properties
		/// through AddPropertiesToResult before the callback runs.
		/// </summary>
		public void PickupAuthorize(string sessionId, string customerProfileNumber, long referenceNumber, bool cartWasModified, RemoteServiceCallback completeCallback)
		{
			ThreadPool.QueueUserWorkItem((object o) =>
			{
				RemoteServiceResult remoteServiceResult = new RemoteServiceResult();
				IAuthorizeResult result = PickupAuthorizeAsync(sessionId, customerProfileNumber, referenceNumber, cartWasModified).Result;
				AddPropertiesToResult(result, remoteServiceResult);
				remoteServiceResult.Success = result.Success;
				completeCallback.Invoke(remoteServiceResult);
			});
		}

		/// <summary>
		/// Pickup variant of AuthorizeAsync that also sends the reservation reference number and
		/// whether the cart was changed. Guid.Parse runs before any try, so a malformed session id
		/// throws FormatException out of this method instead of giving an error result.
		/// </summary>
		public async Task<IAuthorizeResult> PickupAuthorizeAsync(string sessionIdString, string customerProfileNumber, long referenceNumber, bool cartWasModified)
		{
		    Guid sessionId = Guid.Parse(sessionIdString);
		    AuthorizeResult authorizeResult = new AuthorizeResult() {SessionId = sessionId};
			authorizeResult.IsOnline = true;
		    IRentalSessionService service = ServiceLocator.Instance.GetService<IRentalSessionService>();
		    ITrackData trackData = service?.GetCurrentSession()?.TrackData;
			IShoppingSessionService shoppingSessionService = ServiceLocator.Instance.GetService<IShoppingSessionService>();
			// The session is looked up by the original string, while the parsed Guid is used for
			// the cart message and the result.
			IShoppingSession sessionObject = shoppingSessionService.GetSession(sessionIdString);
			string errorString = AuthorizeResponse.Error.ToString();

            if (sessionObject == null)
            {
                authorizeResult.Response = errorString;
                return authorizeResult;
            }

		    string approvedString = AuthorizeResponse.Success.ToString();

			using (ExecutionTimer executionTimer = new ExecutionTimer())
			{
				try
				{
					// Incremented inside the try so the nested finally always pairs it with a
					// decrement.
					Interlocked.Increment(ref m_working);
					if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
					{
						var serviceMessage = IsAuthorizeLiveCall ? "Live TransactionService" : "Test data";
						LogHelper.Instance.Log($"{serviceMessage} PickupAuthorize call via KCS");
						// Carries the same cart and authorization-rule fields as the plain
						// authorize request, plus ReferenceNumber and CartWasModified.
						PickupAuthRequest pickupAuthRequest = new PickupAuthRequest
						{
							MessageId = Guid.NewGuid(),
							KioskId = int.Parse(sessionObject.StoreNumber),
							CreditCard = GetCreditCardData(sessionObject, true),
							TransactionDate = DateTime.Now,
                            AuthAcceptFlag = sessionObject.ShoppingCart.AuthAcceptFlag,
                            AuthRuleId = sessionObject.ShoppingCart.AuthRuleId,
                            AuthAmount = sessionObject.ShoppingCart.AuthAmount,
                            SkipAuthRule = sessionObject.ShoppingCart.SkipAuthRule,
                            ShoppingCart = ShoppingCartMessageHelper.CreateShoppingCart(sessionId),
							CustomerProfileNumber = customerProfileNumber,
							ReferenceNumber = referenceNumber,
							CartWasModified = cartWasModified
						};
						LogHelper.Instance.Log(string.Format("PickupAuthorizeRequest: {0}", pickupAuthRequest?.Scrub()));
						authorizeResult = await CallPickupAuthorizeAsync(pickupAuthRequest);
						// A null reply becomes a failed result with a Failure error so that the
						// error mapping below can run.
						if (authorizeResult == null)
						{
						    authorizeResult = new AuthorizeResult() {Success = false};
						    authorizeResult.AddError(AuthorizeResponse.Failure.GetResponseCodeAttributeName(), AuthorizeResponse.Failure.ToString());
						}
						// Stays as the approved string unless the reply counts as online below.
						authorizeResult.Response = approvedString;
						authorizeResult.SessionId = sessionId;
					    // Only a successful reply with a non-empty reference number updates the
					    // cart; a non-numeric value throws into the catch block.
					    if (authorizeResult.Success && !string.IsNullOrEmpty(authorizeResult.ReferenceNumber))
					        sessionObject.ShoppingCart.SetReferenceNumber(Convert.ToInt64(authorizeResult.ReferenceNumber));
                        string text = AuthorizeResponse.Success.ToString();
					    // Unlike AuthorizeAsync, errors are read even when Success is true, so a
					    // successful reply that carries errors can still change Response and
					    // IsOnline.
					    if (authorizeResult.Errors?.Count > 0)
					    {
					        Error error = authorizeResult.Errors[0];
					        // Falls back to the generic Error name when the first error, its code
					        // or the mapped field is null.
					        text = (ResponseCodeAttribute.GetFieldsForResponseCode(typeof(AuthorizeResponse?), error?.Code ?? errorString)?.ToString() ?? errorString);
					    }
						// Decline and bad-card names give false; any other name, or text that is
						// not an AuthorizeResponse name, gives true.
						authorizeResult.IsOnline = AuthErrorCodeIndicatesOnline(text);
						if (authorizeResult.IsOnline)
						{
							authorizeResult.Response = text;
						}
						PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData);
					}
					else
					{
						// Stand-alone mode approves locally without contacting the service.
						LogHelper.Instance.Log("In stand alone mode, skipping realtime call to PickupAuthorize.", LogEntryType.Info);
						authorizeResult.Success = true;
						authorizeResult.Response = approvedString;
						authorizeResult.IsOnline = false;
						PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData);
						authorizeResult.ConfirmationStatus = ConfirmationStatus.NotChecked.ToString();
						// Blocks the thread for one second, since the unsignalled event is never
						// set.
						new AutoResetEvent(false).WaitOne(1000);
					}
				}
				catch (Exception ex)
				{
					LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceTransactions.PickupAuthorize.", ex);
					// An exception still yields the approved response, marked offline.
					authorizeResult.Response = approvedString;
					authorizeResult.IsOnline = false;
					PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData, true);
				    // The finally block runs after this return and completes StandAlone and the
				    // counter decrement.
				    return authorizeResult;
				}
				finally
				{
					try
					{
                        LogHelper.Instance.Log(string.Format("PickupAuthorize Result: {0}", authorizeResult?.Scrub()));
                        LogHelper.Instance.Log(string.Format("PickupAuthorize completed in {0} ms", executionTimer.Elapsed));
						// Reads the current stand-alone setting, so the flag reflects the store
						// state when the call ends.
						authorizeResult.StandAlone = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
					}
					finally
					{
						Interlocked.Decrement(ref m_working);
					}
				}
			    return authorizeResult;
			}
		}

		/// <summary>
		/// Callback form of ReservationAuthorizeAsync; its result is flattened into named
		/// properties in the same way as pickup authorize.
		/// </summary>
		public void ReservationAuthorize(string sessionId, string customerProfileNumber, long referenceNumber, RemoteServiceCallback completeCallback)
		{
			ThreadPool.QueueUserWorkItem((object o) =>
			{
				RemoteServiceResult remoteServiceResult = new RemoteServiceResult();
				IAuthorizeResult result = ReservationAuthorizeAsync(sessionId, customerProfileNumber, referenceNumber).Result;
				AddPropertiesToResult(result, remoteServiceResult);
				remoteServiceResult.Success = result.Success;
				completeCallback.Invoke(remoteServiceResult);
			});
		}

		/// <summary>
		/// Reservation variant of the authorize flow. Its request carries only identity, card,
		/// cart, profile and reference number, without the authorization-rule fields, and a
		/// malformed session id throws from Guid.Parse before any error handling.
		/// </summary>
		public async Task<IAuthorizeResult> ReservationAuthorizeAsync(string sessionIdString, string customerProfileNumber, long referenceNumber)
		{
		    Guid sessionId = Guid.Parse(sessionIdString);
		    AuthorizeResult authorizeResult = new AuthorizeResult() {SessionId = sessionId};
			authorizeResult.IsOnline = true;
		    IRentalSessionService service = ServiceLocator.Instance.GetService<IRentalSessionService>();
		    ITrackData trackData = service?.GetCurrentSession()?.TrackData;
			IShoppingSessionService shoppingSessionService = ServiceLocator.Instance.GetService<IShoppingSessionService>();
			// A missing session returns an Error response below without a request being sent and
			// without touching m_working.
			IShoppingSession sessionObject = shoppingSessionService.GetSession(sessionIdString);
			string errorString = AuthorizeResponse.Error.ToString();

            if (sessionObject == null)
            {
                authorizeResult.Response = errorString;
                return authorizeResult;
            }

		    string approvedString = AuthorizeResponse.Success.ToString();

            using (ExecutionTimer executionTimer = new ExecutionTimer())
			{
				try
				{
					// Incremented inside the try so the nested finally always decrements it.
					Interlocked.Increment(ref m_working);
					if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
					{
						var serviceMessage = IsAuthorizeLiveCall ? "Live TransactionService" : "Test data";
						LogHelper.Instance.Log($"{serviceMessage} ReservationAuthorize call via KCS");
                        // ReferenceNumber is sent as text here, while the pickup request sends it
                        // as a number.
                        ResvAuthRequest resvAuthRequest = new ResvAuthRequest()
                        {
                            MessageId = Guid.NewGuid(),
                            KioskId = int.Parse(sessionObject.StoreNumber),
                            CreditCard = GetCreditCardData(sessionObject, true),
                            TransactionDate = DateTime.Now,
                            ShoppingCart = ShoppingCartMessageHelper.CreateShoppingCart(sessionId),
                            CustomerProfileNumber = customerProfileNumber,
                            ReferenceNumber = referenceNumber.ToString()
                        };
                        LogHelper.Instance.Log(string.Format("ReservationAuthorizeRequest: {0}", resvAuthRequest?.Scrub()));
						authorizeResult = await CallReservationAuthorizeAsync(resvAuthRequest);
						// A missing reply becomes a failed result with a Failure error so the
						// mapping below can run.
						if (authorizeResult == null)
						{
						    authorizeResult = new AuthorizeResult() {Success = false};
                            authorizeResult.AddError(AuthorizeResponse.Failure.GetResponseCodeAttributeName(), AuthorizeResponse.Failure.ToString());
                        }
						authorizeResult.Response = approvedString;
						authorizeResult.SessionId = sessionId;
					    // The cart's reference number is replaced only on success with a non-empty
					    // value; non-numeric text throws into the catch.
					    if (authorizeResult.Success && !string.IsNullOrEmpty(authorizeResult.ReferenceNumber))
					        sessionObject.ShoppingCart.SetReferenceNumber(Convert.ToInt64(authorizeResult.ReferenceNumber));
                        string text = AuthorizeResponse.Success.ToString();
					    // As in pickup authorize, the first error is read whatever Success says.
					    if (authorizeResult.Errors?.Count > 0)
					    {
					        Error error = authorizeResult.Errors[0];
					        text = (ResponseCodeAttribute.GetFieldsForResponseCode(typeof(AuthorizeResponse?), error?.Code ?? errorString)?.ToString() ?? errorString);
					    }
						// Decline and bad-card names mark the reply offline and leave Response as
						// the approved string.
						authorizeResult.IsOnline = AuthErrorCodeIndicatesOnline(text);
						if (authorizeResult.IsOnline)
						{
							authorizeResult.Response = text;
						}
						PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData);
					}
					else
					{
						LogHelper.Instance.Log("In stand alone mode, skipping realtime call to ReservationAuthorize.", LogEntryType.Info);
						authorizeResult.Success = true;
						authorizeResult.Response = approvedString;
						authorizeResult.IsOnline = false;
						PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData);
						authorizeResult.ConfirmationStatus = ConfirmationStatus.NotChecked.ToString();
						// Holds the thread for one second; the event is never signalled.
						new AutoResetEvent(false).WaitOne(1000);
					}
				}
				catch (Exception ex)
				{
					// Exceptions give the approved response marked offline, with names defaulting
					// to "NA".
					LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceTransactions.ReservationAuthorize.", ex);
					authorizeResult.Response = approvedString;
					authorizeResult.IsOnline = false;
					PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData, true);
				    return authorizeResult;
				}
				finally
				{
					try
					{
                        LogHelper.Instance.Log(string.Format("ReservationAuthorize Result: {0}", authorizeResult?.Scrub()));
                        LogHelper.Instance.Log(string.Format("ReservationAuthorize completed in {0} ms", executionTimer.Elapsed));
						// Completes the result after either branch or the catch, while the inner
						// finally guarantees the counter decrement.
						authorizeResult.StandAlone = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
					}
					finally
					{
						Interlocked.Decrement(ref m_working);
					}
				}
			    return authorizeResult;
			}
		}

        /// <summary>
        /// Callback form of ReturnAsync; a null result, which is what ReturnAsync gives after an
        /// exception, is reported as Success false.
        /// </summary>
        public void Return(string storeNumber, ReturnType returnType, string barcode, string returnDate, int deck, int slot, bool failedSecurityRead, string fraudFileName, RemoteServiceCallback completeCallback)
		{
			ThreadPool.QueueUserWorkItem((object o) =>
			{
				RemoteServiceResult result = new RemoteServiceResult();
				IReturnResult returnResult = ReturnAsync(storeNumber, returnType, barcode, returnDate, deck, slot, failedSecurityRead, fraudFileName).Result;
				result.Success = returnResult?.Success ?? false;
				completeCallback(result);
			});
		}

		/// <summary>
		/// Posts a disc return with its barcode, date and deck/slot position and returns the
		/// service's reply, or null when anything throws. fraudFileName is accepted but not placed
		/// in the request.
		/// </summary>
		public async Task<IReturnResult> ReturnAsync(string storeNumber, ReturnType returnType, string barcode, string returnDate, int deck, int slot, bool failedSecurityRead, string fraudFileName)
		{
            // Stays null unless a reply is received, which lets the finally block log "NULL" when
            // the request did not complete.
            IReturnResult result = default(IReturnResult);
            try
            {
                var request = new ReturnRequest
                {
                    MessageId = Guid.NewGuid(),
                    KioskId = int.Parse(storeNumber),
		            ReturnType = (byte)returnType,
		            Barcode = barcode,
		            ReturnDate = returnDate,
		            Deck = deck,
		            Slot = slot,
		            FailedSecurityRead = failedSecurityRead
                };

                LogHelper.Instance.Log($"KioskClientServiceTransaction.ReturnAsync - sending request: {request}");

			    // Uses a fixed 3000 timeout value rather than the configured authorize timeout
			    // used by the other posts.
			    var webResult = await ExecuteAsyncWebRequest<ReturnResult>(new Uri(KioskClientServiceBaseUrl + "/api/transaction/return"), request, HttpRequestType.POST, 3000);
                LogResponse("KioskClientServiceTransactions.Return", webResult);
				// The cast succeeds when Response is null, so a missing body still reaches the
				// caller as null.
				result = (IReturnResult)webResult.Response;

			}
			catch (Exception exc)
			{
				// Exceptions are logged and swallowed; the caller sees a null result.
				LogHelper.Instance.LogException("An unhandled exception was raised in KioskClientServiceTransactions.ReturnAsync.", exc);
			}
			finally
			{
				// Logs a short summary of the reply, or "NULL" when none was received.
				LogHelper.Instance.Log("KioskClientServiceTransaction.ReturnAsync - Result: " + (result != null ?
					string.Format("SuccessAdjustedReturnDate={0}, Success={1}, ErrorCode={2}", result.AdjustedReturnDate, result.Success, result.ErrorCode) :
					"NULL"));
			}
			return result;
		}

		/// <summary>
		/// Callback form of CancelReservationAsync; a null reply is reported as failure, and the
		/// callback may be null.
		/// </summary>
		public void CancelReservation(string storeNumber, long referenceNumber, string reasonCode, RemoteServiceCallback callback)
		{
			ThreadPool.QueueUserWorkItem((object o) =>
			{
				RemoteServiceResult remoteServiceResult = new RemoteServiceResult();
                ICancelReservationResult cancelReservationResponse = CancelReservationAsync(storeNumber, referenceNumber, reasonCode).Result;
                remoteServiceResult.Success = cancelReservationResponse != null ? cancelReservationResponse.Success : false;
				if (callback != null) callback(remoteServiceResult);
			});
		}

        /// <summary>
        /// Asks the service to cancel a reservation, giving the reason code. This method has no
        /// catch, so a non-numeric store number (long.Parse) or a failed request throws to the
        /// caller; in the callback form that surfaces through .Result.
        /// </summary>
        public async Task<ICancelReservationResult> CancelReservationAsync(string storeNumber, long referenceNumber, string reasonCode)
        {

            var configuration = ServiceLocator.Instance.GetService<IConfiguration>();

            var request = new CancelReservationRequest
            {
                KioskId = long.Parse(storeNumber),
                ReferenceNumber = referenceNumber,
                MessageId = Guid.NewGuid(),
                ReasonCode = reasonCode
            };
            LogHelper.Instance.Log("Calling KCS api/transaction/CancelReservation with " + request.ToJson());

            // Uses the configured AuthorizeTimeout, like the other reservation and authorize
            // posts.
            var webResult = await ExecuteAsyncWebRequest<CancelReservationResponse>(new Uri(KioskClientServiceBaseUrl + "/api/transaction/CancelReservation"), request, HttpRequestType.POST, configuration.AuthorizeTimeout);
            LogResponse("KioskClientServiceTransactions.CancelReservation", webResult);
            // Null when no web result or no response body came back.
            return webResult?.Response;
        }

        /// <summary>
        /// Callback form of ExpireReservationAsync; a null reply is reported as failure, and the
        /// callback may be null.
        /// </summary>
        public void ExpireReservation(string storeNumber, long referenceNumber, RemoteServiceCallback callback)
        {
            ThreadPool.QueueUserWorkItem((object o) =>
            {
                RemoteServiceResult remoteServiceResult = new RemoteServiceResult();
                var expireReservationResponse = ExpireReservationAsync(storeNumber, referenceNumber).Result;
                remoteServiceResult.Success = expireReservationResponse != null ? expireReservationResponse.Success : false;
                if (callback != null) callback(remoteServiceResult);
            });
        }

        /// <summary>
        /// Asks the service to expire a reservation. Like CancelReservationAsync it has no catch,
        /// so parse and request exceptions reach the caller.
        /// </summary>
        public async Task<IExpireReservationResult> ExpireReservationAsync(string storeNumber, long referenceNumber)
        {
            var configuration = ServiceLocator.Instance.GetService<IConfiguration>();
            var request = new ExpireReservationRequest
            {
                KioskId = long.Parse(storeNumber),
                ReferenceNumber = referenceNumber,
                MessageId = Guid.NewGuid()
            };

            LogHelper.Instance.Log("Calling KCS api/transaction/ExpireReservation with " + request.ToJson());

            var webResult = await ExecuteAsyncWebRequest<ExpireReservationResponse>(new Uri(KioskClientServiceBaseUrl + "/api/transaction/ExpireReservation"), request,
                HttpRequestType.POST, configuration.AuthorizeTimeout);
            LogResponse("KioskClientServiceTransactions.ExpireReservation", webResult);
            return webResult?.Response;
        }

        /// <summary>
        /// Callback form of ValidatePickupAsync; the result is flattened into named properties,
        /// including Lua tables for the reservation lists.
        /// </summary>
        public void ValidatePickup(string sessionId, List<long> referenceNumbers, RemoteServiceCallback callback)
		{
			ThreadPool.QueueUserWorkItem((object o) =>
			{
				RemoteServiceResult remoteServiceResult = new RemoteServiceResult();
				IPickupValidationResult result = ValidatePickupAsync(sessionId, referenceNumbers).Result;
				AddPickupValidationPropertiesToResult(result, remoteServiceResult);
				remoteServiceResult.Success = result.Success;
				callback(remoteServiceResult);
			});
		}

		/// <summary>
		/// Checks with the service which reservation reference numbers can be picked up with the
		/// current card. A missing session gives an Error response; stand-alone mode and exceptions
		/// give an approved offline result; otherwise the reply's fields, reference number and
		/// transaction entities are copied into the result and the session.
		/// </summary>
		public async Task<IPickupValidationResult> ValidatePickupAsync(string sessionId, List<long> referenceNumbers)
		{
			PickupValidationResult result = new PickupValidationResult();
			// Assume this is true for now, unless we get an explicit DOWN response from KCS indicating that at least one vend machine is down.
			result.IsOnline = true;
			IShoppingSessionService service = ServiceLocator.Instance.GetService<IShoppingSessionService>();
			// Looked up outside the try, so an exception from the lookup itself is not caught
			// here.
			IShoppingSession sessionObject = service.GetSession(sessionId);
			try
			{
				// Incremented before the null-session check, so the finally block decrements it on
				// every path, including the early returns below.
				Interlocked.Increment(ref m_working);
				if (sessionObject == null)
				{
					// A missing session leaves Success at its default and IsOnline true.
					result.Response = AuthorizeResponse.Error.ToString();
				}
				else if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
				{
                    result.IsStandalone = false;
                    LogHelper.Instance.Log("Live call to KCS ValidatePickup");
					ServiceLocator.Instance.GetService<IMacroService>();
					PickupValidationRequest validationRequest = new PickupValidationRequest
					{
						MessageId = Guid.NewGuid(),
						KioskId = ServiceLocator.Instance.GetService<IStoreServices>().StoreNumberInteger,
						CreditCard = GetCreditCardData(sessionObject, true),
                        ReferenceNumbers = referenceNumbers
					};
					DeserializablePickupValidationResult pickupValidationResult = await CallPickupValidationAsync(validationRequest);
					// A null reply counts as failure.
					result.Success = (pickupValidationResult?.Success ?? false);
					// Response starts as the Success name and is replaced below only for a failed
					// reply that carries errors.
					result.Response = AuthorizeResponse.Success.ToString();
					// The reply counts as online only when one was received and none of its errors
					// has the code "PV999".
					result.IsOnline = pickupValidationResult != null && !pickupValidationResult.Errors.Any(e => e.Code == "PV999");
					int? num;
                    if (result.Success)
                    {
                        num = pickupValidationResult?.ReferenceNumbers?.Count;
                        if (num.GetValueOrDefault() > 0)
                        {
                            // The first returned reference number becomes the cart's reference
                            // number; the full list is copied to the result.
                            sessionObject.ShoppingCart.SetReferenceNumber(pickupValidationResult.ReferenceNumbers.First());
                            result.ReferenceNumbers = pickupValidationResult.ReferenceNumbers;
                        }
                    }

                    if (pickupValidationResult != null)
                    {
                        result.ValidReservations = pickupValidationResult.ValidReservations;
                        result.AccountNumber = pickupValidationResult.AccountNumber;
                        result.CustomerProfileNumber = pickupValidationResult.CustomerProfileNumber;
                        // Transaction entities are added to the current rental session only when
                        // the reply has at least one.
                        if ((pickupValidationResult.TransactionEntities?.Count ?? 0) > 0)
                            AddTransactionEntitiesIntoTransactionDataSession(pickupValidationResult.TransactionEntities);
                        result.CancelledReservations = pickupValidationResult.CancelledReservations;
                        result.AllowRop = pickupValidationResult.AllowRop;
                        // Takes the message of the first error whose code is "(A002)" or "(A038)",
                        // or null when there is none.
                        result.CancelReason = pickupValidationResult.Errors?.FirstOrDefault(e => e.Code == "(A002)" || e.Code == "(A038)")?.Message;
                    }

                    // Returns early on success or when there are no errors, leaving Response as
                    // the Success name; the finally block still runs.
                    if (result.Success || (pickupValidationResult?.Errors?.Count ?? 0) <= 0)
						return result;
					IReadOnlyList<Brarito.Rental.Model.Error> errors = pickupValidationResult?.Errors;
					if (errors != null && errors.Count() > 0)
					{
						Brarito.Rental.Model.Error error = errors[0];
						// A null first error also returns with Response still set to the Success
						// name.
						if (error == null)
							return result;
						object fieldsForResponseCode = ResponseCodeAttribute.GetFieldsForResponseCode(typeof(AuthorizeResponse?), error.Code);
						// Maps the first error code to an AuthorizeResponse name through its
						// ResponseCodeAttribute, falling back to the generic Error name when no
						// field matches.
						result.Response = (fieldsForResponseCode != null ? fieldsForResponseCode.ToString() : AuthorizeResponse.Error.ToString());
					}
					else
					{
						// Reached when the reply is null: it counts as having no errors, but it is
						// not successful either.
						result.Response = AuthorizeResponse.Error.ToString();
					}
				}
				else
				{
                    result.IsStandalone = true;
                    LogHelper.Instance.Log("In stand alone mode, skipping realtime call to ValidatePickup.", LogEntryType.Info);
					result.Success = true;
					result.Response = AuthorizeResponse.Success.ToString();
					result.IsOnline = false;
					// Blocks the thread for one second; the event is never signalled.
					new AutoResetEvent(false).WaitOne(1000);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Instance.Log("An unhandled exception was raised in MerchantServicesProxy.ValidatePickup.", ex);
				result.Success = true;
				result.Response = AuthorizeResponse.Success.ToString();
				result.IsOnline = false;
			}
			finally
			{
                // Overwrites the IsStandalone value set in the branches with the store setting
                // read at completion.
                result.IsStandalone = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
                Interlocked.Decrement(ref m_working);
			}
			return result;
		}

        /// <summary>
        /// Copies the service's transaction entities into the current rental session's
        /// TransactionData. A null DiscId or TitleId becomes 0, entries are appended without
        /// checking for duplicates, and any exception, such as one raised when there is no current
        /// session, is logged and not rethrown.
        /// </summary>
        private void AddTransactionEntitiesIntoTransactionDataSession(List<TransactionEntity> transactionEntities)
		{
			try
			{
				Brarito.Rental.Model.Session.ISession rentalSession = ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession();
				if (transactionEntities != null)
				{
					foreach (var deserializableTransactionEntity in transactionEntities)
					{
                        Brarito.Rental.Model.Transaction.TransactionEntity transactionEntity = new Brarito.Rental.Model.Transaction.TransactionEntity()
                        {
                            DiscId = deserializableTransactionEntity.DiscId ?? default(int),
                            Name = deserializableTransactionEntity.Name,
                            Value = deserializableTransactionEntity.Value,
                            TitleId = deserializableTransactionEntity.TitleId ?? default(int)
                        };
                        rentalSession.TransactionData.TransactionEntities.Add(transactionEntity);
                    }
				}
				else
				{
				    LogHelper.Instance.Log("No transaction entities found to add to the transaction data session");
				}
			}
			catch (Exception exception)
			{
				LogHelper.Instance.LogException($"Exception occured in KioskClientTransaction.AddTransactionEntitiesIntoTransactionDataSession method. TransactionEntitiesObject: {transactionEntities}", exception);
			}
		}

		/// <summary>
		/// The request is built on the calling thread before the work item is queued, so the
		/// session and cart are read at call time; a null request from a missing session is passed
		/// on unchanged.
		/// </summary>
		public void Reconcile(string sessionId, string customerProfileNumber, RemoteServiceCallback callback)
		{
		    var request = BuildReconcileRequest(sessionId, customerProfileNumber);
			ThreadPool.QueueUserWorkItem((object o) =>
			{
				RemoteServiceResult result = new RemoteServiceResult();
				// Blocks the pool thread until the post completes; a null reply is reported as
				// failure.
				ReconcileResult reconcileResult = CallReconcileAsync(request).Result;
				result.Success = (reconcileResult?.Success ?? false);
				callback?.Invoke(result);
			});
		}

		/// <summary>
		/// Builds the reconcile request and awaits the same post used by the callback form.
		/// </summary>
		public async Task<IReconcileResult> ReconcileAsync(string sessionId, string customerProfileNumber)
		{
			var request = BuildReconcileRequest(sessionId, customerProfileNumber);
			return await CallReconcileAsync(request);
		}

		/// <summary>
		/// Posts the reconcile request with the configured AuthorizeTimeout and returns the reply
		/// body, or null when there is none.
		/// </summary>
		private async Task<ReconcileResult> CallReconcileAsync(ReconcileRequest request)
		{
			var configuration = ServiceLocator.Instance.GetService<IConfiguration>();
			var webResult = await ExecuteAsyncWebRequest<ReconcileResult>(new Uri(KioskClientServiceBaseUrl + "/api/transaction/Reconcile"), request,
				HttpRequestType.POST, configuration.AuthorizeTimeout);
			LogResponse("KioskClientServiceTransactions.Reconcile", webResult);
            LogHelper.Instance.Log($"Reconcile Response: {webResult?.Response?.Scrub()} ");
            return webResult?.Response;
		}

		/// <summary>
		/// Builds the closing reconcile message for a session from its shopping session, rental
		/// cart, promotion offer state and card data; returns null and logs when the shopping
		/// session does not exist.
		/// </summary>
		private ReconcileRequest BuildReconcileRequest(string sessionId, string customerProfileNumber)
		{
            var sessionObject = ServiceLocator.Instance.GetService<IShoppingSessionService>().GetSession(sessionId);
            if (sessionObject == null)
            {
                LogHelper.Instance.Log("The specified shopping session does not exist: {0}", sessionId);
                return null;
            }
            // new Guid throws FormatException for a malformed id; the shopping-session lookup
            // above uses the raw string.
            var shoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().GetRentalShoppingCart(new Guid(sessionId));
            var currentSession = ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession();
            var promoState = currentSession?.PromoOfferState;
            var acceptedOffer = promoState?.SelectedOffer;
            // An absent promo state counts as no accepted offer.
            var offerAccepted = promoState?.WasOfferAccepted ?? false;

            var shoppingCartPromotion = shoppingCart?.Promotion;
            // An offline cart sends the card with Track 2; an online cart sends it without.
            var isOffline = sessionObject.ShoppingCart.Type == ShoppingCartType.Offline;

            ReconcileRequest request = new ReconcileRequest
            {
                MessageId = Guid.NewGuid(),
                IsOffline = isOffline,
                Email = sessionObject.ShoppingCart.Email,
                KioskId = int.Parse(sessionObject.StoreNumber),
                ReferenceNumber = sessionObject.ShoppingCart.ReferenceNumber,
                CreditCard = GetCreditCardData(sessionObject, isOffline),
                TransactionDate = DateTime.Now,
                PlayPassPromptAccepted = sessionObject.ShoppingCart.PlayPassPromptAccepted,
                PlayPassPointsEarned = sessionObject.ShoppingCart.PlayPassPointsEarned,
                ShoppingCart = ShoppingCartMessageHelper.CreateShoppingCart(shoppingCart, shoppingCartPromotion, false),
                CustomerProfileNumber = customerProfileNumber,
                UtcOffset = CalcUtcOffset(DateTime.Now),
                RedeemedCustomerOffer = offerAccepted ? BuildRedeemedOffer(acceptedOffer) : null,
                DiscOfferCodes = ToRequestOfferCodes(promoState?.DiscOfferCodes),
                IsEarlyId = sessionObject.ShoppingCart.GetPropertyBagEntry("EarlyIdIndicator") == "true",
                IsEarlyIdApple = sessionObject.ShoppingCart.GetPropertyBagEntry("EarlyIdApple") == "true",
                IsEarlyIdGoogle = sessionObject.ShoppingCart.GetPropertyBagEntry("EarlyIdGoogle") == "true"
            };

            LogHelper.Instance.Log(string.Format("Reconcile Request: {0}", request?.Scrub()));
            return request;
		}

        /// <summary>
        /// Converts promo-state disc offer codes into request objects; a null input gives an empty
        /// list, so the request never carries null here.
        /// </summary>
        private List<Rental.Services.Session.DiscOfferCode> ToRequestOfferCodes(List<IDiscOfferCode> promoStateOfferCodes)
        {
            List<Rental.Services.Session.DiscOfferCode> offerCodes = new List<Rental.Services.Session.DiscOfferCode>();
            if (promoStateOfferCodes != null)
            {
                offerCodes = promoStateOfferCodes.Select(o => new  Rental.Services.Session.DiscOfferCode
                {
                    Barcode = o.Barcode,
                    OfferCode = o.OfferCode
                }).ToList();
            }

            return offerCodes;
        }

        /// <summary>
        /// Copies only the offer, stored offer and campaign identifiers of the accepted offer into
        /// the request.
        /// </summary>
        private RedeemedOffer BuildRedeemedOffer(CustomerOffer acceptedOffer)
		{
			return new RedeemedOffer
            {
				OfferId = acceptedOffer.OfferId,
                StoredOfferId = acceptedOffer.StoredOfferId,
                CampaignId = acceptedOffer.CampaignId
            };
		}

        /// <summary>
        /// The request, including the item status updates on the cart, is built on the calling
        /// thread before the post is queued.
        /// </summary>
        public void ReservationPickup(string sessionId, string customerProfileNumber, string emailAddress, long referenceNumber, IDictionary<string, ReadOnlyCollection<IProductItem>> pickupResults, RemoteServiceCallback callback)
        {
            var request = BuildReservationPickupRequest(sessionId, customerProfileNumber, emailAddress, referenceNumber, pickupResults);
            ThreadPool.QueueUserWorkItem((object o) =>
            {
                RemoteServiceResult result = new RemoteServiceResult();
                // The reservation pickup reply is read as a ReconcileResult; a null reply reports
                // failure.
                ReconcileResult reconcileResult = CallReservationPickupAsync(request).Result;
                result.Success = (reconcileResult?.Success ?? false);
                callback?.Invoke(result);
            });
        }

        /// <summary>
        /// Builds the reservation pickup request and awaits the same post used by the callback
        /// form.
        /// </summary>
        public async Task<IReconcileResult> ReservationPickupAsync(string sessionId, string customerProfileNumber, string emailAddress, long referenceNumber, IDictionary<string, ReadOnlyCollection<IProductItem>> pickupResults)
        {
            var request = BuildReservationPickupRequest(sessionId, customerProfileNumber, emailAddress, referenceNumber, pickupResults);

            return await CallReservationPickupAsync(request);
        }

        /// <summary>
        /// Posts to the ReservationPickup endpoint with the configured AuthorizeTimeout and logs
        /// the reply under the reconcile labels.
        /// </summary>
        private async Task<ReconcileResult> CallReservationPickupAsync(ReservationPickupRequest request)
        {
            var configuration = ServiceLocator.Instance.GetService<IConfiguration>();
            var webResult = await ExecuteAsyncWebRequest<ReconcileResult>(new Uri(KioskClientServiceBaseUrl + "/api/transaction/ReservationPickup"), request,
                HttpRequestType.POST, configuration.AuthorizeTimeout);
            LogResponse("KioskClientServiceTransactions.Reconcile", webResult);
            LogHelper.Instance.Log($"Reconcile Response: {webResult?.Response?.Scrub()} ");
            return webResult?.Response;
        }

        /// <summary>
        /// Builds the reservation pickup message after copying each picked-up item's status onto
        /// the matching cart title; returns null and logs when the shopping session is missing.
        /// </summary>
        private ReservationPickupRequest BuildReservationPickupRequest(string sessionId, string customerProfileNumber, string emailAddress, long referenceNumber, IDictionary<string, ReadOnlyCollection<IProductItem>> pickupResults)
        {
            var sessionObject = ServiceLocator.Instance.GetService<IShoppingSessionService>().GetSession(sessionId);
            if (sessionObject == null)
            {
                LogHelper.Instance.Log("The specified shopping session does not exist: {0}", sessionId);
                return null;
            }
            var shoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().GetRentalShoppingCart(new Guid(sessionId));
            var currentSession = ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession();

            // Walks every item in every collection of pickupResults, whatever the key.
            foreach (var device in pickupResults.Keys)
            {
                foreach (var result in pickupResults[device])
                {
                    // Matches by barcode; SingleOrDefault throws InvalidOperationException when
                    // two cart titles share the same barcode.
                    var title = shoppingCart.TitleItems.SingleOrDefault(i=> i.Barcode == result.Barcode);
                    // An item with no matching cart title is logged as an error and otherwise
                    // skipped.
                    if (title != null) title.Status = result.Status;
                    else LogHelper.Instance.LogError("Vend Reservation Mismatch", $"The item with barcode {result.Barcode} was not found in the shopping cart.");
                }
            }

            var shoppingCartPromotion = shoppingCart?.Promotion;

            ReservationPickupRequest request = new ReservationPickupRequest
            {
                MessageId = Guid.NewGuid(),
                Email = emailAddress,
                KioskId = int.Parse(sessionObject.StoreNumber),
                ReferenceNumber = referenceNumber,
                CartWasModified = shoppingCart.PickupRecommendationsSelected,
                PickupDateTime = DateTime.Now,
                CreditCard = GetCreditCardData(sessionObject, true),
                ShoppingCart = ShoppingCartMessageHelper.CreateShoppingCart(shoppingCart, shoppingCartPromotion, false),
                CustomerProfileNumber = customerProfileNumber,
                IsEarlyId = sessionObject.ShoppingCart.GetPropertyBagEntry("EarlyIdIndicator") == "true",
                IsEarlyIdApple = sessionObject.ShoppingCart.GetPropertyBagEntry("EarlyIdApple") == "true",
                IsEarlyIdGoogle = sessionObject.ShoppingCart.GetPropertyBagEntry("EarlyIdGoogle") == "true"
            };

            LogHelper.Instance.Log(string.Format("Reservation Pickup Request: {0}", request?.Scrub()));
            return request;
        }

        /// <summary>
        /// Requests customer offers using an anonymous object whose property names, such as kioskId
        /// and MessageId, become the request fields. Any exception is logged and gives null.
        /// </summary>
        public async Task<IGetCustomerOffersResult> GetCustomerOffersAsync(string kioskId, Dictionary<string, object> card, Dictionary<string, object> cart, string utcOffset, string lang, string storefrontEventType)
        {
            try
            {
                var request = new { kioskId, MessageId = Guid.NewGuid(), card, cart, utcOffset, lang, storefrontEventType };
                LogHelper.Instance.Log($"KioskClientServiceTransaction.GetCustomerOffersAsync - sending request with message id: {request.MessageId}");
                // Uses a fixed 3000 timeout value, like ReturnAsync.
                var webResult = await ExecuteAsyncWebRequest<GetCustomerOffersResult>(new Uri(KioskClientServiceBaseUrl + "/api/transaction/getcustomeroffers"), request, HttpRequestType.POST, 3000);
                return webResult?.Response;
            }
            catch (Exception exc)
            {
                LogHelper.Instance.LogException("An unhandled exception was raised in KioskClientServiceTransactions.GetCustomerOffersAsync.", exc);
            }
            return null;
        }

        /// <summary>
        /// Runs the promo check on a Task.Run thread and blocks there on the result; the callback
        /// always gets a ReturnVisitPromotionInfo, since the async method catches its own
        /// exceptions.
        /// </summary>
        public void ReturnPromoCheck(string barcode, Action<ReturnVisitPromotionInfo> completeCallback)
        {
            Task.Run(() =>
            {
                ReturnVisitPromotionInfo result = ReturnPromoCheckAsync(barcode).Result;
                completeCallback(result);
            });
        }

        /// <summary>
        /// Asks whether returning a given disc qualifies for a return-visit promotion. The result
        /// starts as unsuccessful and is filled in only on a success status code, so a failed
        /// status or an exception raised before Success is set leaves Success false.
        /// </summary>
        public async Task<ReturnVisitPromotionInfo> ReturnPromoCheckAsync(string barcode)
        {
            var configuration = ServiceLocator.Instance.GetService<IConfiguration>();
            ReturnVisitPromotionInfo promoInfo = new ReturnVisitPromotionInfo { Success = false };

            try
            {
                LogHelper.Instance.Log("KioskClientServiceTransaction.ReturnPromoCheckAsync - sending request for barcode: " + barcode);
                // The barcode is inserted into the URL path as is, with no escaping; GET sends no
                // body, and the timeout comes from the marketing-return configuration.
                var webResult = await ExecuteAsyncWebRequest<ReturnPromoCheckResponse>(new Uri(KioskClientServiceBaseUrl + "/api/transaction/return/" + barcode + "/promocheck"), null, HttpRequestType.GET, configuration.KioskSession.MarketingReturn.ReturnVisitPromoCheckTimeout);

                if (webResult.IsSuccessStatusCode)
                {
                    // A success status with a null body throws here, before Success is set, and
                    // the catch below keeps the result unsuccessful.
                    promoInfo.Promo = webResult.Response.Promotion;
                    promoInfo.Success = true;
                    promoInfo.IsLastDisc = webResult.Response.IsLastDisc;
                }
                else
                {
                    // On a failure status, logs the status code and any error text from the body.
                    LogHelper.Instance.Log($"KioskClientServiceTransaction.ReturnPromoCheckAsync - received result {webResult.StatusCode} message: {webResult.Response?.Error ?? "null"}");
                }
            }
            catch (Exception exc)
            {
                LogHelper.Instance.LogException("An unhandled exception was raised in KioskClientServiceTransactions.ReturnPromoCheckAsync.", exc);
            }

            return promoInfo;
        }

        /// <summary>
        /// True unless the kiosk client service's test data has a
        /// "TransactionService"/"Authorize.LiveCall" property that parses as a bool; a missing
        /// service, missing test data, failed read or unparsable value all leave it true. Its value
        /// picks the wording of the log line before each authorize request.
        /// </summary>
        private bool IsAuthorizeLiveCall
		{
			get
			{
				bool isLiveCall = true;
				var kioskClientService = ServiceLocator.Instance.GetService<IKioskClientService>();
				var pTestData = kioskClientService?.TestData;
				if (pTestData != null)
				{
					var retResult = pTestData.ReadPropertyValue("TransactionService", "Authorize.LiveCall");
					if (retResult != null && retResult.Success && bool.TryParse(retResult.PropertyValue, out var liveCall))
					{
						isLiveCall = liveCall;
					}
				}

				return isLiveCall;
			}
		}


		/// <summary>
		/// Decides from an AuthorizeResponse name whether a reply should count as online. The
		/// listed decline and bad-card names, plus Failure, give false; every other parsed name,
		/// and any text that does not parse, gives true. For example "DEC" gives false, while
		/// "Success" or unknown text gives true.
		/// </summary>
		private bool AuthErrorCodeIndicatesOnline(string response)
		{
			// Enum.TryParse also accepts numeric text, so a string of digits parses to that
			// numeric value and, unless it equals one of the listed members, counts as online.
			if (Enum.TryParse(response, out AuthorizeResponse authResponse))
			{
				switch (authResponse)
				{
					case AuthorizeResponse.DEC:
					case AuthorizeResponse.BAD_CARD:
					case AuthorizeResponse.BAD_CARD_NUMBER:
					case AuthorizeResponse.BAD_CARD_EXP:
					case AuthorizeResponse.BAD_CARD_TRACK_READ:
					case AuthorizeResponse.Failure:
						return false;

				}
				return true;
			}

			return true;
		}


		/// <summary>
		/// Posts a credit card authorize request with the configured AuthorizeTimeout and returns
		/// the reply body, or null when there is none.
		/// </summary>
		private async Task<AuthorizeResult> CallAuthorizeAsync(AuthorizeRequest authorizeRequest)
		{
			var configuration = ServiceLocator.Instance.GetService<IConfiguration>();

			var webResult = await ExecuteAsyncWebRequest<AuthorizeResult>(new Uri(KioskClientServiceBaseUrl + "/api/transaction/Authorize"), authorizeRequest,
				HttpRequestType.POST, configuration.AuthorizeTimeout);
			LogResponse("KioskClientServiceTransactions.Authorize", webResult);
			return webResult?.Response;
		}
        /// <summary>
        /// Posts the same AuthorizeRequest to the gift card endpoint and copies the GCAuthResult
        /// into an AuthorizeResult so the shared flow in AuthorizeAsync can treat both replies
        /// alike; null stays null.
        /// </summary>
        private async Task<AuthorizeResult> CallGiftCardAuthorizeAsync(AuthorizeRequest authorizeRequest)
        {
            var configuration = ServiceLocator.Instance.GetService<IConfiguration>();

            var webResult = await ExecuteAsyncWebRequest<GCAuthResult>(new Uri(KioskClientServiceBaseUrl + "/api/transaction/GiftCardAuthorize"), authorizeRequest,
                HttpRequestType.POST, configuration.AuthorizeTimeout);
            LogResponse("KioskClientServiceTransactions.GiftCArdAuthorize", webResult);
            var authResult = webResult?.Response;

            return authResult == null ? null : new AuthorizeResult()
            {
                MessageId = authResult.MessageId,
                SessionId = authResult.SessionId,
                AuthorizeType = authResult.AuthorizeType,
                IsOnline = authResult.IsOnline,
                StandAlone = authResult.StandAlone,
                ServerName = authResult.ServerName,
                Response = authResult.Response,
                Email = authResult.Email,
                ReferenceNumber = authResult.ReferenceNumber,
                HasProfile = authResult.HasProfile,
                IsRBI = authResult.IsRBI,
                FirstName = authResult.FirstName,
                LastName = authResult.LastName,
                ConfirmationStatus = authResult.ConfirmationStatus,
                AccountNumber = authResult.AccountNumber,
                CustomerProfileNumber = authResult.CustomerProfileNumber,
                StoreNumber = authResult.StoreNumber,
                GiftCardExists = authResult.GiftCardSummary?.Exists ?? false,
                GiftCardStatus = authResult.GiftCardSummary?.Status ?? GiftCardStatus.DoesNotExist,
                GiftCardBalance = authResult.GiftCardSummary?.Balance ?? decimal.Zero,
                GiftCardMaxDiscs = authResult.GiftCardSummary?.MaxDiscs ?? 0,
                KioskTransactionSuccess = authResult.KioskTransactionSuccess,
                SubscriptionTransactionSuccess = authResult.SubscriptionTransactionSuccess,
                Errors = authResult.Errors,
                HostName = authResult.HostName,
                StatusCode = authResult.StatusCode,
                Success = authResult.Success,
            };
        }

        /// <summary>
        /// Posts a pickup authorize request with the configured AuthorizeTimeout; null when there
        /// is no body.
        /// </summary>
        private async Task<AuthorizeResult> CallPickupAuthorizeAsync(PickupAuthRequest authorizeRequest)
        {
            var configuration = ServiceLocator.Instance.GetService<IConfiguration>();

            var webResult = await ExecuteAsyncWebRequest<AuthorizeResult>(new Uri(KioskClientServiceBaseUrl + "/api/transaction/PickupAuthorize"), authorizeRequest,
                HttpRequestType.POST, configuration.AuthorizeTimeout);
            LogResponse("KioskClientServiceTransactions.PickupAuthorize", webResult);
            return webResult?.Response;
        }

        /// <summary>
        /// Posts a reservation authorize request with the configured AuthorizeTimeout; null when
        /// there is no body.
        /// </summary>
        private async Task<AuthorizeResult> CallReservationAuthorizeAsync(ResvAuthRequest authorizeRequest)
        {
            var configuration = ServiceLocator.Instance.GetService<IConfiguration>();

            var webResult = await ExecuteAsyncWebRequest<AuthorizeResult>(new Uri(KioskClientServiceBaseUrl + "/api/transaction/ReservationAuthorize"), authorizeRequest,
                HttpRequestType.POST, configuration.AuthorizeTimeout);
            LogResponse("KioskClientServiceTransactions.ReservationAuthorize", webResult);
            return webResult?.Response;
        }

        /// <summary>
        /// Posts a pickup validation request with the configured AuthorizeTimeout and returns the
        /// deserialized body, or null.
        /// </summary>
        private async Task<DeserializablePickupValidationResult> CallPickupValidationAsync(PickupValidationRequest validationRequest)
        {
            var configuration = ServiceLocator.Instance.GetService<IConfiguration>();
            var webResult = await ExecuteAsyncWebRequest<DeserializablePickupValidationResult>(
                new Uri(KioskClientServiceBaseUrl + "/api/transaction/ValidatePickup"),
                validationRequest, HttpRequestType.POST, configuration.AuthorizeTimeout);

            LogResponse("KioskClientServiceTransactions.CallPickupValidationAsync", webResult);
            return webResult?.Response;
        }

		/// <summary>
		/// Copies card holder names onto the result, leaving them null when there is no track data.
		/// </summary>
		private void PopulateFirstNameAndLastNameFromTrackData(IAuthorizeResult authorizeResult, ITrackData trackData)
		{
            PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData, false);
		}

		/// <summary>
		/// The non-short-circuit &amp; is used on two bools, so the result is the same as
		/// &amp;&amp;: "NA" only when track data is missing and defaultToNA is true. With track
		/// data present, its names are copied even if they are null.
		/// </summary>
		private void PopulateFirstNameAndLastNameFromTrackData(IAuthorizeResult authorizeResult, ITrackData trackData, bool defaultToNA)
        {
		    authorizeResult.FirstName = trackData == null & defaultToNA ? "NA" : trackData?.FirstName;
		    authorizeResult.LastName = trackData == null & defaultToNA ? "NA" : trackData?.LastName;
		}

        /// <summary>
        /// Writes the card holder names into a RemoteServiceResult's property bag, with null values
        /// when there is no track data.
        /// </summary>
        private void PopulateFirstNameAndLastNameFromTrackData(RemoteServiceResult result, ITrackData trackData)
        {
            PopulateFirstNameAndLastNameFromTrackData(result, trackData, false);
        }

        /// <summary>
        /// Same rule as the IAuthorizeResult overload, written to the "first_name" and "last_name"
        /// keys instead.
        /// </summary>
        private void PopulateFirstNameAndLastNameFromTrackData(RemoteServiceResult result, ITrackData trackData, bool defaultToNA)
		{
			result.Properties["first_name"] = trackData == null & defaultToNA ? "NA" : trackData?.FirstName;
			result.Properties["last_name"] = trackData == null & defaultToNA ? "NA" : trackData?.LastName;
		}

        /// <summary>
        /// Builds the request's card block from the current rental session's track data, not from
        /// the passed session, which supplies only the postal code. Each field is filled from
        /// whichever of the unencrypted, encrypted or EMV track interfaces the data implements, and
        /// is null or default otherwise.
        /// </summary>
        public static CreditCard GetCreditCardData(IShoppingSession session, bool includeTrack2)
        {
            Brarito.Rental.Model.Session.ISession currentSession = ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession();
            var trackData = currentSession?.TrackData;
            var unencryptedTrack = trackData as IUnencryptedTrackData;
            var encryptedTrack = trackData as IEncryptedTrackData;
            var emvTrack = trackData as IEMVTrackData;
            var cc = new CreditCard
            {
                KeyId = (int?)(unencryptedTrack?.EncryptionCerificateKeyId),
                Number = unencryptedTrack?.EncryptedAccountNumber,
                CardType = (byte)(trackData?.CardType ?? CardType.None),
                CardId = trackData?.CardHashId,
                LastFour = encryptedTrack?.LastFour ?? trackData?.LastFour,
                LastName = trackData?.LastName,
                FirstName = trackData?.FirstName,
                PostalCode = session?.ShoppingCart?.PostalCode,
                ExpirationYear = trackData?.ExpiryYear,
                ExpirationMonth = trackData?.ExpiryMonth,
                IsEncrypted = encryptedTrack != null,
                BIN = trackData?.FirstSix,
                KSN = encryptedTrack?.KSN,
                ICEncryptedData = encryptedTrack?.ICEncData,
                ReaderSerialNumber = encryptedTrack?.MfgSerialNumber,
                EmvEnabledTerminal = trackData?.EmvEnabled ?? false,
                EmvTags = emvTrack?.Tags,
                FallbackType = trackData?.IsInTechnicalFallback == true && (trackData.CardSourceType == CardSourceType.EMV && trackData.CardHasChip) ? (byte?)currentSession?.LastFallbackType : null,
                CardSourceType = (CardSourceTypeEnum)(trackData?.CardSourceType ?? 0),
                ContactlessEnabled = trackData?.ContactlessEnabledAndSupportsEmv ?? false
            };
            // Track 2 is read only when asked for; without unencrypted track data,
            // ExtractFromSecure gets null and returns an empty string.
            if (includeTrack2)
                cc.Track2 = ExtractFromSecure(unencryptedTrack?.EncryptedTrack2);
            return cc;
        }

        /// <summary>
        /// Copies a SecureString into a managed string through an unmanaged BSTR. Any exception,
        /// including the ArgumentNullException that SecureStringToBSTR raises for null, gives an
        /// empty string.
        /// </summary>
        private static string ExtractFromSecure(SecureString value)
        {
            IntPtr bstr = IntPtr.Zero;
            try
            {
                bstr = Marshal.SecureStringToBSTR(value);
                return Marshal.PtrToStringBSTR(bstr);
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                // The BSTR is zeroed before being freed, and only when it was actually allocated.
                if (bstr != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(bstr);
            }
        }

		/// <summary>
		/// Formats the local UTC offset at the given time as hours and minutes; for example, an
		/// offset of minus five hours gives "-05" plus ":" plus "00", that is "-05:00".
		/// </summary>
		public static string CalcUtcOffset(DateTime now)
	    {
            // Uses the TimeZone.CurrentTimeZone API, so the offset follows the machine's local
            // zone and its daylight rules for the given time.
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(now);
            return offset.TotalHours.ToString(@"00") + @":" + offset.Minutes.ToString(@"00");
		}

		/// <summary>
		/// Flattens an authorize result into snake_case property keys on the remote service result;
		/// the pickup and reservation callbacks use it, while Authorize stores the whole object
		/// instead.
		/// </summary>
		private void AddPropertiesToResult(IAuthorizeResult authorizeResult, RemoteServiceResult result)
		{
			result.Properties["store_number"] = authorizeResult.StoreNumber;
			result.Properties["server_name"] = authorizeResult.ServerName;
			result.Properties["response"] = authorizeResult.Response;
			result.Properties["is_online"] = authorizeResult.IsOnline;
			result.Properties["email"] = authorizeResult.Email;
			result.Properties["reference_number"] = authorizeResult.ReferenceNumber;
			result.Properties["first_name"] = authorizeResult.FirstName;
			result.Properties["last_name"] = authorizeResult.LastName;
			result.Properties["has_profile"] = authorizeResult.HasProfile;
			result.Properties["is_rbi"] = authorizeResult.IsRBI;
			result.Properties["confirmation_status"] = authorizeResult.ConfirmationStatus;
			result.Properties["account_number"] = authorizeResult.AccountNumber;
			result.Properties["customer_profile_number"] = authorizeResult.CustomerProfileNumber;
		}

		/// <summary>
		/// Flattens a pickup validation result into snake_case properties, turning the reservation
		/// lists into Lua tables, or null when absent.
		/// </summary>
		private void AddPickupValidationPropertiesToResult(IPickupValidationResult validateResult, RemoteServiceResult result)
		{
            result.Properties["customer_profile_number"] = validateResult.CustomerProfileNumber;
			result.Properties["response"] = validateResult.Response;
			result.Properties["is_online"] = validateResult.IsOnline;
            result.Properties["stand_alone"] = validateResult.IsStandalone;
            result.Properties["validated_reservations"] = validateResult.ValidReservations?.ToLuaTable();
            result.Properties["cancelled_reservations"] = validateResult.CancelledReservations?.ToLuaTable();
            result.Properties["allow_rop"] = validateResult.AllowRop;
            result.Properties["cancel_reason"] = validateResult.CancelReason;
            // Only the first reference number is reported; a null list gives null.
            result.Properties["reference_number"] = validateResult.ReferenceNumbers?.FirstOrDefault();
        }
	}
}
