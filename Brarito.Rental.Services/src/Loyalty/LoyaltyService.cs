/*
 * Requests loyalty point estimates for the current customer, either points to be earned or points
 * to redeem, from the kiosk client service and passes them to a caller-supplied callback. Each
 * public method stores the callback in a field and hands off to a private method that queues a
 * thread-pool job; the job builds a cart message from the customer profile number, awaits the
 * remote call and fills a RemoteServiceResult with success, items, server name and a mapped error
 * code. In its finally block the job enqueues the result on the ICallbackService, which calls the
 * matching Process method; that method turns the items into per-product point records and invokes
 * the stored callback. Stand-alone mode skips the remote call and reports Offline.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Transactions;
using Brarito.Rental.Model.Loyalty;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Session;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Brarito.Rental.Services.Loyalty
{
    public class LoyaltyService : ILoyaltyService
    {

        /// <summary>
        /// Caller's accrual callback, written by the public EstimatePointsAccrued and read by
        /// ProcessEstimatePointsAccruedResult; whichever callback is stored when the result is
        /// processed receives it.
        /// </summary>
        private Action<IEstimatePointsAccruedResult> _estimatePointsAccruedResultCallback;
        private Action<IEstimateRedemptionPointsResult> _estimateRedemptionPointsResultCallback;
        /// <summary>
        /// Count of background estimate jobs in progress, changed only through Interlocked because
        /// the jobs run on thread-pool threads.
        /// </summary>
        private int m_working;

        #region Public Estimate Points Accrued

        public void EstimatePointsAccrued(IRentalShoppingCart rentalShoppingCart, Action<IEstimatePointsAccruedResult> estimatPointsAccuedResultCallback)
        {
            // Stored before the job is queued, so it is in place by the time the queued result
            // comes back through ProcessEstimatePointsAccruedResult.
            _estimatePointsAccruedResultCallback = estimatPointsAccuedResultCallback;

            RemoteServiceCallback processEstimatePointsAccruedResultCallback = new RemoteServiceCallback(ProcessEstimatePointsAccruedResult);

            // The customer profile number is read from the current personalization session when
            // the request is made.
            EstimatePointsAccrued(Session.Session.Instance.PersonalizationSession.CustomerProfileNumber, processEstimatePointsAccruedResultCallback);
        }

        #endregion

        #region Private Estimate Points Accrued

        private void EstimatePointsAccrued(string customerProfileNumber, RemoteServiceCallback completeCallback)
        {
            // The lambda is async, so the pool thread is released at the await and the remainder
            // runs as a continuation; the try and catch inside keep errors in the body from
            // leaving the lambda.
            ThreadPool.QueueUserWorkItem(async (o) =>
            {
                RemoteServiceResult result = new RemoteServiceResult();
                // is_online stays true unless the stand-alone branch below sets it false.
                result.Properties["is_online"] = true;
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    try
                    {
                        // Incremented inside the try and decremented in the innermost finally, so
                        // every started job lowers the count again even when the call or the
                        // logging fails.
                        Interlocked.Increment(ref m_working);
                        // In stand-alone mode no remote call is made; the result carries the
                        // Offline response and is_online false.
                        if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
                        {
                            string baseServiceUrl = ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl;
                            LogHelper.Instance.Log("Live call to remote ILoyaltyServices.EstimatePointsAccrued, URL: " + baseServiceUrl);
                            CartMessage msg = ShoppingCartMessageHelper.CreateCartMessage(customerProfileNumber, "EstimateAccrual");

                            IDictionary<string, object> data = await ServiceLocator.Instance.GetService<IKioskClientService>().Loyalty.EstimateAccrual(msg);

                            // Success is true only when the reply has a Success key whose value is
                            // the boolean true; a value of another type makes the cast throw, and
                            // the catch below then records the default error response.
                            result.Success = data.ContainsKey("Success") && (bool)data["Success"];
                            if (data.ContainsKey("Items"))
                                result.Properties["Items"] = data["Items"] as ArrayList;
                            if (data.ContainsKey("ServerName"))
                                result.Properties["server_name"] = data["ServerName"];
                            // On failure only the first entry in Errors is used: its Code string
                            // is mapped to an EstimateAccrualErrors value through
                            // ResponseCodeAttribute, falling back to the enum's default when no
                            // field matches. A first entry that is not a Dictionary leaves no
                            // response set, and one without a Code key throws into the catch.
                            if (!result.Success)
                            {
                                ArrayList errors = data.ContainsKey("Errors") ? data["Errors"] as ArrayList : null;
                                if (errors != null && errors.Count > 0)
                                {
                                    Dictionary<string, object> feedback = errors[0] as Dictionary<string, object>;
                                    if (feedback != null)
                                    {
                                        object response = ResponseCodeAttribute.GetFieldsForResponseCode(typeof(EstimateAccrualErrors?), (string)feedback["Code"]);
                                        result.Properties["response"] = response ?? default(EstimateAccrualErrors);
                                        // Returning from inside the try still runs both finally
                                        // blocks, so the result is timed, logged and queued as
                                        // usual.
                                        return;
                                    }
                                }
                                else
                                {
                                    // A failed reply without any errors gets the default error
                                    // value.
                                    result.Properties["response"] = default(EstimateAccrualErrors);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("In stand alone mode, skipping call to login user.");
                            result.Properties["response"] = EstimateAccrualErrors.Offline;
                            result.Properties["is_online"] = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception sets the default error response; Success keeps whatever
                        // value it had when the throw happened.
                        LogHelper.Instance.Log("An unhandled exception was raised in LoyaltyServicesProxy.PerformLiveEstimatePointsAccrued.", ex);
                        result.Properties["response"] = default(EstimateAccrualErrors);
                    }
                    finally
                    {
                        // The nested try/finally keeps the m_working decrement from being skipped
                        // if logging or queuing throws.
                        try
                        {
                            result.ExecutionTime = executionTimer.Elapsed;
                            // stand_alone is read again here, so it reflects the mode at
                            // completion rather than at the start.
                            result.Properties["stand_alone"] = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
                            LogHelper.Instance.Log("IRemoteServiceResult: {0}", result.ToObfuscatedString());
                            ICallbackService service = ServiceLocator.Instance.GetService<ICallbackService>();
                            // With no ICallbackService registered the result is only logged, and
                            // the caller's callback is never called.
                            if (service != null)
                            {
                                RemoteServiceCallbackEntry callback = new RemoteServiceCallbackEntry();
                                callback.Callback = completeCallback;
                                callback.Result = result;
                                callback.Message = "Invoking completeCallback from LoyaltyServicesProxy.PerformLiveEstimatePointsAccrued.";
                                service.EnqueueCallback(callback);
                            }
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
        /// Converts the raw result into the caller's type: Success is false for a null result, and
        /// the list stays empty unless the call succeeded and returned Items. Each item becomes one
        /// entry, in the same order, even when it cannot be read.
        /// </summary>
        private void ProcessEstimatePointsAccruedResult(IRemoteServiceResult result)
        {
            IEstimatePointsAccruedResult estimatePointsAccruedResult = new EstimatedPointsAccruedResult()
            {
                Success = result != null ? result.Success : false,
                ProductEstimatedPointsAccruedList = new List<IProductEstimatedPointsAccrued>(),
            };
            if (result != null && result.Success && result.Properties.ContainsKey("Items"))
            {
                ArrayList items = result.Properties["Items"] as ArrayList;
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        IDictionary<string, object> estimatedPointsAccruedItem = item as IDictionary<string, object>;
                        long parsedProductId = 0;
                        // A missing key, an item that is not a dictionary, or text that does not
                        // parse gives 0: a ProductId of 42 becomes 42 and Points of "15" becomes
                        // 15, but Points of "1.5" gives 0 because int.TryParse rejects decimals.
                        long productId = estimatedPointsAccruedItem != null && estimatedPointsAccruedItem.ContainsKey("ProductId") ? (long.TryParse(estimatedPointsAccruedItem["ProductId"].ToString(), out parsedProductId) ? parsedProductId : 0) : 0;
                        int parsedPointsToBeEarned = 0;
                        int pointsToBeEarned = estimatedPointsAccruedItem != null && estimatedPointsAccruedItem.ContainsKey("Points") ? (int.TryParse(estimatedPointsAccruedItem["Points"].ToString(), out parsedPointsToBeEarned) ? parsedPointsToBeEarned : 0) : 0;
                        estimatePointsAccruedResult.ProductEstimatedPointsAccruedList.Add(new ProductEstimatePointsAccrued
                        {
                            ProductId = productId,
                            LoyaltyPointsRecord = new LoyaltyPointsRecord(null)
                            {
                                PointsToBeEarned = pointsToBeEarned
                            }
                        });
                    }
                }
            }
            // With no stored callback the converted result is discarded.
            if (_estimatePointsAccruedResultCallback != null)
                _estimatePointsAccruedResultCallback(estimatePointsAccruedResult);
        }
        #endregion

        #region Estimate Redemption Points

        /// <summary>
        /// Follows the same path as EstimatePointsAccrued, storing this callback in its own field
        /// so accrual and redemption requests do not overwrite each other.
        /// </summary>
        public void EstimateRedemptionPoints(IRentalShoppingCart rentalShoppingCart, Action<IEstimateRedemptionPointsResult> estimatRedemptionPointsResultCallback)
        {
            _estimateRedemptionPointsResultCallback = estimatRedemptionPointsResultCallback;

            RemoteServiceCallback processEstimateRedemptionPointsResultCallback = new RemoteServiceCallback(ProcessEstimateRedemptionPointsResult);

            EstimateRedemptionPoints(Session.Session.Instance.PersonalizationSession.CustomerProfileNumber, processEstimateRedemptionPointsResultCallback);
        }
        #endregion

        #region Private Estimate Redemption Points

        /// <summary>
        /// Same job as the accrual version, but the message is tagged "EstimateRedemption", the
        /// remote call is EstimateRedemption and error codes map to EstimateRedemptionErrors.
        /// </summary>
        private void EstimateRedemptionPoints(string customerProfileNumber, RemoteServiceCallback completeCallback)
        {
            ThreadPool.QueueUserWorkItem(async (o) =>
            {
                RemoteServiceResult result = new RemoteServiceResult();
                result.Properties["is_online"] = true;
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    try
                    {
                        Interlocked.Increment(ref m_working);
                        if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
                        {
                            string baseServiceUrl = ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl;
                            LogHelper.Instance.Log("Live call to remote ILoyaltyServices.EstimateRedemptionPoints, URL: " + baseServiceUrl);
                            CartMessage msg = ShoppingCartMessageHelper.CreateCartMessage(customerProfileNumber, "EstimateRedemption");


                            IDictionary<string, object> data = await ServiceLocator.Instance.GetService<IKioskClientService>().Loyalty.EstimateRedemption(msg);

                            result.Success = data.ContainsKey("Success") && (bool)data["Success"];
                            if (data.ContainsKey("Items"))
                                result.Properties["Items"] = data["Items"] as ArrayList;
                            if (data.ContainsKey("ServerName"))
                                result.Properties["server_name"] = data["ServerName"];
                            if (!result.Success)
                            {
                                ArrayList errors = data.ContainsKey("Errors") ? data["Errors"] as ArrayList : null;
                                if (errors != null && errors.Count > 0)
                                {
                                    Dictionary<string, object> feedback = errors[0] as Dictionary<string, object>;
                                    if (feedback != null)
                                    {
                                        // As in the accrual job, only the first error's Code is
                                        // mapped, with the enum default when no field matches.
                                        object response = ResponseCodeAttribute.GetFieldsForResponseCode(typeof(EstimateRedemptionErrors?), (string)feedback["Code"]);
                                        result.Properties["response"] = response ?? default(EstimateRedemptionErrors);
                                        return;
                                    }
                                }
                                else
                                {
                                    result.Properties["response"] = default(EstimateRedemptionErrors);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("In stand alone mode, skipping call to login user.");
                            result.Properties["response"] = EstimateRedemptionErrors.Offline;
                            result.Properties["is_online"] = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in LoyaltyServicesProxy.PerformLiveEstimateRedemptionPoints.", ex);
                        result.Properties["response"] = default(EstimateRedemptionErrors);
                    }
                    finally
                    {
                        try
                        {
                            result.ExecutionTime = executionTimer.Elapsed;
                            result.Properties["stand_alone"] = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
                            LogHelper.Instance.Log("IRemoteServiceResult: {0}", result?.ToObfuscatedString());
                            ICallbackService service = ServiceLocator.Instance.GetService<ICallbackService>();
                            if (service != null)
                            {
                                RemoteServiceCallbackEntry callback = new RemoteServiceCallbackEntry();
                                callback.Callback = completeCallback;
                                callback.Result = result;
                                callback.Message = "Invoking completeCallback from LoyaltyServicesProxy.PerformLiveEstimateRedemptionPoints.";
                                service.EnqueueCallback(callback);
                            }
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
        /// Parses items the same way as the accrual processor, storing each item's Points in
        /// PointsToRedeem instead of PointsToBeEarned; Success is false for a null result and the
        /// list stays empty unless the call succeeded with Items.
        /// </summary>
        private void ProcessEstimateRedemptionPointsResult(IRemoteServiceResult result)
        {
            IEstimateRedemptionPointsResult estimateRedemptionPointsResult = new EstimateRedemptionPointsResult()
            {
                Success = result != null ? result.Success : false,
                ProductEstimatedRedemptionPointsList = new List<IProductEstimatedRedemptionPoints>(),
            };
            if (result != null && result.Success && result.Properties.ContainsKey("Items"))
            {
                ArrayList items = result.Properties["Items"] as ArrayList;
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        IDictionary<string, object> estimatedPointsAccruedItem = item as IDictionary<string, object>;
                        long parsedProductId = 0;
                        // Example: an item with ProductId "7" and Points "20" yields ProductId 7
                        // and PointsToRedeem 20; a missing or unparseable value gives 0.
                        long productId = estimatedPointsAccruedItem.ContainsKey("ProductId") ? (long.TryParse(estimatedPointsAccruedItem["ProductId"].ToString(), out parsedProductId) ? parsedProductId : 0) : 0;
                        int parsedPointsToRedeem = 0;
                        int pointsToRedeem = estimatedPointsAccruedItem.ContainsKey("Points") ? (int.TryParse(estimatedPointsAccruedItem["Points"].ToString(), out parsedPointsToRedeem) ? parsedPointsToRedeem : 0) : 0;
                        estimateRedemptionPointsResult.ProductEstimatedRedemptionPointsList.Add(new ProductEstimatedRedemptionPoints
                        {
                            ProductId = productId,
                            LoyaltyPointsRecord = new LoyaltyPointsRecord(null)
                            {
                                PointsToRedeem = pointsToRedeem
                            }
                        });
                    }
                }
            }
            // The stored redemption callback receives the result; if none is stored the result is
            // dropped.
            if (_estimateRedemptionPointsResultCallback != null)
                _estimateRedemptionPointsResultCallback(estimateRedemptionPointsResult);
        }
        #endregion
    }
}
