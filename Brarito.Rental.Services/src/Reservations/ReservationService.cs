/*
 * Exposes the kiosk's reservation operations (service status, stored reservations, in-stock
 * titles, create and cancel) as async calls. Each call runs its work through the view service's UI
 * task scheduler and fills one response object with a success flag, an HTTP status code and any
 * errors. It also manages registration with a broker service through the update client service,
 * and the registration time doubles as the registered flag. A failed registration arms a one-shot
 * timer that retries with a doubling delay. Unregistering cancels that timer, resets the delay and
 * clears the registration state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Model.UpdateClientService;
using Brarito.Rental.Model.UpdateClientService.Reservation;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.Services.UpdateClientService.Reservation;
using Brarito.Rental.Services.UpdateClientService.Reservation.Models;
using Timer = System.Timers.Timer;
using Error = Brarito.Rental.Model.Error;

namespace Brarito.Rental.Services.Reservations
{
    public class ReservationService : IReservationService
    {
        /// <summary>
        /// Guards the retry timer and the retry interval, so start and cancel calls from different
        /// threads cannot create two timers or race on Enabled. GetRetryRegisterInterval and
        /// ResetRetryRegisterInterval are only called while this lock is held.
        /// </summary>
        private readonly object _retryRegisterLock = new object();

        /// <summary>
        /// Null means not registered; a value is the local time of the last successful
        /// registration, and IsRegisteredWithBrokerService is derived from it.
        /// </summary>
        private DateTime? _brokerServiceRegistrationDateTime = null;
        /// <summary>
        /// Last retry delay in milliseconds. Zero means no retry has been armed since the last
        /// reset, so the next delay starts at 5000.
        /// </summary>
        private int _retryRegisterInterval = 0;
        /// <summary>
        /// Created lazily by StartRetryRegisterTimer and reused for every later retry.
        /// </summary>
        private Timer _retryRegisterTimer;

        /// <summary>
        /// Set to true on a successful registration and to false on unregister; nothing in this
        /// class reads it.
        /// </summary>
        public bool ReservationCreationEnabled { get; set; }

        /// <summary>
        /// Builds a status snapshot from the registration state, configuration flags and the engine
        /// version macro. Exceptions are caught inside the scheduled delegate and turned into a 500
        /// response, so awaiting the task does not throw for them.
        /// </summary>
        public async Task<GetReservationServiceStatusResponse> GetReservationServiceStatus()
        {
            var viewService = ServiceLocator.Instance.GetService<IViewService>();

            var response = new GetReservationServiceStatusResponse();

            // The delegate writes into the captured response, which is returned only after the
            // awaited task has finished.
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    var configManager = ServiceLocator.Instance.GetService<IConfiguration>();
                    // The macro service is indexed without a null check below; if it is missing,
                    // the exception is caught and reported as a 500 with the exception text.
                    var macroService = ServiceLocator.Instance.GetService<IMacroService>();

                    // Missing configuration makes each configuration flag default to false rather
                    // than fail.
                    response.Content = new ReservationServiceStatus
                    {
                        IsRegisteredWithBrokerService = IsRegisteredWithBrokerService,
                        BrokerServiceRegistrationDateTime = BrokerServiceRegistrationDateTime,
                        AuthorizeAtPickup = configManager?.AuthorizeAtPickup ?? false,
                        GiftCardsEnabled = configManager?.GiftCardsEnabled ?? false,
                        RecommendationOnPickupEnabled = configManager?.RecommendationOnPickup ?? false,
                        KioskEngineVersion = macroService["EngineVersion"]
                    };

                    response.Success = true;
                    response.StatusCode = HttpStatusCode.OK;

                }
                catch (Exception e)
                {
                    response.Success = false;
                    response.StatusCode = HttpStatusCode.InternalServerError;
                    response.Errors.Add(new ResponseError()
                    {
                        Code = HttpStatusCode.InternalServerError.ToString(),
                        Message = e?.ToString()
                    });
                }

                // Logged inside the delegate, so the serialized response includes any error added
                // by the catch.
                LogHelper.Instance.Log($"ReservationService.GetReservationServiceStatus result={JsonConvert.SerializeObject(response)}");
            },
            CancellationToken.None, TaskCreationOptions.None, viewService?.UITaskScheduler);

            return response;
        }

        /// <summary>
        /// Success is always true when the lookup returns; callers tell an empty result from a full
        /// one by StatusCode. There is no try/catch here, so an exception from the lookup
        /// propagates through the await.
        /// </summary>
        public async Task<GetReservationsResponse> GetReservations()
        {
            LogHelper.Instance.Log("Starting ReservationService.GetReservations");
            var viewService = ServiceLocator.Instance.GetService<IViewService>();
            // The empty list is replaced by whatever the lookup returns, which may be null.
            GetReservationsResponse response = new GetReservationsResponse { Content = new List<IReservation>() };

            await Task.Factory.StartNew(() =>
            {
                response.Content = ReservationFunctions.GetAllReservations();
                // OK requires a non-null list with at least one reservation; a null or empty list
                // gives NotFound.
                response.StatusCode = response.Content != null && response.Content.Count > 0 ? HttpStatusCode.OK : HttpStatusCode.NotFound;
                response.Success = true;
            },
            CancellationToken.None, TaskCreationOptions.None, viewService?.UITaskScheduler);

            LogHelper.Instance.Log($"ReservationService.GetReservations result={JsonConvert.SerializeObject(response)}");

            return response;
        }

        /// <summary>
        /// Lists in-stock titles with their barcode count, purchase price and a one-night rental
        /// price, using the same OK/NotFound rule as GetReservations.
        /// </summary>
        public async Task<GetReservableTitlesResponse> GetReservableTitles()
        {
            LogHelper.Instance.Log("Starting ReservationService.GetReservableTitles");
            var viewService = ServiceLocator.Instance.GetService<IViewService>();
            GetReservableTitlesResponse response = new GetReservableTitlesResponse { Content = new List<ReservableTitle>() };

            // Get all products
            await Task.Factory.StartNew(() =>
            {

                var products = new List<IKioskProduct>();

                // Requests the general browse list sorted alphabetically by title, and the out
                // parameter receives the products. If no data service is registered, the call is
                // skipped and products stays the empty list created above.
                ServiceLocator.Instance.GetService<IDataService>()?.GetProducts(BrowseViewFilter.General, TitleFamily.UNDEFINED, default(TitleType), BrowseSort.TitleAlphaAscending, null,
                                                                                null, null, null, true, null, null, out products);

                if (products != null)
                {
                    foreach (IKioskProduct product in products)
                    {
                        var p = product as ITitleProduct;
                        // Only titles reported as in stock become reservable entries.
                        if (p.InStock)
                        {
                            // OneNightRentalPrice takes the first price record whose InitialDays
                            // is null or 1 and uses its InitialNight. For example, records with
                            // InitialDays 3 then 1 pick the second record. With no match or no
                            // records the price is 0, and BarcodeCount is 0 when the barcode list
                            // is null.
                            response.Content.Add(new ReservableTitle {
                                ProductId = p.ProductId,
                                TitleType = p.TitleType,
                                TitleFamily = p.TitleFamily,
                                LongName = p.LongName,
                                BarcodeCount = p.BarCodeProducts?.Count ?? 0,
                                PurchasePrice = p.PurchasePrice,
                                OneNightRentalPrice = p.RentalPriceRecords?.FirstOrDefault(x=>x.InitialDays == null || x.InitialDays == 1)?.InitialNight ?? 0M
                            });
                        }
                    }
                }

                // Status and logging happen inside the delegate, after the product loop has filled
                // Content.
                response.StatusCode = response.Content != null && response.Content.Count > 0 ? HttpStatusCode.OK : HttpStatusCode.NotFound;
                response.Success = true;
                LogHelper.Instance.Log($"ReservationService.GetReservableTitles result={JsonConvert.SerializeObject(response)}");
            },
            CancellationToken.None, TaskCreationOptions.None, viewService?.UITaskScheduler);

            return response;
        }

        /// <summary>
        /// Delegates creation to ReservationFunctions and translates the result status into an HTTP
        /// code, attaching the result itself as Content.
        /// </summary>
        public async Task<CreateReservationResponse> CreateReservation(ReservationRequest reservationRequest)
        {
            LogHelper.Instance.Log("Starting ReservationService.CreateReservation");
            var viewService = ServiceLocator.Instance.GetService<IViewService>();

            CreateReservationResponse response = new CreateReservationResponse();
            
            await Task.Factory.StartNew(() =>
            {
                LogHelper.Instance.Log($"ReservationService.CreateReservation request={JsonConvert.SerializeObject(reservationRequest)}");
                IReservationRequestResult result = ReservationFunctions.CreateReservation(reservationRequest);
                // A null result or any status other than Success gives false.
                response.Success = result?.Status == ReservationRequestStatus.Success;
                response.Content = result;

                if (result != null)
                {
                    // Error maps to 400, Failure and unknown statuses to 500, TitleNotAvailable to
                    // 404 and Success to 200.
                    switch (result.Status)
                    {
                        case ReservationRequestStatus.Error:
                            response.StatusCode = HttpStatusCode.BadRequest;
                            break;
                        case ReservationRequestStatus.Failure:
                            response.StatusCode = HttpStatusCode.InternalServerError;
                            break;
                        case ReservationRequestStatus.TitleNotAvailable:
                            response.StatusCode = HttpStatusCode.NotFound;
                            break;
                        case ReservationRequestStatus.Success:
                            response.StatusCode = HttpStatusCode.OK;
                            break;
                        default:
                            response.StatusCode = HttpStatusCode.InternalServerError;
                            break;
                    }
                }
                else
                {
                    // A null result is reported as a 500 with no error entry, because the message
                    // check below finds nothing.
                    response.StatusCode = HttpStatusCode.InternalServerError;
                }

                // The error code is the name of the status chosen above, for example "BadRequest"
                // for an Error result. The entry is added whenever a message exists, even on a
                // Success result.
                if (!string.IsNullOrEmpty(result?.ErrorMessage))
                    response.Errors.Add(new ResponseError
                    {
                        Code = response.StatusCode.ToString(),
                        Message = result?.ErrorMessage
                    });
            },
            CancellationToken.None, TaskCreationOptions.None, viewService?.UITaskScheduler);

            LogHelper.Instance.Log($"ReservationService.CreateReservation result={JsonConvert.SerializeObject(response)}");
            return response;
        }

        /// <summary>
        /// The response starts unsuccessful, and only a confirmed cancellation sets Success to
        /// true.
        /// </summary>
        public async Task<CancelReservationResponse> CancelReservation(string referenceNumber)
        {
            CancelReservationResponse response = new CancelReservationResponse {Success = false};
            var viewService = ServiceLocator.Instance.GetService<IViewService>();

            await Task.Factory.StartNew(() =>
            {
                LogHelper.Instance.Log($"ReservationService.CreateReservation referenceNumber={referenceNumber}");
                // A null or empty reference number is rejected with 400 before
                // ReservationFunctions is called.
                if (string.IsNullOrEmpty(referenceNumber))
                {
                    response.StatusCode = HttpStatusCode.BadRequest;
                    response.Errors.Add(new ResponseError
                    {
                        Code = "400",
                        Message = "Reference number parameter must not be nuull or empty."
                    });
                }
                else
                {
                    // Cancels both the local and the server reservation. Each of the three results
                    // maps to a status: 200 for cancelled, 404 for not found and 500 for an error.
                    var result = ReservationFunctions.CancelLocalAndServerReservation(referenceNumber);
                    switch (result)
                    {
                        case ReservationFunctions.ReservationCancelResult.ReservationCancelled:
                            response.StatusCode = HttpStatusCode.OK;
                            response.Success = true;
                            break;
                        case ReservationFunctions.ReservationCancelResult.ReservationNotFound:
                            response.StatusCode = HttpStatusCode.NotFound;
                            response.Errors.Add(new ResponseError
                            {
                                Code = HttpStatusCode.NotFound.ToString(),
                                Message = $"Reservation not found for reference number {referenceNumber}."
                            });
                            break;
                        case ReservationFunctions.ReservationCancelResult.Error:
                            response.StatusCode = HttpStatusCode.InternalServerError;
                            response.Errors.Add(new ResponseError
                            {
                                Code = "500",
                                Message = "Error in ReservationFunctions.CancelReservation."
                            });
                            break;
                    }
                }

                LogHelper.Instance.Log($"ReservationService.CancelReservation result={JsonConvert.SerializeObject(response)}");
            },
            CancellationToken.None, TaskCreationOptions.None, viewService?.UITaskScheduler);

            return response;
        }

        /// <summary>
        /// Registration state is derived from the timestamp, so clearing the timestamp is enough to
        /// mark the kiosk unregistered.
        /// </summary>
        public bool IsRegisteredWithBrokerService => _brokerServiceRegistrationDateTime.HasValue;
        public DateTime? BrokerServiceRegistrationDateTime => _brokerServiceRegistrationDateTime;

        /// <summary>
        /// Fire-and-forget wrapper. Only exceptions thrown by the async method are handled here, by
        /// logging them and arming the retry timer; unsuccessful replies arm it inside
        /// RegisterWithAWSBrokerServiceAsync.
        /// </summary>
        public void RegisterWithAWSBrokerService()
        {
            Task.Run(async () =>
            {
                try
                {
                    await RegisterWithAWSBrokerServiceAsync();
                }
                catch (Exception e)
                {
                    LogHelper.Instance.Log($"RegisterWithAWSBrokerService failed: {e}");
                    StartRetryRegisterTimer();
                }
            });
        }

        /// <summary>
        /// Checks run in this order: configuration flag, existing registration, kiosk id. The first
        /// two return 409 without scheduling a retry. The default 500 response stands whenever no
        /// request is sent or no task comes back.
        /// </summary>
        public async Task<IRegisterWithBrokerServiceResponse> RegisterWithAWSBrokerServiceAsync()
        {
            var storeManager = ServiceLocator.Instance.GetService<IStoreManager>();

            IRegisterWithBrokerServiceResponse response = new RegisterWithBrokerServiceResponse
            {
                StatusCode = (int)HttpStatusCode.InternalServerError,
                Success = false
            };

            LogHelper.Instance.Log("ReservationService.RegisterWithAWSBrokerServiceAsync");

            var configManager = ServiceLocator.Instance.GetService<IConfiguration>();
            if (!(configManager?.UseAWSBrokerService ?? false))
            {
                LogHelper.Instance.Log("RegisterWithAWSBrokerService aborted.  Config setting UseAWSBrokerService not enabled.");
                response = new RegisterWithBrokerServiceResponse
                {
                    StatusCode = (int)HttpStatusCode.Conflict,
                    Success = false,
                    Errors = new List<Error>
                    {
                        new Error
                        {
                            Code = HttpStatusCode.Conflict.ToString(),
                            Message = "Config setting UseAWSBrokerService not enabled."
                        }
                    }
                };
            }
            else if (IsRegisteredWithBrokerService)
            {
                LogHelper.Instance.Log($"RegisterWithAWSBrokerService aborted.  Already registered at {_brokerServiceRegistrationDateTime}");
                response = new RegisterWithBrokerServiceResponse
                {
                    StatusCode = (int)HttpStatusCode.Conflict,
                    Success = false,
                    Errors = new List<Error>
                    {
                        new Error
                        {
                            Code = HttpStatusCode.Conflict.ToString(),
                            Message = "Kiosk Engine is already registered with Broker Service."
                        }
                    }
                };
            }
            else
            {
                // Zero when the store manager is missing, and only a positive id is sent.
                var kioskId = storeManager?.KioskId ?? 0;
                
                if (kioskId > 0)
                {
                    var updateActionRequest = new UpdateClientService.Reservation.RegisterWithBrokerServiceRequest
                    {
                        MessageId = Guid.NewGuid(),
                        KioskId = kioskId
                    };

                    var updateClientService = ServiceLocator.Instance.GetService<IUpdateClientService>();
                    // If the update client service or its Reservation member is missing, there is
                    // no task, and the default failed response triggers a retry below.
                    var registerTask = updateClientService?.Reservation?.RegisterWithBrokerService(updateActionRequest);
                    if (registerTask != null)
                        response = await registerTask;
                    // Recording the time is what makes IsRegisteredWithBrokerService true, and it
                    // also enables reservation creation.
                    if (response?.Success ?? false)
                    {
                        _brokerServiceRegistrationDateTime = DateTime.Now;
                        ReservationCreationEnabled = true;
                        LogHelper.Instance.Log("RegisterWithAWSBrokerService successful");
                    }
                }
                else
                {
                    LogHelper.Instance.Log("RegisterWithAWSBrokerService: unable to register because of invalid kiosk id.");
                }

                // Any failure in this branch arms a retry: an invalid kiosk id, a missing service,
                // or an unsuccessful or null reply. Task.Run takes the timer setup off this call's
                // path.
                if (!(response?.Success ?? false))
                {
                    Task.Run(() => { StartRetryRegisterTimer(); });
                }
            }

            return response;

        }

        /// <summary>
        /// Fire-and-forget wrapper with no exception handling, unlike the register wrapper.
        /// </summary>
        public void UnRegisterFromAWSBrokerService(UnRegisterFromBrokerServiceReason reason)
        {
            Task.Run(async () =>
            {
                await UnRegisterFromAWSBrokerServiceAsync(reason);
            });
        }

        /// <summary>
        /// Returns 409 when the configuration flag is off. Otherwise it returns the broker's reply,
        /// or null when the kiosk was not registered.
        /// </summary>
        public async Task<IUnregisterFromBrokerServiceResponse> UnRegisterFromAWSBrokerServiceAsync(UnRegisterFromBrokerServiceReason reason)
        {
            LogHelper.Instance.Log("ReservationService.UnRegisterFromAWSBrokerServiceAsync");
            
            IUnregisterFromBrokerServiceResponse response = null;

            var configManager = ServiceLocator.Instance.GetService<IConfiguration>();
            if (!(configManager?.UseAWSBrokerService ?? false))
            {
                LogHelper.Instance.Log("UnRegisterFromAWSBrokerServiceAsync aborted.  Config setting UseAWSBrokerService not enabled.");
                response = new UnregisterFromBrokerServiceResponse
                {
                    StatusCode = (int)HttpStatusCode.Conflict,
                    Success = false,
                    Errors = new List<Error>
                    {
                        new Error
                        {
                            Code = HttpStatusCode.Conflict.ToString(),
                            Message = "Config setting UseAWSBrokerService not enabled."
                        }
                    }
                };
            }
            else
            {
                var storeManager = ServiceLocator.Instance.GetService<IStoreManager>();
                var macroService = ServiceLocator.Instance.GetService<IMacroService>();
                
                // Pending retries are cancelled first, so a timer firing later does not register
                // the kiosk again after this unregister.
                CancelRetryRegisterTimer();

                // The unregister message is only sent while registered; otherwise response stays
                // null.
                if (IsRegisteredWithBrokerService)
                {
                    var unregisterRequest = new UnregisterFromBrokerServiceRequest
                    {
                        MessageId = Guid.NewGuid(),
                        KioskId = storeManager?.KioskId ?? 0,
                        AppName = macroService["ProductName"],
                        Reason = reason.ToString()
                    };

                    var updateClientService = ServiceLocator.Instance.GetService<IUpdateClientService>();
                    response = await updateClientService?.Reservation?.UnregisterFromBrokerService(unregisterRequest);
                }
                else
                {
                    LogHelper.Instance.Log("Skipped sending BrokerService Unregister message because kiosk is not currently registered.");
                }

                // Local state is cleared whether or not a message was sent and whatever the broker
                // replied.
                ReservationCreationEnabled = false;
                _brokerServiceRegistrationDateTime = null;

                LogHelper.Instance.Log("ReservationService disabled.");
            }

            return response;
        }

        /// <summary>
        /// Creates the timer on first use. A call while the timer is already armed is ignored, so
        /// one pending retry advances the delay only once. Successive delays are 5000, 10000,
        /// 20000, 40000, 80000, 160000 and then 300000 ms, because 320000 is capped.
        /// </summary>
        public void StartRetryRegisterTimer()
        {
            lock (_retryRegisterLock)
            {
                if (_retryRegisterTimer == null)
                {
                    // AutoReset false makes the timer fire once and return Enabled to false. Each
                    // firing calls RegisterWithAWSBrokerService, whose failure re-arms the timer
                    // with the next, longer delay.
                    _retryRegisterTimer = new Timer { AutoReset = false };
                    _retryRegisterTimer.Elapsed += RetryRegisterTimerElapsed;
                }

                if (!_retryRegisterTimer.Enabled)
                {
                    _retryRegisterTimer.Interval = GetRetryRegisterInterval();
                    LogHelper.Instance.Log($"Starting ReservationService retry register timer.  interval = {_retryRegisterTimer.Interval}");

                    _retryRegisterTimer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Stops a pending retry if one is armed and resets the backoff, all under the same lock as
        /// StartRetryRegisterTimer.
        /// </summary>
        private void CancelRetryRegisterTimer()
        {
            lock (_retryRegisterLock)
            {
                if (_retryRegisterTimer?.Enabled ?? false)
                {
                    _retryRegisterTimer.Enabled = false;
                    LogHelper.Instance.Log($"Canceled ReservationService retry register timer.");
                }

                // The reset happens even when no timer was running, so the next failure starts
                // again at 5000 ms.
                ResetRetryRegisterInterval();
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread by the timer, and it starts a fresh registration attempt.
        /// </summary>
        private void RetryRegisterTimerElapsed(object sender, ElapsedEventArgs e)
        {
            RegisterWithAWSBrokerService();
        }

        /// <summary>
        /// Doubles the previous delay, starting from 5000 ms and capped at five minutes. For
        /// example, 160000 doubles to 320000, which is clamped to 300000 and stays there. Only
        /// ResetRetryRegisterInterval returns it to zero, not a successful registration.
        /// </summary>
        private int GetRetryRegisterInterval()
        {
            if (_retryRegisterInterval == 0)
            {
                _retryRegisterInterval = 5000;
            }
            else
            {
                _retryRegisterInterval = _retryRegisterInterval * 2;
            }

            // 300000 ms is five minutes, the longest wait between registration attempts.
            const int MAX_INTERVAL = 300000;
            if (_retryRegisterInterval > MAX_INTERVAL)
            {
                _retryRegisterInterval = MAX_INTERVAL;
            }

            return _retryRegisterInterval;
        }

        /// <summary>
        /// Called only from CancelRetryRegisterTimer, under the retry lock.
        /// </summary>
        private void ResetRetryRegisterInterval()
        {
            _retryRegisterInterval = 0;
        }

    }
}
