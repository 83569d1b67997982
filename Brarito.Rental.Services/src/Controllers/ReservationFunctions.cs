namespace Brarito.Rental.Services.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Xml.Linq;
    using Brarito.Core;
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.KioskEngine.ComponentModel.KioskServices;
    using Brarito.KioskEngine.ComponentModel.TrackData;
    using Brarito.KioskEngine.Environment.CardDataReader;
    using Brarito.REDS.Framework;
    using Brarito.Rental.Model;
    using Brarito.Rental.Model.Analytics;
    using Brarito.Rental.Model.DataService;
    using Brarito.Rental.Model.KioskClientService;
    using Brarito.Rental.Model.KioskClientService.Transactions;
    using Brarito.Rental.Model.KioskProduct;
    using Brarito.Rental.Model.Loyalty;
    using Brarito.Rental.Model.Loyalty.ContentModel;
    using Brarito.Rental.Model.Pricing;
    using Brarito.Rental.Model.Reservation;
    using Brarito.Rental.Model.ShoppingCart;
    using Brarito.Rental.Services.KioskProduct;
    using Brarito.Rental.Services.Loyalty;
    using Brarito.Rental.Services.Promotion;
    using Brarito.Rental.Services.Session;
    using BaseBrokerService = Brarito.BrokerServices.Proxy.ComponentModel;
    using PersonalizationTransaction = Brarito.Rental.Model.Personalization.Transaction;

    /// <summary>
    /// Functions relating to reservations
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1124:DoNotUseRegions", Justification = "Reviewed.")]
    public class ReservationFunctions
    {
        private static readonly object _reservationSyncObject = new object();

        private static Func<string> _getStoreReturnTimeCallback;

        /// <summary>
        /// Callback to register in the application to update a list of barcodes with a given status
        /// </summary>
        private static Action<List<string>, string> _updateBarcodeStatusCallback;

        /// <summary>
        /// Callback to handle how to deal with a mixed cart (invokes the OrchestrationService)
        /// </summary>
        private static Action<string, string> _vendOnlyReservedTitlesCallback;

        /// <summary>
        /// Callback to handle how to inform the user that a reservation has been marked for delayed authorization at pickup.
        /// </summary>
        private static Action<string, string> _reservationAuthorizeCallback;

        /// <summary>
        /// Callback to handle how to inform the user that a reservation has been marked as authorize at pickup as well as showing the UI message if the cart was modified
        /// </summary>
        private static Action<string, bool> _authorizeOnPickupCallback;

        /// <summary>
        /// Callback to register to transfer control to the ZeroTouch multi-purpose function in the ReservationFunctions file
        /// </summary>
        private static Action _zeroTouchContinueCallback;

        /// <summary>
        /// Get the count of recommended products from a set of reservations
        /// </summary>
        /// <param name="reservations">Collection of reservations to get the recommendations for</param>
        /// <returns>Number of recommended products</returns>
        public static int GetRecommendedProductCount(List<IReservation> reservations)
        {
            return GetRecommendedProducts(reservations).Count();
        }

        /// <summary>
        /// Get all the barcodes in all reservations
        /// </summary>
        /// <returns>the barcodes</returns>
        public static List<string> GetReservedBarcodes()
        {
            var barcodes = new List<string>();
            List<IReservation> reservations = GetAllReservations();
            if (reservations != null)
            {
                foreach (IReservation tmpRes in reservations)
                {
                    foreach (IReservedTitle title in tmpRes.ReservationDetails.ReservedTitles)
                    {
                        if (!string.IsNullOrEmpty(title.Barcode))
                        {
                            barcodes.Add(title.Barcode);
                        }
                    }
                }
            }

            return barcodes;
        }

        /// <summary>
        /// Get the count of barcodes in all reservations
        /// </summary>
        /// <returns>the count</returns>
        public static int GetReservedBarcodesCount()
        {
            var barcodes = 0;
            List<IReservation> reservations = GetAllReservations();
            if (reservations != null)
            {
                foreach (IReservation tmpRes in reservations)
                {
                    foreach (IReservedTitle title in tmpRes.ReservationDetails.ReservedTitles)
                    {
                        if (!string.IsNullOrEmpty(title.Barcode))
                        {
                            barcodes++;
                        }
                    }
                }
            }

            return barcodes;
        }

        /// <summary>
        /// Check to see if a barcode is reserved.
        /// </summary>
        /// <param name="barcode">the barcode to check.</param>
        /// <returns>true/false</returns>
        public static bool IsBarcodeReserved(string barcode)
        {
            var found = false;
            List<IReservation> reservations = GetAllReservations();
            if (reservations != null)
            {
                foreach (IReservation tmpRes in reservations)
                {
                    foreach (IReservedTitle title in tmpRes.ReservationDetails.ReservedTitles)
                    {
                        if (title.Barcode == barcode)
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Gets the list of all reservations on the kiosk
        /// </summary>
        /// <returns>the list</returns>
        public static List<IReservation> GetAllReservations()
        {
            return ServiceLocator.Instance.GetService<IDataService>()?.GetAllReservations() ?? new List<IReservation>();
        }

        /// <summary>
        /// Obfuscates the card ID used in logging
        /// </summary>
        /// <param name="hashedCardId">Hashed Card Id string</param>
        /// <returns>Returns first 5 characters</returns>
        private static string ObfuscateHashedCardId(string hashedCardId)
        {
            return hashedCardId.Substring(0, Math.Min(5, hashedCardId.Length));
        }

        /// <summary>
        /// Expire the reservations currently in the system that have a transaction date older than our return time
        /// </summary>
        /// <param name="reservations">Reservatino list to expire</param>
        public static void ExpireReservations(List<IReservation> reservations = null)
        {
            // The return-time string is parsed as an en-US time. A time-only string such as "10:00
            // PM" gets today's date, so the cutoff starts out as today at that time. This throws
            // if no return-time callback has been registered, because GetStoreReturnTime then
            // yields null.
            DateTime expireTime = DateTime.Parse(GetStoreReturnTime(), new CultureInfo("en-US"));
            LogHelper.Instance.Log($"Reservation expire running for time {expireTime}");
            // Before today's return time, the cutoff moves back to yesterday. Example: at 15:00 on
            // day 10 with a return time of 22:00, the cutoff becomes day 9 22:00, and then day 9
            // 00:00 after truncation. At 23:00 on day 10 it becomes day 10 00:00.
            if (DateTime.Now < expireTime)
            {
                expireTime = expireTime.AddDays(-1);
                LogHelper.Instance.Log("Setting expire time back a day since current time is before expire time");
            }

            // Only the calendar date counts. A reservation expires when its TransactionDate falls
            // before midnight starting the cutoff day.
            expireTime = expireTime.Date;

            IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();
            if (reservations == null)
            {
                reservations = dataService?.GetAllReservations();
            }

            var reservationDetailsToDelete = new List<IReservationDetails>();
            foreach (IReservation reservation in reservations)
            {
                // Skip the marker record written by SyncReservations. It carries no real
                // reservation details and must never be expired.
                if (reservation.HashedCardId != ReservationFunctions.Constants.ReservationsDownloadedFlag)
                {
                    if (reservation.ReservationDetails.TransactionDate < expireTime)
                    {
                        // reservation is expired, so delete it
                        LogHelper.Instance.Log($"Expiring Reference Number {reservation.ReservationDetails?.ReferenceNumber}");
                        BaseBrokerService.IReservationServices reservationService = ServiceLocator.Instance.GetService<BaseBrokerService.IReservationServices>();
                        // Only numeric reference numbers are reported to the server as expired.
                        // Non-numeric ones are still deleted locally below.
                        if (long.TryParse(reservation.ReservationDetails?.ReferenceNumber, out long referenceNumber))
                        {
                            ServiceLocator.Instance.GetService<IKioskClientService>().Transaction.ExpireReservation(dataService?.GetStore()?.StoreId.ToString(), referenceNumber, null);
                        }
                        reservationDetailsToDelete.Add(reservation.ReservationDetails);
                    }
                    else
                    {
                        LogHelper.Instance.Log($"Reservation has not expired. Reference Number: {reservation.ReservationDetails?.ReferenceNumber}");
                    }
                }
            }

            // Run this while the expired entries are still in the list. DeleteReservationDetails
            // finds each reservation by reference number in this same list to collect its
            // barcodes.
            DeleteReservationDetails(reservationDetailsToDelete, reservations);

            // Remove the expired reservations from app data
            foreach (var resDetail in reservationDetailsToDelete)
            {
                // This removes entries from the caller's list. When called from
                // GetAccountReservations, expired reservations disappear from the result it
                // returns.
                reservations.Remove(reservations.Where(r => r.ReferenceNumber == resDetail.ReferenceNumber).FirstOrDefault());
            }
        }

        /// <summary>
        /// Should we authorize the order at pickup
        /// </summary>
        /// <param name="referenceNumber">Reference number of order to check on at pickup.  If null, check if any item should be authorized at pickup.</param>
        /// <param name="reservations">(Optional) If known you can provide a list of reservations you want to check against</param>
        /// <returns>True if the system should authorize at pickup</returns>
        public static bool IsAuthorizeAtPickup(string referenceNumber, List<IReservation> reservations = null)
        {
            return PerformIsAuthorizeAtPickup(referenceNumber, reservations);
        }

        /// <summary>
        /// Only authorize at pickup for this transaction (no payment up front).
        /// </summary>
        /// <param name="reservations">(Optional) If known you can provide a list of reservations you want to check against</param>
        /// <returns>True if all reservations to be picked up should be authorized at pickup</returns>
        public static bool IsOnlyAuthorizeAtPickup(List<IReservation> reservations = null)
        {
            // If we ever allow for mixed authorize at pickup AND non-authorize at picup, we will have
            // to rethink this and perhaps allow for setting of evaluateAll to false.  This way
            // we continue to evaluate everything and only check for the authorize at pickup flags to make sure
            // all reservations are authorize at pickup.
            return PerformIsAuthorizeAtPickup(null, reservations, evaluateAll: true);
        }

        /// <summary>
        /// A null referenceNumber checks every reservation. With evaluateAll false, the result is
        /// true if any checked reservation authorizes at pickup. With evaluateAll true, it is true
        /// only if every reservation does, and a single one without the flag forces false. An empty
        /// list always gives false.
        /// </summary>
        private static bool PerformIsAuthorizeAtPickup(string referenceNumber, List<IReservation> reservations = null, bool evaluateAll = false)
        {
            bool shouldAuthorize = false;
            if (reservations == null)
            {
                // get all the reservations that are on the device
                reservations = GetAccountReservations();
            }

            // if authorize at pickup, then they want to authorize at pickup
            foreach (IReservation tmpReservation in reservations)
            {
                // With a reference number, only the matching reservation can set the result.
                // Non-matching reservations fall through to the evaluateAll check.
                if (referenceNumber == null || tmpReservation.ReferenceNumber == referenceNumber)
                {
                    if (tmpReservation.ReservationDetails.AuthorizeAtPickup)
                    {
                        shouldAuthorize = true;
                        // Continue so that, under evaluateAll, a reservation with the flag never
                        // reaches the reset below.
                        continue;
                    }
                }

                // found a reservation that has authorize at pickup = false, so nothing should be authorized at pickup
                if (evaluateAll)
                {
                    shouldAuthorize = false;
                    break;
                }
            }

            return shouldAuthorize;
        }

        /// <summary>
        /// Delete a reservation from the DB and remove associated product information
        /// </summary>
        /// <param name="reservationDetailsToDelete">List of reservations to delete.</param>
        /// <param name="reservations">(Optional) If known you can provide a list of reservations you want to check against</param>
        private static void DeleteReservationDetails(List<IReservationDetails> reservationDetailsToDelete, List<IReservation> reservations = null)
        {
            // A null or empty list does nothing, so no barcode status update is sent.
            if ((reservationDetailsToDelete?.Count ?? 0) > 0)
            {
                var barcodeList = new List<string>();
                if (reservations == null)
                {
                    reservations = ServiceLocator.Instance.GetService<IDataService>()?.GetAllReservations();
                }

                foreach (IReservationDetails eachReservationDetailToDelete in reservationDetailsToDelete)
                {
                    IReservation reservation = reservations.FirstOrDefault(x => x.ReferenceNumber == eachReservationDetailToDelete.ReferenceNumber);
                    var reservationDetails = reservation?.ReservationDetails;
                    if (reservation != null && reservationDetails != null)
                    {
                        // Barcodes are collected before the delete, because the reservation's
                        // titles are no longer available once it has been removed.
                        reservationDetails.ReservedTitles.ForEach(x => { barcodeList.Add(x.Barcode); });
                        ReservationFunctions.DeleteReservation(reservation.ReferenceNumber);
                    }
                }

                // Discs held by the deleted reservations go back to the Known status so they can
                // be sold or reserved again.
                ReservationFunctions.UpdateBarcodeStatus(barcodeList, ReservationFunctions.Constants.Known);
            }
        }

        /// <summary>
        /// Login/Swipe user and sync reservation contents on device.
        /// </summary>
        public static void SyncReservations()
        {
            IDataService ds = ServiceLocator.Instance.GetService<IDataService>();
            // no need to make a server round-trip if reservations were previously downloaded during login.
            if (ds != null && ds.GetReservations(Constants.ReservationsDownloadedFlag) == null)
            {
                LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(SyncReservations)}: downloading reservations from server.");

                // The returned service instances are not used here; the calls only resolve them.
                ServiceLocator.Instance.GetService<IInventoryService>();

                ServiceLocator.Instance.GetService<BaseBrokerService.IReservationServices>();

                // record that we've downloaded reservations from the server for this login.
                ReservationFunctions.UpdateReservation(
                    new Reservation
                    {
                        HashedCardId = ReservationFunctions.Constants.ReservationsDownloadedFlag,
                        Id = Guid.NewGuid()
                    });
            }
            else
            {
                LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(SyncReservations)}: reservations already downloaded from server.");
            }
        }

        /// <summary>
        /// Register a callback that the App service will use to pass control to this zero touch pickup service
        /// </summary>
        /// <param name="continueReservation">Callback to register to allow callers to pass control here</param>
        public static void RegisterZeroTouchPickupCallbacks(Action continueReservation)
        {
            _zeroTouchContinueCallback = continueReservation;
        }

        /// <summary>
        /// This will invoke the register Zero Touch Continue callback
        /// </summary>
        public static void InvokeZeroTouchContinueReservation()
        {
            _zeroTouchContinueCallback?.Invoke();
        }

        /// <summary>
        /// Set the validated reservations in the App Data property
        /// </summary>
        public static void SetValidatedReservations(List<string> validatedRefNumbers)
        {
            // Reference numbers with no stored reservation are dropped without notice. A null list
            // or a missing data service throws.
            var reservations = new List<IReservation>();

            var dataService = ServiceLocator.Instance.GetService<IDataService>();

            foreach (var refNumber in validatedRefNumbers)
            {
                var res = dataService.GetReservation(refNumber);

                if (res != null)
                {
                    reservations.Add(res);
                }
            }

            // Once this is set, GetAccountReservations returns this list instead of looking
            // reservations up by card.
            Session.Instance.ValidatedReservations = reservations;
        }

        /// <summary>
        /// Start the timer used to determine when reservations expire
        /// </summary>
        public static void InitializeExpireReservationTimer()
        {
            ITimerService timerService = ServiceLocator.Instance.GetService<ITimerService>();
            // The first run is 30 seconds after start. After that it runs every 7200 seconds (two
            // hours), passed as 30000 and 7200000 milliseconds.
            TimeSpan startExpirationTimerInTimeSpan = TimeSpan.FromSeconds(30);
            TimeSpan expirationIntervalTimerInTimeSpan = TimeSpan.FromSeconds(7200);
            // Looking the timer up by name first means repeated initialization reuses one timer
            // instead of creating a second.
            ITimer expireTimer = timerService.GetTimer("reservation-expire-timer");
            if (expireTimer == null)
            {
                expireTimer = timerService.CreateTimer(
                    "reservation-expire-timer",
                    Convert.ToInt32(startExpirationTimerInTimeSpan.TotalMilliseconds),
                    Convert.ToInt32(expirationIntervalTimerInTimeSpan.TotalMilliseconds),
                    (state) => ReservationFunctions.ExpireReservations());
            }

            // this method won't restart the timer if it's already running.
            expireTimer.Start();
        }

        public static string GetStoreReturnTime()
        {
            // Returns null when no callback is registered.
            return _getStoreReturnTimeCallback?.Invoke();
        }
        public static void RegisterGetStoreReturnTimeCallback(Func<string> getStoreReturnTimeCallback)
        {
            _getStoreReturnTimeCallback = getStoreReturnTimeCallback;
        }

        /// <summary>
        /// Updates the barcode statuses for a list of barcodes
        /// </summary>
        /// <param name="barcodes">the list of barcodes</param>
        /// <param name="status">the new status to set them to</param>
        public static void UpdateBarcodeStatus(List<string> barcodes, string status)
        {
            // An empty or null list never reaches the callback, so registered handlers only see
            // real work.
            if (barcodes != null && barcodes.Count > 0)
            {
                _updateBarcodeStatusCallback?.Invoke(barcodes, status);
            }
        }

        /// <summary>
        /// Loads all the recommended products for all the reservations into the session
        /// </summary>
        public static void AddRecommendedProductsToAnalytics()
        {
            List<IKioskProduct> recommendedProducts = GetRecommendedProducts();
            string productIds = recommendedProducts.Select(x => x is ITitleProduct ? (x as ITitleProduct).ProductId.ToString() : null).Join(",");

            // Get the cart which was being populated by the reservations in order to tag the products
            IRentalShoppingCart cart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
            IAnalyticsService analytics = ServiceLocator.Instance.GetService<IAnalyticsService>();
            if (cart != null && analytics != null)
            {
                List<ProductData> products = new List<ProductData>();
                recommendedProducts.ForEach(p =>
                    {
                        if (p is ITitleProduct titleProduct)
                        {
                            products.Add(ProductData.ToProductData(titleProduct));
                        }
                    });

                analytics?.CurrentSession?.AddData(new ROPRecommendedProducts
                {
                    RecommendedProducts = products,
                    RecommendationsFlow = true
                });
            }
        }

        /// <summary>
        /// Get the recommended products for this reservation(s) - products that they didn't reserve, by default if for entire reservation
        /// set.
        /// </summary>
        /// <param name="reservations">(Optional) List of reservations you want to evaluate</param>
        public static List<IKioskProduct> GetRecommendedProducts(List<IReservation> reservations = null)
        {
            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(ReservationFunctions.GetRecommendedProducts)}", LogEntryType.Debug);
            if (reservations == null)
            {
                reservations = GetAccountReservations();
            }

            var result = new List<IKioskProduct>();

            // build an exclusion list for products they've rented before or reserved
            var excludeProducts = new List<long>();
            // Titles from the customer's rental history are excluded from recommendations.
            reservations.ForEach(x => { x.ReservationDetails.HistoryTitleIds.ForEach(t => { excludeProducts.Add(t); }); });
            bool hasMovie = false;

            // find out what they are picking up, so we can figure out a movie & game they'd like.
            IDataService ds = ServiceLocator.Instance.GetService<IDataService>();
            // Titles being picked up are excluded as well. hasMovie is set only when one of them
            // is a BluRay title; DVD and other types leave it false.
            foreach (string barcode in ReservationFunctions.GetReservedBarcodesToVend(reservations))
            {
                // A missing data service makes this call throw.
                ds.GetProductByBarcode(barcode, out IKioskProduct product);
                if (product is ITitleProduct titleProduct)
                {
                    excludeProducts.Add(titleProduct.ProductId);

                    if (titleProduct.TitleType == TitleType.BluRay)
                    {
                        hasMovie = true;
                    }
                }
                else
                {
                    LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(ReservationFunctions.GetRecommendedProducts)} unable to find product using barcode: {barcode}", LogEntryType.Debug);
                }
            }

            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(ReservationFunctions.GetRecommendedProducts)} GenerateRecommendations({hasMovie}, {string.Join(",",excludeProducts)})", LogEntryType.Debug);

            return RecommendationOnPickupViewController.GenerateRecommendations(hasMovie, excludeProducts);
        }

        /// <summary>
        /// Find a different reservation that has the same titles as the reservation we provided
        /// </summary>
        /// <param name="searchForReservationDetails">reservation to search for</param>
        /// <param name="reservations">(Optional) The list of reservations to search against</param>
        /// <returns>the reservation if it exists</returns>
        private static IReservationDetails FindReservationDetailsWithDuplicateTitles(IReservationDetails searchForReservationDetails, List<IReservation> reservations)
        {
            // A duplicate needs a different reference number, the same number of titles, and every
            // title id of the other reservation present in the searched one. Membership is checked
            // one way only: {1,1,2} and {1,2,2} count as duplicates. When several reservations
            // match, the last one wins.
            IReservationDetails duplicateReservation = null;
            foreach (IReservation tmpReservation in reservations)
            {
                if (searchForReservationDetails.ReferenceNumber != tmpReservation.ReservationDetails.ReferenceNumber &&
                    tmpReservation.ReservationDetails.ReservedTitles.Count == searchForReservationDetails.ReservedTitles.Count)
                {
                    if (tmpReservation.ReservationDetails.ReservedTitles.All(x => searchForReservationDetails.ReservedTitles.Any(y => x.TitleId == y.TitleId)))
                    {
                        duplicateReservation = tmpReservation.ReservationDetails;
                    }
                }
            }

            return duplicateReservation;
        }

        /// <summary>
        /// Go through the reservations on the kiosk and find any reservation that has duplicated titles to another reservation and return the reference number(s) for the older
        /// transactions so they could be removed and there are no duplicates
        /// </summary>
        /// <returns>the list of reference numbers that should be removed</returns>
        public static List<string> CheckForDuplicateReservations()
        {
            var referenceNumbersToRemove = new List<string>();
            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(ReservationFunctions.CheckForDuplicateReservations)} called.", LogEntryType.Debug);

            // Only the current account's reservations are compared, not every reservation on the
            // kiosk.
            List<IReservation> reservations = ReservationFunctions.GetAccountReservations();
            foreach (IReservation reservation in reservations)
            {
                // A reservation already marked for removal is not used to find further duplicates.
                if (!referenceNumbersToRemove.Contains(reservation.ReferenceNumber))
                {
                    IReservationDetails duplicateReservation = FindReservationDetailsWithDuplicateTitles(reservation.ReservationDetails, reservations);
                    if (duplicateReservation != null)
                    {
                        // remove the older transaction
                        IReservationDetails resDetailsToRemove = duplicateReservation.TransactionDate < reservation.ReservationDetails.TransactionDate
                                                                   ? duplicateReservation
                                                                   : reservation.ReservationDetails;
                        // Each pair is seen from both sides, so this check stops the same
                        // reference number from being listed twice.
                        if (!referenceNumbersToRemove.Contains(resDetailsToRemove.ReferenceNumber))
                        {
                            string titleListString = duplicateReservation?.ReservedTitles.Select(x => x.TitleId).ToList().Join(", ");
                            LogHelper.Instance.Log(
                                $"{nameof(ReservationFunctions)}.{nameof(ReservationFunctions.CheckForDuplicateReservations)} found duplicate reservations {reservation?.ReferenceNumber} and {duplicateReservation?.ReferenceNumber} with titles {titleListString}.  Removing duplicate reservation {resDetailsToRemove?.ReferenceNumber}.",
                                LogEntryType.Debug);
                            referenceNumbersToRemove.Add(resDetailsToRemove.ReferenceNumber);
                        }
                    }
                }
            }

            return referenceNumbersToRemove;
        }

        /// <summary>
        /// Delete a reservation from the database
        /// </summary>
        /// <param name="referenceNumber">reference number of the reservation</param>
        public static void DeleteReservation(string referenceNumber)
        {
            // The reservation is also taken out of the session's validated list. Otherwise
            // GetAccountReservations would keep returning a reservation that is no longer stored.
            ServiceLocator.Instance.GetService<IDataService>()?.DeleteReservation(referenceNumber);

            // remove the reservation from the session if it gets deleted
            List<IReservation> validatedReservations = Session.Instance.ValidatedReservations;
            if (validatedReservations != null)
            {
                IReservation validatedRes = validatedReservations.FirstOrDefault(r => r.ReferenceNumber == referenceNumber);

                if (validatedRes != null)
                {
                    Session.Instance.ValidatedReservations.Remove(validatedRes);
                }
            }
        }

        /// <summary>
        /// Update a reservation back into the DB - typically called after a reservation has been pickup up.
        /// </summary>
        /// <param name="reservation">reservation to update in the DB</param>
        /// <returns>true/false show if the update was successful or not</returns>
        public static bool UpdateReservation(IReservation reservation)
        {
            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(ReservationFunctions.UpdateReservation)} {ObfuscateHashedCardId(reservation?.HashedCardId)}");
            // Returns false when there is no data service.
            return ServiceLocator.Instance.GetService<IDataService>()?.SaveReservation(reservation) ?? false;
        }

        /// <summary>
        /// Register a call back that the business objects can use to update a barcode status
        /// </summary>
        /// <param name="updateBarcodeStatusCallback">the call back method</param>
        public static void RegisterUpdateBarcodeStatusCallback(Action<List<string>, string> updateBarcodeStatusCallback)
        {
            _updateBarcodeStatusCallback = updateBarcodeStatusCallback;
        }

        /// <summary>
        /// populate shopping cart with reservation items
        /// </summary>
        /// <param name="rentalShoppingCart">cart</param>
        /// <param name="clearCart">should we clear the cart</param>
        /// <param name="referenceNumber">Reference number to use or if null, use all</param>
        /// <returns>Reservation details</returns>
        public static IReservationDetails PopulateShoppingCartWithReservationItems(IRentalShoppingCart rentalShoppingCart, string referenceNumber = null, bool clearCart = true)
        {
            IReservationDetails reservationDetails = null;
            decimal updatedPromotionItemTotal = default(decimal);
            decimal currentPromotionItemTotal = default(decimal);
            var promotionalItems = new List<IPromotionItem>();
            var actionCode = RentalShoppingCartItemAction.Rent;

            try
            {
                IRentalShoppingCartService cartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();

                // find the reservation details to build the cart from
                GetAccountReservations().ForEach(y =>
                {
                    // With a null reference number, every account reservation matches and the last
                    // one in the list is used.
                    if (referenceNumber == null || y.ReferenceNumber == referenceNumber)
                    {
                        reservationDetails = y.ReservationDetails;
                    }
                });

                if (reservationDetails != null)
                {
                    // Clearing also drops any current promotion and resets
                    // PickupRecommendationsShown, so ProcessReservation will populate the cart
                    // again later.
                    if (clearCart)
                    {
                        rentalShoppingCart.Clear();
                        PromotionService.Instance.ClearPromotion();
                        rentalShoppingCart.PickupRecommendationsShown = false;
                    }

                    if (rentalShoppingCart != null)
                    {
                        rentalShoppingCart.SetDefaultServiceFee(reservationDetails.DefaultServiceFee);
                    }
                    LogHelper.Instance.Log($"Setting cart default service fee to {reservationDetails.DefaultServiceFee} from reservation.");

                    // if they have reservations with an appliedTitlePromo, the discount is already applied to the total.  We don't have
                    // enough information to create a promotion, so just track the amount for receipt printing.
                    IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();
                    foreach (var reservedTitle in reservationDetails.ReservedTitles)
                    {
                        string barcode = reservedTitle.Barcode;
                        // The product is looked up by title id first. If no product comes back,
                        // the inventory record for the barcode supplies a title id for a second
                        // lookup.
                        ErrorList errors = dataService.GetProduct(reservedTitle.TitleId, false, out IKioskProduct kioskProduct);
                        if (errors == null || errors.Count == 0)
                        {
                            if (kioskProduct == null)
                            {
                                LogHelper.Instance.Log($"Unable to find kiosk product using dataService.GetProductByBarcode( {barcode} )");

                                Inventory inventory = ServiceLocator.Instance.GetService<IInventoryService>()?.GetInventory(barcode);
                                if (inventory != null)
                                {
                                    LogHelper.Instance.Log($"Found product id {inventory.TitleId} for barcode {barcode}");
                                    dataService.GetProduct(inventory.TitleId, true, out kioskProduct);

                                    LogHelper.Instance.Log($"kiosk product for product id {inventory.TitleId} {(kioskProduct == null ? "not " : "")}found");
                                }
                                else
                                {
                                    LogHelper.Instance.Log("Unable to find product id from Inventory Service.");
                                }
                            }

                            if (kioskProduct is ITitleProduct titleProduct)
                            {
                                LogHelper.Instance.Log($"Found titleProduct for barcode {barcode}");
                                // The reserved title is found again by product id. When the same
                                // title id appears twice, the first entry supplies action,
                                // discount and price for both.
                                IReservedTitle reservedItem = reservationDetails.ReservedTitles.FirstOrDefault(x => x.TitleId == titleProduct.ProductId);

                                if (reservedItem != null)
                                {
                                    LogHelper.Instance.Log($"Found reserved title for barcode {barcode}");
                                    IRentalShoppingCartTitleItem item = cartService?.CreateRentalShoppingCartItemFromTitleProduct(titleProduct);
                                    // Reserved items are always one unit. Their status stays
                                    // Unknown until vend results arrive.
                                    item.SourceType = ItemSourceType.Unknown;
                                    item.Barcode = barcode;
                                    item.Action = reservedItem.Action;
                                    item.Quantity = 1;
                                    item.Status = LineItemStatus.Unknown;
                                    item.OfferCode = PersonalizationFunctions.GetLoyaltyOfferCode(item.TitleProduct);
                                    item.TivoQueryId = PersonalizationFunctions.GetTivoQueryId(item.TitleProduct) ??
                                                         PersonalizationFunctions.GetTivoQueryIdFromTransactionEntities(item.TitleProduct);
                                    item.PersonalizationTitleTags = PersonalizationFunctions.GetPersonalizationTitleTags(item.TitleProduct);

                                    // This area handles how we apply any reservation applied discounts (such as title promotions) as
                                    // promotion types
                                    LogHelper.Instance.Log($"Checking discounts for reserved title Id {titleProduct.ProductId}");
                                    // A points discount is redeemed as loyalty points and adds
                                    // nothing to the promotion item list.
                                    if (reservedItem.DiscountType == ReservationDiscountType.Points)
                                    {
                                        item.LoyaltyPointsRecord = new LoyaltyPointsRecord(item)
                                        {
                                            ToBeRedeemed = true,
                                            PointsToRedeem = (int)reservedItem.LoyaltyPoints
                                        };
                                    }
                                    else if (reservedItem.DiscountType == ReservationDiscountType.Addition && reservedItem.Discount != decimal.Zero)
                                    {
                                        promotionalItems.Add(new PromotionItem
                                        {
                                            PromotionAmount = Math.Abs(reservedItem.Discount),
                                            RentalShoppingCartItem = item
                                        });

                                        currentPromotionItemTotal = currentPromotionItemTotal + reservedItem.Discount;
                                        actionCode = reservedItem.Action;
                                    }

                                    LogHelper.Instance.Log($"Getting pricing record for reserved title Id {titleProduct.ProductId}");
                                    // Movies match the pricing record of their own format: DVD,
                                    // BluRay or FourKUhd. Games match only the game record with
                                    // type Unknown. Any other combination leaves pricingRecord
                                    // null, and the item is still added with that null record.
                                    IPricingRecord pricingRecord = reservationDetails.PricingSet?.PriceRecords
                                                                                     .FirstOrDefault(x => (titleProduct.TitleFamily == TitleFamily.Movie &&
                                                                                                          titleProduct.TitleType == TitleType.DVD &&
                                                                                                          x.TitleType == TitleType.DVD &&
                                                                                                          x.TitleFamily == TitleFamily.Movie) ||
                                                                                                          (titleProduct.TitleFamily == TitleFamily.Movie &&
                                                                                                          titleProduct.TitleType == TitleType.BluRay &&
                                                                                                          x.TitleType == TitleType.BluRay &&
                                                                                                          x.TitleFamily == TitleFamily.Movie) ||
                                                                                                          (titleProduct.TitleFamily == TitleFamily.Movie &&
                                                                                                          titleProduct.TitleType == TitleType.FourKUhd &&
                                                                                                          x.TitleType == TitleType.FourKUhd &&
                                                                                                          x.TitleFamily == TitleFamily.Movie) ||
                                                                                                          (titleProduct.TitleFamily == TitleFamily.Game &&
                                                                                                          x.TitleType == TitleType.Unknown &&
                                                                                                          x.TitleFamily == TitleFamily.Game));
                                    if (pricingRecord != null)
                                    {
                                        LogHelper.Instance.Log($"Found pricing record for reserved title Id {titleProduct.ProductId}");
                                        // The reserved price is written on the copy, not on the
                                        // record held in the reservation's pricing set.
                                        pricingRecord = pricingRecord.Clone();

                                        // Rentals get the reserved price as the initial night.
                                        // Every other action gets it as the purchase price.
                                        if (reservedItem.Action == RentalShoppingCartItemAction.Rent)
                                        {
                                            pricingRecord.InitialNight = reservedItem.Price;
                                        }
                                        else
                                        {
                                            pricingRecord.Purchase = reservedItem.Price;
                                        }
                                    }
                                    else
                                    {
                                            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(PopulateShoppingCartWithReservationItems)} - barcode {barcode} couldn't find a pricing record.", LogEntryType.Debug);
                                        }

                                    // Title-marketing discounts are summed here and used further
                                    // down only when no online promotion was applied.
                                    if (reservationDetails.AppliedTitleMarketing && reservedItem.DiscountType == ReservationDiscountType.Addition)
                                    {
                                        updatedPromotionItemTotal += reservedItem.Discount;
                                    }

                                    // only allow for each product to be added once
                                    if (!rentalShoppingCart.HasTitleItem(titleProduct.ProductId))
                                    {
                                        LogHelper.Instance.Log($"Adding reserved product {item.ProductId} to recommendation on pickup cart");
                                        rentalShoppingCart.AddTitleItem(item, pricingRecord);
                                    }
                                }
                                else
                                {
                                    LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(PopulateShoppingCartWithReservationItems)} - reservation title barcode {barcode} couldn't find a product.", LogEntryType.Debug);
                                }
                            }
                            else
                            {
                                LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(PopulateShoppingCartWithReservationItems)} - barcode {barcode} couldn't find a product.", LogEntryType.Debug);
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(PopulateShoppingCartWithReservationItems)} - dataService.GetProductByBarcode returned errors: {errors}", LogEntryType.Debug);
                        }
                    }

                    decimal reservedDiscount = default(decimal);
                    // The online promotion discount takes precedence over the summed
                    // title-marketing discounts.
                    if (reservationDetails.AppliedHiveOnlinePromo)
                    {
                        reservedDiscount = reservationDetails.HiveOnlinePromoDiscount;
                        LogHelper.Instance.Log($"{nameof(ReservationFunctions)}:- applied hive online promo, reserved discount amount: {reservedDiscount}");
                    }
                    else if (reservationDetails.AppliedTitleMarketing)
                    {
                        reservedDiscount = updatedPromotionItemTotal;
                        LogHelper.Instance.Log($"{nameof(ReservationFunctions)}:- applied title marketing promo, reserved discount amount: {reservedDiscount}");
                    }

                    // ensure we're handling strictly positive values
                    reservedDiscount = Math.Abs(reservedDiscount);
                    currentPromotionItemTotal = Math.Abs(currentPromotionItemTotal);

                    // With no positive discount, no promotion is set and the service fee is not
                    // recalculated.
                    if (reservedDiscount > decimal.Zero)
                    {
                        IPromotion promotion = new Brarito.Rental.Services.Promotion.Promotion
                        {
                            Name = reservationDetails.PromoCode,
                            OriginalPrice = reservedDiscount,
                            Price = reservedDiscount,
                            Quantity = 1,
                            Intent = PromotionIntentCode.ForPromotionalItem,
                            OriginalPercent = decimal.Zero,
                            Percent = decimal.Zero,
                            RentQuantity = 0,
                            RentFormat = null,
                            RentInDays = null,
                            GetQuantity = 0,
                            GetFormat = null,
                            GetInDays = null,
                            CampaignTitles = null,
                            ProductTypeId = null,
                            FormatIds = null,
                            PromotionItems = promotionalItems,
                            ActionCode = actionCode == RentalShoppingCartItemAction.Buy ? PromotionActionCode.Purchase : PromotionActionCode.Rental
                        };

                        PromotionService.Instance.SetPromotion(promotion);

                        // The promotion total and the sum of item discounts can differ, for
                        // example 3.00 from the online promotion against 2.00 from the items. Then
                        // the cart's promo code is validated again.
                        if (currentPromotionItemTotal != reservedDiscount)
                        {
                            cartService.CurrentRentalShoppingCart.ValidateAndUpdatePromoCode();
                        }

                        cartService.CurrentRentalShoppingCart.UpdateServiceFee();
                    }
                }
                else
                {
                    LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(PopulateShoppingCartWithReservationItems)} reservationDetails is null.", LogEntryType.Debug);
                }
            }
            catch (Exception exc)
            {
                LogHelper.Instance.Log("Exception building cart from reservation", exc);
            }

            return reservationDetails;
        }

        /// <summary>
        /// Entry point for the start screen to check if we're qualified to upsell them a movie + game
        /// </summary>
        /// <returns>boolean</returns>
        public static bool IsQualifiedForRecommendationOnPickup()
        {
            // The customer qualifies only with exactly one reservation and fewer than 5 barcodes
            // to vend. Every reservation must authorize at pickup, and there must be no gift card,
            // multi-night price, multi-disc vend, loyalty redemption, purchase or zero-touch mode.
            // More than 2 recommendations must be available.
            bool isQualified = false;
            List<IReservation> reservations = ReservationFunctions.GetAccountReservations();
            // This holds the number of reservations, not the number of titles.
            int totalNumberOfReservedTitles = reservations.Count;
            bool hasGiftCard = reservations.Any(x => x.ReservationDetails.IsGiftCard);
            bool hasMnp = reservations.Any(x => x.ReservationDetails.IsMultiNightPrice);
            bool hasMdv = reservations.Any(x => x.ReservationDetails.IsMultiDiscVend);
            bool hasPickupPoints = reservations.Any(x => x.ReservationDetails.IsLoyaltyRedemption);
            bool hasPurchase = reservations.Any(x => x.ReservationDetails.ReservedTitles.Any(w => w.Action == RentalShoppingCartItemAction.Buy));
            bool hasGiftCardSplit = OrchestrationService.IsGiftCard();
            bool hasZeroToucheMode = Session.Instance.IsInZeroTouchMode;
            bool hasAuthAtPickup = reservations.All(x => x.ReservationDetails.AuthorizeAtPickup);
            List<string> barcodes = ReservationFunctions.GetReservedBarcodesToVend(reservations);
            LogHelper.Instance.Log($"{nameof(ReservationFunctions.IsQualifiedForRecommendationOnPickup)}() - " +
                $"num_reservations= {barcodes.Count} " +
                $"num_reserved_titles= {totalNumberOfReservedTitles} " +
                $"is_RAP={hasAuthAtPickup}");
            LogHelper.Instance.Log($"{nameof(ReservationFunctions.IsQualifiedForRecommendationOnPickup)}() part 2 - is_gift_card={hasGiftCardSplit}   " +
                $"is_gc: {hasGiftCard}   " +
                $"is_mnp: {hasMnp}   " +
                $"is_mdv= {hasMdv}");
            LogHelper.Instance.Log($"{nameof(ReservationFunctions.IsQualifiedForRecommendationOnPickup)}() part 3 - is_loyalty_redemption= {hasPickupPoints}  " +
                $"has_purchase= {hasPurchase}  " +
                $"is_zero_touch= {hasZeroToucheMode}");

            // GetRecommendedProductCount is evaluated last, so it only runs when every cheaper
            // condition has passed.
            if (totalNumberOfReservedTitles == 1 &&
                barcodes.Count < 5 &&
                hasAuthAtPickup &&
                !hasGiftCardSplit &&
                !hasZeroToucheMode &&
                !hasGiftCard &&
                !hasMnp &&
                !hasMdv &&
                !hasPickupPoints &&
                !hasPurchase &&
                ReservationFunctions.GetRecommendedProductCount(reservations) > 2)
            {
                isQualified = true;
            }

            LogHelper.Instance.Log($"{nameof(ReservationFunctions.IsQualifiedForRecommendationOnPickup)}() qualifies: {isQualified}");
            return isQualified;
        }

        /// <summary>
        /// Gets the barcodes for the active reservations
        /// </summary>
        /// <param name="reservations">(Optional) If known you can provide a list of reservations you want to check against</param>
        /// <returns>the list of barcodes</returns>
        public static List<string> GetReservedBarcodesToVend(List<IReservation> reservations = null)
        {
            var result = new List<string>();
            if (reservations == null)
            {
                reservations = GetAccountReservations();
            }

            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.GetBarcodesToVend - reservation count: {reservations?.Count ?? 0}");

            if (reservations != null)
            {
                foreach (IReservation tmpReservation in reservations)
                {
                    tmpReservation.ReservationDetails.ReservedTitles.ForEach(x =>
                    {
                        result.Add(x.Barcode);
                        LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.GetBarcodesToVend - Barcode: {x.Barcode}");
                    });
                }
            }

            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.GetBarcodesToVend - barcode count: {result.Count}");
            return result;
        }

        /// <summary>
        /// Retrieves reservation using hashed card IDs from the Token
        /// </summary>
        /// <param name="runExpire">Should the system run the reservation expiration check</param>
        /// <returns>List of IReservation</returns>
        public static List<IReservation> GetAccountReservations(bool runExpire = false)
        {
            var result = new List<IReservation>();

            // Validated reservations in the session take precedence. runExpire is ignored on that
            // path.
            if (Session.Instance.ValidatedReservations == null)
            {
                // if they've logged in and are a real member...
                ITrackData trackData = Session.Instance?.TrackData;
                if (trackData != null && trackData.HasValidData())
                {
                    List<IReservation> allReservations = ServiceLocator.Instance.GetService<IDataService>()?.GetAllReservations();
                    string swipedHashedCardId = trackData.CardHashId;

                    // in some scenarios, the cardid from credentials could be different from the one passed through the track data.
                    string newHashedCardId = trackData.ReservationHashId;
                    result = ReservationFunctions.GetReservationsForHashedCardId(swipedHashedCardId, newHashedCardId, allReservations);

                    if (runExpire)
                    {
                        // Expiring here also removes expired entries from result before it is
                        // returned.
                        ReservationFunctions.ExpireReservations(result);
                    }

                    LogHelper.Instance.Log($"{nameof(ReservationFunctions)}:{nameof(GetAccountReservations)} - found: {result?.Count}");
                }
                else
                {
                    LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(GetAccountReservations)} - track data is not valid");
                }
            }
            else
            {
                // If we have validated reservations already stored in AppData than use those instead.
                result.AddRange(Session.Instance.ValidatedReservations);
                LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.GetAccountReservation - returned {result.Count} validated reservations. ");
            }

            return result;
        }

        /// <summary>
        /// Function that triggers when a reservation is canceled on the server.
        /// This function removes the reservation locally from the kiosk
        /// </summary>
        /// <param name="referenceNumber">reference number of the reservation being canceled.</param>
        /// <returns>cancel result code</returns>
        public static ReservationCancelResult CancelLocalReservation(string referenceNumber)
        {
            ReservationCancelResult result = ReservationCancelResult.ReservationCancelled;
            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}:CancelReservation called for Reference Number: {referenceNumber}");

            // The same lock as CreateReservation, so a cancel cannot interleave with barcode
            // assignment and saving.
            lock (_reservationSyncObject)
            {
                IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();
                var reservationDetailsToDelete = new List<IReservationDetails>();

                IReservation foundReservation = dataService?.GetReservation(referenceNumber);
                if (foundReservation != null)
                {
                    LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.CancelReservation removed reservation for Reference Number {referenceNumber}:");
                    reservationDetailsToDelete.Add(foundReservation.ReservationDetails);
                }

                if (reservationDetailsToDelete.Count == 0)
                {
                    result = ReservationCancelResult.ReservationNotFound;
                    LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.CancelReservation - reservation not found for Reference Number: {referenceNumber}");
                }
                else
                {
                    // The full stored list is passed so the reservation can be found and its
                    // barcodes released.
                    DeleteReservationDetails(reservationDetailsToDelete, dataService?.GetAllReservations());
                }
            }

            return result;
        }

        #region Callback functions for ReservationPickup

        public static void OnPickupValidationFailure()
        {
            // Marks every reservation line as ErrorExceeded after committing the current cart with
            // the failure reason.
            ProcessReservation($"{nameof(ReservationFunctions)}.{nameof(OnPickupValidationFailure)}", LineItemStatus.ErrorExceeded, null, false, true, "Pickup Validation Failure.");
        }

        public static void ReservationPrepositionVendComplete(List<VendResult> vendResultList)
        {
            // Uses vend results per barcode; Vended is the fallback when no result list is given.
            ProcessReservation($"{nameof(ReservationFunctions)}.{nameof(ReservationPrepositionVendComplete)}", LineItemStatus.Vended, vendResultList, true);
        }

        /// <summary>
        /// Reports each account reservation's items to the server grouped by action, deletes the
        /// reservation locally, then resets the status of every disc not ready to vend. A
        /// reservation without titles is skipped and kept.
        /// </summary>
        private static void ProcessReservation(string logHeaderText, LineItemStatus defaultLineItemStatus, List<VendResult> vendResultList = null, bool isFromReservationPrepositionVendComplete = false, bool commitShoppingCart = false, string commitReason = null)
        {
            LogHelper.Instance.Log($"{logHeaderText} Begin");

            IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;

            IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();
            IInventoryService inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();

            var setStatusMap = new Dictionary<string, List<BaseBrokerService.IProductItem>>();
            var barcodesToReset = new List<string>();

            if (commitShoppingCart)
            {
                OrchestrationService.ShoppingCartCommit(rentalShoppingCart?.ShoppingSessionId.ToString(), commitReason, false);
            }
            foreach (IReservation reservation in ReservationFunctions.GetAccountReservations())
            {
                // The map is rebuilt for each reservation, so each pickup call carries only that
                // reservation's items.
                setStatusMap.Clear();

                foreach (var eachReservedTitle in reservation.ReservationDetails.ReservedTitles)
                {
                    Inventory inventory = inventoryService.GetInventory(eachReservedTitle.Barcode);
                    IKioskProduct kioskProduct = null;
                    // A barcode with no inventory record is looked up with title id 0.
                    dataService?.GetProduct(inventory?.TitleId ?? 0, false, out kioskProduct);

                    MDVProduct mdvProduct = kioskProduct as MDVProduct;
                    LineItemStatus status = defaultLineItemStatus;
                    if (vendResultList != null)
                    {
                        // Enum.TryParse sets status to the enum's default when the barcode has no
                        // result or the text does not parse. In that case the method default is
                        // not kept.
                        Enum.TryParse(vendResultList?.FirstOrDefault(x => x.barcode == eachReservedTitle.Barcode)?.status, true, out status);
                    }

                    BaseBrokerService.IProductItem item = new ProductItem
                    {
                        Barcode = eachReservedTitle.Barcode,
                        MultiDisc = mdvProduct != null,
                        Status = status
                    };

                    // Any disc not ReadyToVend is released back to Known at the end. Unknown and
                    // Timeout are reported to the server as Unfulfilled.
                    if (item.Status != LineItemStatus.ReadyToVend)
                    {
                        LogHelper.Instance.Log($"Adding {item.Barcode} to reset barcode list");

                        barcodesToReset.Add(item.Barcode);

                        if (item.Status == LineItemStatus.Unknown || item.Status == LineItemStatus.Timeout)
                        {
                            item.Status = LineItemStatus.Unfulfilled;
                        }
                    }

                    // Items are grouped under the action's name, for example "Rent" or "Buy".
                    string action = eachReservedTitle.Action.ToString();
                    if (!setStatusMap.TryGetValue(action, out List<BaseBrokerService.IProductItem> group))
                    {
                        group = new List<BaseBrokerService.IProductItem>();
                        setStatusMap[action] = group;
                    }

                    group.Add(item);
                }

                LogHelper.Instance.Log($"{logHeaderText} results for reservation {reservation?.ReferenceNumber}");
                foreach (var group in setStatusMap.Keys)
                {
                    LogHelper.Instance.Log($"{logHeaderText} results for group {group}");
                    foreach (BaseBrokerService.IProductItem item in setStatusMap[group])
                    {
                        LogHelper.Instance.Log($"{logHeaderText} group_result  barcode: {item?.Barcode}  multi_disc: {item?.MultiDisc}  status: {item?.Status}");
                    }
                }

                if (setStatusMap.Count == 0)
                {
                    LogHelper.Instance.Log($"Reservation {reservation?.ReferenceNumber} had 0 barcodes, skipping Pickup()/PickupReconcile() call");
                }
                else
                {
                    // parse the refNum at this point since its an operation that we will need in more than 1 conditional statement later
                    long.TryParse(reservation?.ReferenceNumber, out long refNum);
                    IDictionary<string, ReadOnlyCollection<BaseBrokerService.IProductItem>> parsedSetStatusDictionary = new Dictionary<string, ReadOnlyCollection<BaseBrokerService.IProductItem>>();
                    foreach (string action in setStatusMap.Keys)
                    {
                        parsedSetStatusDictionary[action] = new ReadOnlyCollection<BaseBrokerService.IProductItem>(setStatusMap[action]);
                    }

                    // The cart is filled only while pickup recommendations have not been shown, so
                    // a cart built from recommendations is not overwritten.
                    if (rentalShoppingCart != null && !rentalShoppingCart.PickupRecommendationsShown)
                    {
                        LogHelper.Instance.Log($"{logHeaderText}: Calling PopulateShoppingCartWithReservationItems() for ref# {reservation?.ReferenceNumber}");
                        PopulateShoppingCartWithReservationItems(rentalShoppingCart, reservation?.ReferenceNumber, true);
                    }

                    IKioskClientService kioskClientService = ServiceLocator.Instance.GetService<IKioskClientService>();

                    LogHelper.Instance.Log($"{logHeaderText}: Calling KioskClientService.Transaction.ReservationPickup()");
                    kioskClientService.Transaction.ReservationPickup(rentalShoppingCart?.ShoppingSessionId.ToString(),
                        Session.Instance?.PersonalizationSession?.CustomerProfileNumber,
                        reservation.ReservationDetails?.EmailAddress,
                        refNum,
                        parsedSetStatusDictionary, null);

                    LogHelper.Instance.Log($"{logHeaderText}: Removing reservation for reference nuber... {reservation.ReferenceNumber}");
                    // The local reservation is deleted only after the pickup has been reported.
                    ReservationFunctions.DeleteReservation(reservation.ReferenceNumber);
                }
            }

            // Barcodes from all reservations are reset in one call after the loop.
            if (barcodesToReset.Count > 0)
            {
                LogHelper.Instance.Log($"{logHeaderText}: resetting status to Known for {barcodesToReset.Count} discs");
                ReservationFunctions.UpdateBarcodeStatus(barcodesToReset, ReservationFunctions.Constants.Known);
            }

            if (rentalShoppingCart != null)
            {
                OrchestrationService.CloseAnalytics(rentalShoppingCart.ShoppingSessionId, false);
            }

            LogHelper.Instance.Log($"{logHeaderText} COMPLETE");
        }

        /// <summary>
        /// Applies vend results to the cart items, reports the pickup, deletes the reservation,
        /// releases discs not ready to vend, then closes analytics and ends the session. Nothing
        /// happens without both a cart and a matching session.
        /// </summary>
        public static void RecommendationOnPickupPrepositionVendComplete(List<VendResult> vendResultList, string referenceNumber, bool modifiedCart)
        {
            IRentalShoppingCart rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.CurrentRentalShoppingCart;
            if (rentalShoppingCart != null)
            {
                IShoppingSession session = ServiceLocator.Instance.GetService<IShoppingSessionService>()?.GetSession(rentalShoppingCart.ShoppingSessionId.ToString());
                if (session != null)
                {
                    UpdateRentalShoppingCartItemStatuses(vendResultList, rentalShoppingCart);

                    var barcodesToReset = new List<string>();
                    ProcessRentalShoppingCartItems(rentalShoppingCart, barcodesToReset);

                    // The reservations are read before the delete below, so CallMerchantService
                    // can still find this one.
                    List<IReservation> reservations = ReservationFunctions.GetAccountReservations();

                    CallMerchantService(referenceNumber, modifiedCart, rentalShoppingCart, session, reservations);

                    LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.ReservationPrepositionVend: Removing reservations for reference number..." + referenceNumber);
                    ReservationFunctions.DeleteReservation(referenceNumber);

                    if (barcodesToReset.Count > 0)
                    {
                        LogHelper.Instance.Log(
                            $"{nameof(ReservationFunctions)}.ReservationPrepositionVend: resetting status to Known for {barcodesToReset.Count} discs");
                        ReservationFunctions.UpdateBarcodeStatus(barcodesToReset, ReservationFunctions.Constants.Known);
                    }

                    OrchestrationService.CloseShoppingCartAnalytics(rentalShoppingCart.ShoppingSessionId, false);
                    session.End();
                }
                else
                {
                    LogHelper.Instance.Log("Unable find shopping cart session for " + rentalShoppingCart.ShoppingSessionId.ToString());
                }
            }
            else
            {
                LogHelper.Instance.Log($"Unable to update shopping cart item statuses.  Unable to get current rental shopping cart.");
            }
        }
        #endregion

        #region Hybrid RegisterWITHBrokerService functions
        public static void RegisterWithBrokerService()
        {
            // The legacy broker is registered first, then the other broker service, if one is
            // available.
            RegisterWithLegacyBrokerService();
            var reservationConnector = ServiceLocator.Instance.GetService<IReservationService>();
            reservationConnector?.RegisterWithAWSBrokerService();
        }

        private static void RegisterWithLegacyBrokerService()
        {
            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(RegisterWithBrokerService)}");
            var broker = ServiceLocator.Instance.GetService<BaseBrokerService.IReservationServices>();

            // get the store id
            string storeId = ServiceLocator.Instance.GetService<IDataService>()?.GetStore()?.StoreId.ToString();

            // The broker gets regular prices (false), not recommendation-on-pickup prices.
            broker?.Register(storeId, ReservationFunctions.GetpricesForBrokerService(false), CreateReservationCallback, CancelReservationCallback);
        }

        /// <summary>
        /// This is the CreateReservation call back for the BrokerService proxy to complete reservation requests
        /// </summary>
        /// <param name="cardId">Card id</param>
        /// <param name="email">email if user gave one</param>
        /// <param name="referenceNumber">reference number for the transaction</param>
        /// <param name="reserveDate">date the transaction was reserved</param>
        /// <param name="productsToReserve">Product to reserve list</param>
        /// <param name="appliedCredit">Did the customer apply credit to this transaction</param>
        /// <param name="appliedHiveOnlinePromotion">Did the customer apply a hive online promotion</param>
        /// <param name="appliedTitleMarketing">Did the customer apply any title marketing</param>
        /// <param name="customerNumber">Member number if the customer had one</param>
        /// <param name="discountedSubTotal">Subtotal after promotion</param>
        /// <param name="grandTotal">Grand total after promotion</param>
        /// <param name="historyTitleIDs">the titles this customer rented that we should exclude from recommendations</param>
        /// <param name="hiveOnlinePromotionDiscount">Total for Hive Online Discount if they applied one</param>
        /// <param name="isMultiNightPricing">Multi-night pricing for the order</param>
        /// <param name="numberOfCreditsRemaining">the credits remaining for a rental program</param>
        /// <param name="promoCode">The promo code the customer entered.</param>
        /// <param name="subTotal">Before promo code or anything</param>
        /// <param name="tax">Calculated tax amount</param>
        /// <param name="reservationTitles">Titles being reserved</param>
        /// <param name="isGc">is this a giftcard payment</param>
        /// <param name="gcIds">the gc items in the transaction (only one supported to be used in a reservation)</param>
        /// <param name="ccIds">the credit cards used in the transaction</param>
        /// <param name="taxRate">Rate of tax applied to the sales</param>
        /// <param name="zip">the zip code they chose</param>
        /// <param name="isMdv">if this was an mdv order</param>
        /// <param name="isLoyaltyRedemption">if this reservation was placed by pickup point guests</param>
        /// <param name="defaultServiceFee">the default service fee</param>
        /// <param name="actualServiceFee">the actual service fee (price not counted towards subtotal)</param>
        /// <param name="authorizeAtPickup">if broker should authorize at pickup instead of reserve time</param>
        /// <param name="cardHashData">the card hash data of the reservation</param>
        /// <param name="alternateCardHashes">any alternate card hashes of the reservation</param>
        /// <returns>IReservationResult</returns>
        public static BaseBrokerService.IReservationResult CreateReservationCallback(
            string cardId,
            string email,
            long referenceNumber,
            DateTime reserveDate,
            IDictionary<string, List<int>> productsToReserve,
            bool appliedCredit,
            bool appliedHiveOnlinePromotion,
            bool appliedTitleMarketing,
            string customerNumber,
            decimal discountedSubTotal,
            decimal grandTotal,
            List<int> historyTitleIDs,
            decimal hiveOnlinePromotionDiscount,
            bool isMultiNightPricing,
            int numberOfCreditsRemaining,
            string promoCode,
            decimal subTotal,
            decimal tax,
            List<Brarito.Services.KioskBrokerServices.KioskShared.DomainObjects.ReservationTitle3> reservationTitles,
            bool isGc,
            List<string> gcIds,
            List<string> ccIds,
            decimal taxRate,
            string zip,
            bool isMdv,
            bool isLoyaltyRedemption,
            decimal defaultServiceFee,
            decimal actualServiceFee,
            bool authorizeAtPickup,
            Brarito.Services.KioskBrokerServices.KioskShared.DomainObjects.ReservationCardHash cardHashData,
            List<Brarito.Services.KioskBrokerServices.KioskShared.DomainObjects.ReservationCardHash> alternateCardHashes)
        {
            // Copies the broker's arguments into a ReservationRequest and maps the result back
            // into broker types. The numberOfCreditsRemaining and appliedCredit arguments are not
            // copied.
            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(CreateReservationCallback)}: Begin");

            var reservationRequestTitles = new List<ReservationRequestTitle>();
            foreach (var item in reservationTitles)
            {
                var title = new ReservationRequestTitle
                {
                    ItemID = item.ItemID,
                    TitleID = item.TitleID,
                    ReservationType = item.ReservationType,
                    Price = item.Price,
                    Discount = item.Discount,
                    DiscountType = item.DiscountType,
                    DiscountedPrice = item.DiscountedPrice,
                    NumberOfCredits = item.NumberOfCredits,
                    LoyaltyPoints = item.LoyaltyPoints
                };

                reservationRequestTitles.Add(title);
            }

            var hashData = (ReservationRequestCardHash)null;
            if (cardHashData != null)
            {
                hashData = new ReservationRequestCardHash()
                {
                    CardBinHash = cardHashData.CardBinHash,
                    Last4 = cardHashData.Last4
                };
            }

            var altHashData = (List<ReservationRequestCardHash>)null;
            if (alternateCardHashes != null)
            {
                altHashData = new List<ReservationRequestCardHash>();
                foreach (var hash in alternateCardHashes)
                {
                    altHashData.Add(new ReservationRequestCardHash()
                    {
                        CardBinHash = hash.CardBinHash,
                        Last4 = hash.Last4
                    });
                }
            }

            IReservationRequestResult result = ReservationFunctions.CreateReservation(new ReservationRequest
            {
                CardID = cardId,
                Email = email,
                ReferenceNumber = referenceNumber,
                ReserveDate = reserveDate,
                AppliedHiveOnlinePromotion = appliedHiveOnlinePromotion,
                AppliedTitleMarketing = appliedTitleMarketing,
                CustomerNumber = customerNumber,
                DiscountedSubTotal = discountedSubTotal,
                GrandTotal = grandTotal,
                HistoryTitleIDs = historyTitleIDs,
                HiveOnlinePromotionDiscount = hiveOnlinePromotionDiscount,
                IsMnp = isMultiNightPricing,
                PromoCode = promoCode,
                SubTotal = subTotal,
                Tax = tax,
                Titles = reservationRequestTitles,
                IsGc = isGc,
                GcIds = gcIds,
                CcIds = ccIds,
                TaxRate = taxRate,
                Zip = zip,
                IsMdv = isMdv,
                LoyaltyRedemption = isLoyaltyRedemption,
                DefaultServiceFeeAmount = defaultServiceFee,
                ActualServiceFeeAmount = actualServiceFee,
                AuthorizeAtPickup = authorizeAtPickup,
                ReservationCardHash = hashData,
                AlternateCardHashes = altHashData
            });

            var reservationService = ServiceLocator.Instance.GetService<BaseBrokerService.IReservationServices>();
            var brokerResult = reservationService.NewReservationResult();
            // Success is reported only for Complete. Failed, Error and Invalid all count as
            // unsuccessful.
            brokerResult.Success = result.Status == ReservationRequestStatus.Complete;
            brokerResult.ErrorMessage = result.Status == ReservationRequestStatus.Complete ? null : result.ErrorMessage;
            brokerResult.Items = new List<BaseBrokerService.IReservedItem>();

            // Items are returned even on failure, with "empty" as the barcode for products that
            // got none.
            foreach (IReservationRequestResultItem item in result.Items)
            {
                var reservedItem = reservationService.NewReservedItem();
                reservedItem.Barcode = item.Barcode;
                reservedItem.ProductId = item.ProductId;
                brokerResult.Items.Add(reservedItem);
            }

            return brokerResult;
        }

        /// <summary>
        /// Create a reservation from a reservation request.
        /// </summary>
        /// <param name="reservationRequest">The reservation request.</param>
        /// <returns>Reservation Request Result.</returns>
        public static IReservationRequestResult CreateReservation(IReservationRequest reservationRequest)
        {
            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(CreateReservation)}: Begin");
            var result = new ReservationRequestResult();
            // Invalid requests return with status Invalid and never take the lock.
            if (IsValidReservationRequest(reservationRequest, result))
            {
                // Finding free barcodes and marking them Reserved happen under one lock, so two
                // requests cannot claim the same disc.
                lock (_reservationSyncObject)
                {
                    // 1. Gather barcode for each incoming product. Also include a list of those we cannot
                    // find barcodes for.
                    List<string> barcodesAlreadyInPlay = GetBarcodesAlreadyInPlay();
                    List<IBarcodeForProductResult> barcodeForProductResults = GetBarcodesForNewReservation(reservationRequest?.Titles, barcodesAlreadyInPlay);

                    foreach (IBarcodeForProductResult eachBarcodeForProductResult in barcodeForProductResults)
                    {
                        // When the same title id appears more than once, ItemID comes from its
                        // first entry.
                        ReservationRequestTitle title = reservationRequest?.Titles.FirstOrDefault(x => x.TitleID == eachBarcodeForProductResult.ProductId);

                        IReservationRequestResultItem resultItem = new ReservationRequestResultItem
                        {
                            ItemId = title?.ItemID ?? 0,
                            ProductId = (int)eachBarcodeForProductResult.ProductId,
                            Barcode = eachBarcodeForProductResult.BarcodeAssigned ? eachBarcodeForProductResult.Barcode : Constants.Empty
                        };

                        result.Items.Add(resultItem);

                        if (eachBarcodeForProductResult.BarcodeAssigned)
                        {
                            LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(CreateReservation)}: found barcode {resultItem?.Barcode} for product id: {resultItem?.ProductId}");
                        }
                    }

                    // 2. Check to see if we are able to fulfill the reservation request.
                    if (barcodeForProductResults.Count > 0 && barcodeForProductResults.All(x => x.BarcodeAssigned))
                    {
                        LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(CreateReservation)}: Creating reservation...");
                        // 2a. Update each product's barcode to be reserved until the reservation is picked up.
                        ReservationFunctions.UpdateBarcodeStatus(barcodeForProductResults.Select(x => x.Barcode).ToList(), ReservationFunctions.Constants.Reserved);

                        // 2b. Create a reservation and save it into the DB.
                        result.Status = CreateAndSaveNewReservation(reservationRequest, barcodeForProductResults) ? ReservationRequestStatus.Complete : ReservationRequestStatus.Error;

                        if (OrchestrationService.IsRentalSessionActive() && ApplicationState.Instance.NeedToReloadCarousel)
                        {
                            StartViewController.ReloadCarousel(true);
                        }
                    }
                    else
                    {
                        // 2c. Could not satisfy reservation because we don't have the inventory.
                        LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(CreateReservation)}: Could not satisfy reservation request; unable to reserve requested inventory.");
                        // The error message lists the product ids that got no barcode, for example
                        // "Title(s) unavailable: 101, 202".
                        string titleListString = string.Join(", ", barcodeForProductResults.Where(x => x.BarcodeAssigned == false).Select(y => y.ProductId).ToList());
                        result.ErrorMessage = $"Title(s) unavailable: {titleListString}";
                        result.Status = ReservationRequestStatus.Failed;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Check to see if the reservation request has all the minimum information we need to create a reservation
        /// </summary>
        /// <param name="reservationRequest">reservation request</param>
        /// <param name="reservationRequestResult">reservation result</param>
        /// <returns>true/false</returns>
        private static bool IsValidReservationRequest(IReservationRequest reservationRequest, ReservationRequestResult reservationRequestResult)
        {
            // Checks run in order and only the first failure's message is kept. A null request,
            // reference number 0, missing titles, any title of type None, or neither a card id nor
            // both card hash parts all set status Invalid.
            bool valid = false;
            if (reservationRequest == null)
            {
                reservationRequestResult.ErrorMessage = "Reservation Request required.";
            }
            else if (reservationRequest.ReferenceNumber == 0)
            {
                reservationRequestResult.ErrorMessage = "ReferenceNumber must not be 0.";
            }
            else if (reservationRequest.Titles == null || reservationRequest.Titles.Count == 0)
            {
                reservationRequestResult.ErrorMessage = "Titles are required.";
            }
            else
            {
                // 0 means uninitialized value, so not really valid.
                if (reservationRequest.Titles?.Any(x => x.ReservationType == ReservationTitleType.None) == true)
                {
                    reservationRequestResult.ErrorMessage = $"Title type must not be {ReservationTitleType.None}.";
                }
                else
                {
                    // Either a card id or both CardBinHash and Last4 are required.
                    if (string.IsNullOrEmpty(reservationRequest.CardID))
                    {
                        if (string.IsNullOrEmpty(reservationRequest?.ReservationCardHash?.CardBinHash) ||
                            string.IsNullOrEmpty(reservationRequest?.ReservationCardHash?.Last4))
                        {
                            reservationRequestResult.ErrorMessage = "CardID or ReservationCardHash (CardBinHash & Last4) must have a value";
                        }
                        else
                        {
                            valid = true;
                        }
                    }
                    else
                    {
                        valid = true;
                    }
                }
            }

            if (!valid)
            {
                reservationRequestResult.Status = ReservationRequestStatus.Invalid;
            }

            return valid;
        }
        #endregion

        /// <summary>
        /// This is going to go fetch the barcodes for the incoming products from the proxy.
        /// </summary>
        /// <param name="reservationTitles">Product ID, Title type Collection, Id Collection.</param>
        /// <param name="barcodesAlreadyInPlay">Barcodes that are already in play.</param>
        /// <returns>List of all the products with their barcode retrieved represented by <see cref="IBarcodeForProductResult"/>.</returns>
        #region GetBarcodesForNewReservation

        private static List<IBarcodeForProductResult> GetBarcodesForNewReservation(List<ReservationRequestTitle> reservationTitles, List<string> barcodesAlreadyInPlay)
        {
            // Search for barcodes for reservation items and return results.
            var items = new List<ISearchBarcodeForProduct>();

            if (reservationTitles != null)
            {
                foreach (ReservationRequestTitle eachTitle in reservationTitles)
                {
                    RentalShoppingCartItemAction action = RentalShoppingCartItemAction.Rent;
                    // TryParse overwrites action with the enum default when the text does not
                    // parse, so the Rent initializer holds only when parsing succeeds.
                    Enum.TryParse(eachTitle.ReservationType.ToString(), true, out action);
                    items.Add(new SearchBarcodeForProduct
                    {
                        ProductId = eachTitle.TitleID,
                        Action = action
                    });
                }
            }

            return ServiceLocator.Instance.GetService<IDataService>()?.GetBarcodesForProducts(items, barcodesAlreadyInPlay);
        }
        #endregion GetBarcodesForNewReservation

        /// <summary>
        /// This will return all the products already in play & their bardcode
        /// </summary>
        /// <returns>List of barcodes</returns>
        #region getBarcodesAlreadyInPlay
        private static List<string> GetBarcodesAlreadyInPlay()
        {
            // The barcodes the cart is about to vend, plus any multi-disc members, form the base
            // of the exclusion list.
            IRentalShoppingCartService rentalShoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            IRentalShoppingCart rentalShoppingCart = rentalShoppingCartService?.CurrentRentalShoppingCart;
            List<string> rentalShoppingCartBarcodes = rentalShoppingCartService?.AssignBarcodesToVend(rentalShoppingCart);

            AddBarcodesForMDVProducts(rentalShoppingCart, rentalShoppingCartBarcodes);

            var userVisibleProducts = new List<long>();
            // Get the screen that is currently being displayed to the user.
            string currentView = ServiceLocator.Instance.GetService<IViewService>()?.Peek();
            // Which on-screen products are protected depends on the view name: the start view's
            // center carousel product during an active session, every browse product shown, or the
            // selected product on the detail view. Other views add nothing.
            switch (currentView)
            {
                case "start_view":
                    {
                        if (OrchestrationService.IsRentalSessionActive())
                        {
                            // the user's browse center carousel product
                            AddTitleProductToUserVisibleProducts(userVisibleProducts, Session.Instance?.BrowseState?.CenterCarouselProduct);
                        }
                        break;
                    }
                case "browse_view":
                case "recommendation_on_pickup_view":
                case "upsell_view":
                    {
                        // The rental shopping cart may have zero items in it, but the products we present to the user may not be empty.
                        if (Session.Instance.BrowseState.BrowseProductsShown != null)
                        {
                            foreach (IKioskProduct browseProductShown in Session.Instance.BrowseState.BrowseProductsShown)
                            {
                                AddTitleProductToUserVisibleProducts(userVisibleProducts, browseProductShown);
                            }
                        }
                        break;
                    }
                case "product_detail_view":
                    {
                        AddTitleProductToUserVisibleProducts(userVisibleProducts, Session.Instance.BrowseState.BrowseSelectionSelectedProduct);
                        break;
                    }
            }

            // Cart barcodes are excluded from this search, so each on-screen product is given a
            // different disc.
            List<string> userVisibleBarcodes = GetUserVisibleBarcodes(userVisibleProducts, rentalShoppingCartBarcodes);

            var barcodesAlreadyInPlay = new List<string>();
            barcodesAlreadyInPlay.AddRange(rentalShoppingCartBarcodes);
            barcodesAlreadyInPlay.AddRange(userVisibleBarcodes);

            return barcodesAlreadyInPlay;
        }
        #endregion getBarcodesAlreadyInPlay


        #region CreateAndSaveNewReservation
        /// <summary>
        /// Create and save a new reservation from the given inputs.
        /// </summary>
        /// <param name="reservationRequest">Incoming reservation request.</param>
        /// <param name="barcodeForProductResults">List of products with their corresponding barcodes.</param>
        private static bool CreateAndSaveNewReservation(IReservationRequest reservationRequest, List<IBarcodeForProductResult> barcodeForProductResults)
        {
            if (reservationRequest == null || barcodeForProductResults == null)
            {
                return false;
            }

            List<IReservation> reservations = ReservationFunctions.GetAllReservations();
            IReservation reservation = null;

            var cardId = reservationRequest.CardID;
            // When both card hash parts are present, the built hash replaces CardID as the stored
            // card id.
            var useNewCardHash = reservationRequest?.ReservationCardHash?.CardBinHash != null &&
                                 reservationRequest?.ReservationCardHash?.Last4 != null;

            if (useNewCardHash)
            {
                cardId = CreateCardHash(reservationRequest.ReservationCardHash);
            }

            // Try to re-use the existing reservation if possible.
            reservation = reservations.FirstOrDefault(x => x.ReferenceNumber == reservationRequest.ReferenceNumber.ToString());
            bool isNewReservation = reservation == null;
            if (isNewReservation)
            {
                reservation = new Reservation
                {
                    HashedCardId = cardId,
                    Id = Guid.NewGuid(),
                    ReferenceNumber = reservationRequest.ReferenceNumber.ToString()
                };
            }

            IReservationDetails newReservationDetails = new ReservationDetails
            {
                ReferenceNumber = reservationRequest.ReferenceNumber.ToString(),
                ActualServiceFee = reservationRequest.ActualServiceFeeAmount,
                AppliedHiveOnlinePromo = reservationRequest.AppliedHiveOnlinePromotion,
                AppliedTitleMarketing = reservationRequest.AppliedTitleMarketing,
                AuthorizeAtPickup = reservationRequest.AuthorizeAtPickup,
                CustomerNumber = reservationRequest.CustomerNumber,
                DefaultServiceFee = reservationRequest.DefaultServiceFeeAmount,
                DiscountedSubTotal = reservationRequest.DiscountedSubTotal,
                EmailAddress = reservationRequest.Email,
                GrandTotal = reservationRequest.GrandTotal,
                HiveOnlinePromoDiscount = reservationRequest.HiveOnlinePromotionDiscount,
                IsGiftCard = reservationRequest.IsGc,
                IsLoyaltyRedemption = reservationRequest.LoyaltyRedemption,
                IsMultiDiscVend = reservationRequest.IsMdv,
                IsMultiNightPrice = reservationRequest.IsMnp,
                PromoCode = reservationRequest.PromoCode,
                ReservationVersion = 3,
                SubTotal = reservationRequest.SubTotal,
                Tax = reservationRequest.Tax,
                TaxRate = reservationRequest.TaxRate,
                TransactionDate = reservationRequest.ReserveDate,
                ZipCode = reservationRequest.Zip,
                PricingSet = ReservationFunctions.GetPriceSetForBrokerService(true)
            };

            if (useNewCardHash && reservationRequest.AlternateCardHashes != null)
            {
                foreach (var hash in reservationRequest.AlternateCardHashes)
                {
                    // Alternate card hashes are added to CreditCardIds, where the swipe lookup
                    // can match them.
                    newReservationDetails.CreditCardIds.Add(CreateCardHash(hash));
                }
            }

            if (reservationRequest.CcIds != null)
            {
                newReservationDetails.CreditCardIds.AddRange(reservationRequest.CcIds);
            }

            if (reservationRequest.GcIds != null)
            {
                newReservationDetails.GiftCardIds.AddRange(reservationRequest.GcIds);
            }

            if (reservationRequest.HistoryTitleIDs != null)
            {
                newReservationDetails.HistoryTitleIds.AddRange(reservationRequest.HistoryTitleIDs);
            }

            if (reservationRequest.Titles != null)
            {
                foreach (ReservationRequestTitle eachReservationTitle in reservationRequest.Titles)
                {
                    RentalShoppingCartItemAction action = RentalShoppingCartItemAction.Rent;
                    Enum.TryParse(eachReservationTitle.ReservationType.ToString(), true, out action);
                    // A title is matched to its barcode by product id and action. Titles with no
                    // match are left out of the reservation.
                    IBarcodeForProductResult barcodeForProductResult = barcodeForProductResults.FirstOrDefault(x => x.ProductId == eachReservationTitle.TitleID && x.Action == action);
                    if (barcodeForProductResult != null)
                    {
                        IReservedTitle reservedTitle = new ReservedTitle
                        {
                            TitleId = eachReservationTitle.TitleID,
                            Action = action,
                            Barcode = barcodeForProductResult.Barcode,
                            Discount = eachReservationTitle.Discount,
                            DiscountedPrice = eachReservationTitle.DiscountedPrice,
                            DiscountType = eachReservationTitle.DiscountType,
                            LoyaltyPoints = eachReservationTitle.LoyaltyPoints,
                            Price = eachReservationTitle.Price
                        };

                        newReservationDetails.ReservedTitles.Add(reservedTitle);
                    }
                }
            }

            reservation.ReservationDetails = newReservationDetails;

            LogTheNewlyCreatedReservation(reservation, isNewReservation, newReservationDetails);

            // The return value reflects the save only.
            return ReservationFunctions.UpdateReservation(reservation);
        }

        private static string CreateCardHash(ReservationRequestCardHash cardHashData)
        {
            var last4 = CardHelper.GenerateHash(cardHashData.Last4);
            // Example: a CardBinHash of "AB12" and a hashed Last4 of "X9" give "AB12X9".
            var hash = cardHashData.CardBinHash + last4;
            return hash;
        }

        private static void LogTheNewlyCreatedReservation(IReservation reservation, bool isNewReservation, IReservationDetails newReservationDetails)
        {
            var reservationAction = isNewReservation ? "Adding" : "Updating";
            var stringBuilder = new StringBuilder();
            stringBuilder.Append($"{reservationAction} reservation: id: {reservation.Id}, " +
                $" card id: ...{ObfuscateHashedCardId(reservation.HashedCardId)}, " +
                $" Reference Number: {newReservationDetails.ReferenceNumber}, ");

            stringBuilder.Append($"Transation date: {newReservationDetails.TransactionDate}, " +
                $" Actual Service Fee: {newReservationDetails.ActualServiceFee},  ");

            stringBuilder.Append($"Applied Hive Online Promo: {newReservationDetails.AppliedHiveOnlinePromo}, " +
                $" Applied Title Marketing: {newReservationDetails.AppliedTitleMarketing},  ");

            stringBuilder.Append($"Authorize At Pickup: {newReservationDetails.AuthorizeAtPickup}, " +
                $" Customer Number: {newReservationDetails.CustomerNumber},  ");

            stringBuilder.Append($"Default Service Fee: {newReservationDetails.DefaultServiceFee}, " +
                $" Hive Online Promo Discount: {newReservationDetails.HiveOnlinePromoDiscount},  ");

            stringBuilder.Append($"Is Gift Card: {newReservationDetails.IsGiftCard}, " +
                $" Is Loyalty Redemption: {newReservationDetails.IsLoyaltyRedemption},  ");

            stringBuilder.Append($"Is Multi Disc Vend: {newReservationDetails.IsMultiDiscVend}, " +
                $" Is Multi Night Price: {newReservationDetails.IsMultiNightPrice},  ");

            stringBuilder.Append($"Reservation Version: {newReservationDetails.ReservationVersion}, " +
                $" Promo Code: {newReservationDetails.PromoCode},  ");

            stringBuilder.Append($"Tax Rate: {newReservationDetails.TaxRate}, " +
                $" Tax: {newReservationDetails.Tax},  ");

            stringBuilder.Append($"Sub Total: {newReservationDetails.SubTotal}, " +
                $" Discounted Sub Total: {newReservationDetails.DiscountedSubTotal},  ");

            stringBuilder.Append($"Grand Total: {newReservationDetails.GrandTotal}");
            LogHelper.Instance.Log(stringBuilder.ToString());

            foreach (IReservedTitle reservedTitle in newReservationDetails.ReservedTitles)
            {
                LogHelper.Instance.Log($"Reserved title {newReservationDetails.ReservedTitles.IndexOf(reservedTitle) + 1}: Barcode: {reservedTitle.Barcode}," +
                    $" Product Id: {reservedTitle.TitleId}, Action: {reservedTitle.Action}, Price: {reservedTitle.Price}, Discount: {reservedTitle.Discount}," +
                    $" Discount Type: {reservedTitle.DiscountType}, Discounted Price: {reservedTitle.DiscountedPrice}, Loyalty Points: {reservedTitle.LoyaltyPoints}");
            }
        }
        #endregion CreateAndSaveNewReservation

        /// <summary>
        /// This will take the incoming List<long> of product ids and return all the barcodes assigned to that product id that is
        /// going to made visible to the user.
        /// </summary>
        /// <param name="userVisibleProducts">List of product ids incoming.</param>
        /// <param name="excludeBarcodes">This barcodes to exclude from the search.</param>
        /// <returns>List of barcodes corresponding to the products incoming.</returns>
        #region GetUserVisibleBarcodes
        private static List<string> GetUserVisibleBarcodes(List<long> userVisibleProducts, List<string> excludeBarcodes)
        {
            // Each product is searched as a rental, excluding the given barcodes. Only assigned
            // barcodes are returned.
            var userVisibleBarcodes = new List<string>();

            if (userVisibleProducts != null)
            {
                IDataService ds = ServiceLocator.Instance.GetService<IDataService>();
                var barcodesToSearch = new List<ISearchBarcodeForProduct>();

                foreach (long productIdForSearch in userVisibleProducts)
                {
                    barcodesToSearch.Add(new SearchBarcodeForProduct
                    {
                        ProductId = productIdForSearch,
                        Action = RentalShoppingCartItemAction.Rent
                    });
                }

                foreach (IBarcodeForProductResult barcodeForProductResult in ds?.GetBarcodesForProducts(barcodesToSearch, excludeBarcodes))
                {
                    if (barcodeForProductResult.BarcodeAssigned)
                    {
                        userVisibleBarcodes.Add(barcodeForProductResult.Barcode);
                    }
                }
            }

            return userVisibleBarcodes;
        }
        #endregion GetUserVisibleBarcodes

        /// <summary>
        /// Convienvient method to add the product from the browse view being displayed..
        /// </summary>
        /// <param name="userVisibleProducts">List to add the browse view products to..</param>
        /// <param name="kioskProduct">Product to add..</param>
        #region AddTitleProductToUserVisibleProducts
        private static void AddTitleProductToUserVisibleProducts(List<long> userVisibleProducts, IKioskProduct kioskProduct)
        {
            // Rollups contribute all their products, multi-disc products their member titles, and
            // plain titles themselves.
            if (kioskProduct is ITitleRollupProduct titleRollupProduct &&
                titleRollupProduct.KioskProducts != null)
            {
                foreach (ITitleProduct titleProduct in titleRollupProduct.KioskProducts)
                {
                    userVisibleProducts.Add(titleProduct.ProductId);
                }
            }
            else if (kioskProduct is MDVProduct mdvProduct)
            {
                foreach (ITitleProduct titleProduct in mdvProduct.TitleProducts)
                {
                    userVisibleProducts.Add(titleProduct.ProductId);
                }
            }
            else if (kioskProduct is ITitleProduct titleProduct)
            {
                userVisibleProducts.Add(titleProduct.ProductId);
            }
        }
        #endregion AddTitleProductToUserVisibleProducts

        /// <summary>
        /// This method is a convienvient way to discover the MDV and get the barcodes associated with the MDV products.
        /// </summary>
        /// <param name="rentalShoppingCart">given rental shopping cart.</param>
        /// <param name="rentalShoppingCartBarcodes">Reference to the barcodes found so far.</param>
        #region AddBarcodesForMDVProducts
        private static void AddBarcodesForMDVProducts(IRentalShoppingCart rentalShoppingCart, List<string> rentalShoppingCartBarcodes)
        {
            if (rentalShoppingCart != null)
            {
                // And then look for any mdv products in there. Not as simple unfortunately.
                var titleProductToSearchFor = new List<long>();
                foreach (IRentalShoppingCartTitleItem eachRentalShoppingCartItem in rentalShoppingCart.TitleItems)
                {
                    if (eachRentalShoppingCartItem.MultiDisc)
                    {
                        if (eachRentalShoppingCartItem.TitleProduct is MDVProduct mdvProduct && mdvProduct.TitleProducts != null)
                        {
                            foreach (ITitleProduct mdvsTitleProduct in mdvProduct.TitleProducts)
                            {
                                // Members already in the cart as their own lines are skipped,
                                // since their barcodes are already in the list.
                                if (!rentalShoppingCart.HasTitleItem(mdvsTitleProduct.ProductId))
                                {
                                    titleProductToSearchFor.Add(mdvsTitleProduct.ProductId);
                                }
                            }
                        }
                    }
                }

                if (titleProductToSearchFor.Count > 0)
                {
                    var barcodesToSearch = new List<ISearchBarcodeForProduct>();
                    foreach (long productIdForSearch in titleProductToSearchFor)
                    {
                        barcodesToSearch.Add(new SearchBarcodeForProduct
                        {
                            ProductId = productIdForSearch,
                            Action = RentalShoppingCartItemAction.Rent
                        });
                    }

                    // The list's current barcodes are excluded, and new barcodes are appended to
                    // the caller's list.
                    List<IBarcodeForProductResult> barcodeForProductResults = ServiceLocator.Instance.GetService<IDataService>()?.GetBarcodesForProducts(barcodesToSearch, rentalShoppingCartBarcodes);

                    if (barcodeForProductResults != null)
                    {
                        foreach (IBarcodeForProductResult eachBarcodeForProductResult in barcodeForProductResults.Where(x => x.BarcodeAssigned))
                        {
                            rentalShoppingCartBarcodes.Add(eachBarcodeForProductResult.Barcode);
                        }
                    }
                }
            }
        }
        #endregion AddBarcodesForMDVProducts

        /// <summary>
        /// This is the cancelreservation call back for the BrokerService proxy to complete reservation requests
        /// </summary>
        /// <param name="referenceNumber">the reference number of the reservation to cancel</param>
        /// <param name="cancelOnServer">if the reservation should be removed from the server as well.</param>
        /// <returns>the cancel reservation result</returns>
        private static BaseBrokerService.ILocalCancelReservationResult CancelReservationCallback(long referenceNumber, bool cancelOnServer = true)
        {
            ReservationCancelResult result = ReservationCancelResult.Error;
            // Server cancellation is attempted first. The local reservation is then removed either
            // way.
            if (cancelOnServer)
            {
                result = ReservationFunctions.CancelLocalAndServerReservation(referenceNumber.ToString());
            }
            else
            {
                result = ReservationFunctions.CancelLocalReservation(referenceNumber.ToString());
            }

            var reservationService = ServiceLocator.Instance.GetService<BaseBrokerService.IReservationServices>();
            BaseBrokerService.ILocalCancelReservationResult ret = reservationService.NewCancelReservationResult();
            // Only ReservationCancelled counts as success, so ReservationNotFound is reported as a
            // failure.
            ret.Success = result == ReservationCancelResult.ReservationCancelled;
            return ret;
        }

        /// <summary>
        /// Cancel the reservation on our kiosk and mark the transaction on the kiosk as void & reverse any loyalty
        /// </summary>
        /// <param name="referenceNumber">reference number</param>
        /// <returns>the result of the call</returns>
        public static ReservationCancelResult CancelLocalAndServerReservation(string referenceNumber)
        {
            var storeId = ServiceLocator.Instance.GetService<IDataService>()?.GetStore()?.StoreId.ToString();
            var imsService = ServiceLocator.Instance.GetService<BaseBrokerService.IReservationServices>();
            if (long.TryParse(referenceNumber, out long result))
            {
                // A non-numeric reference number skips the server call but is still cancelled
                // locally.
                ServiceLocator.Instance.GetService<IKioskClientService>().Transaction.CancelReservation(storeId, result, null, null);
            }
            else
            {
                LogHelper.Instance.Log($"Error in ReservationFunctions.CancelLocalAndServerReservation. Unable to parse reference number to long: {referenceNumber}");
            }

            return CancelLocalReservation(referenceNumber);
        }

        /// <summary>
        /// This call back is registered with the reservations broker service to provide the business rules that define how much each
        /// title type will cost for each day of rental or for rent/purchase.
        /// </summary>
        /// <returns>A list of pricing information to assist in charging customers.</returns>
        public static IDictionary<string, IDictionary<string, IDictionary<string, decimal>>> GetpricesForBrokerService(bool isForRecommendationOnPickup)
        {
            IDictionary<string, IDictionary<string, IDictionary<string, decimal>>> titleTypeToTitleFamilyToPricingRecordMap = new Dictionary<string, IDictionary<string, IDictionary<string, decimal>>>
            {
                { "Movie", new Dictionary<string, IDictionary<string, decimal>>() },
                { "Game", new Dictionary<string, IDictionary<string, decimal>>() }
            };

            IPricingSet pricingSet = ReservationFunctions.GetPriceSetForBrokerService(isForRecommendationOnPickup);
            // Only the DVD movie record includes a purchase price.
            IDictionary<string, decimal> movieStandardDefinitionPricingRecord = CreatePricingRecordDictionary(pricingSet.PriceRecords.FirstOrDefault(x => x.TitleFamily == TitleFamily.Movie &&
                                                                                                                                                         x.TitleType == TitleType.DVD), true);
            IDictionary<string, decimal> bluRayPricingRecord = CreatePricingRecordDictionary(pricingSet.PriceRecords.FirstOrDefault(x => x.TitleFamily == TitleFamily.Movie &&
                                                                                                                                          x.TitleType == TitleType.BluRay));
            IDictionary<string, decimal> _4KUhdPricingRecord = CreatePricingRecordDictionary(pricingSet.PriceRecords.FirstOrDefault(x => x.TitleFamily == TitleFamily.Movie &&
                                                                                                                                          x.TitleType == TitleType.FourKUhd));
            IDictionary<string, decimal> gameProductTypePricingRecord = CreatePricingRecordDictionary(pricingSet.PriceRecords.FirstOrDefault(x => x.TitleFamily == TitleFamily.Game &&
                                                                                                                                                  x.TitleType == TitleType.Unknown));

            // The shape is family, then type key, then field name. Example:
            // ["Movie"]["BluRay"]["initial_night"].
            titleTypeToTitleFamilyToPricingRecordMap["Movie"]["default"] = movieStandardDefinitionPricingRecord;
            titleTypeToTitleFamilyToPricingRecordMap["Movie"]["BluRay"] = bluRayPricingRecord;
            titleTypeToTitleFamilyToPricingRecordMap["Movie"]["_4kuhd"] = _4KUhdPricingRecord;
            titleTypeToTitleFamilyToPricingRecordMap["Game"]["default"] = gameProductTypePricingRecord;

            return titleTypeToTitleFamilyToPricingRecordMap;
        }

        /// <summary>
        /// Create a new Pricing Record object based on a the price set of a title type.
        /// </summary>
        /// <param name="isForRecommendationOnPickup">If this is for recommendation on pickup.</param>
        /// <returns>PricingSet for title types.</returns>
        private static IPricingSet GetPriceSetForBrokerService(bool isForRecommendationOnPickup)
        {
            IPricingService pricingService = ServiceLocator.Instance.GetService<IPricingService>();
            IPricingSet pricingSet = new PricingSet
            {
                PriceSetId = "1"
            };

            pricingSet.PriceRecords.Add(pricingService.GetProductTypePricingRecord(TitleFamily.Movie, TitleType.DVD, isForRecommendationOnPickup));
            pricingSet.PriceRecords.Add(pricingService.GetProductTypePricingRecord(TitleFamily.Movie, TitleType.BluRay, isForRecommendationOnPickup));
            pricingSet.PriceRecords.Add(pricingService.GetProductTypePricingRecord(TitleFamily.Movie, TitleType.FourKUhd, isForRecommendationOnPickup));
            pricingSet.PriceRecords.Add(pricingService.GetProductTypePricingRecord(TitleFamily.Game, TitleType.Unknown, isForRecommendationOnPickup));
            return pricingSet;
        }

        /// <summary>
        /// Convert an IPricingRecord to a dictionary to pass to the broker service.
        /// </summary>
        /// <param name="pricingRecord">Pricing record to convert.</param>
        /// <param name="includePurchasePrice">If this is a movie or game one for instance.</param>
        /// <returns>Dictionary of strings to decimals.</returns>
        private static IDictionary<string, decimal> CreatePricingRecordDictionary(IPricingRecord pricingRecord, bool includePurchasePrice = false)
        {
            IDictionary<string, decimal> pricingRecordDictionary = new Dictionary<string, decimal>
            {
                { "initial_night", pricingRecord.InitialNight },
                { "extra_night", pricingRecord.ExtraNight },
                { "non_return", pricingRecord.NonReturn },
                { "non_return_days", pricingRecord.NonReturnDays },
                { "expiration_price", pricingRecord.ExpirationPrice },
                { "pricesetid", pricingRecord.PriceSetId.GetValueOrDefault(1) }
            };

            if (includePurchasePrice)
            {
                pricingRecordDictionary["purchase_price"] = pricingRecord.Purchase;
            }

            return pricingRecordDictionary;
        }

        /// <summary>
        /// Helper function to call the merchant service
        /// </summary>
        /// <param name="referenceNumber">Reference number to perform the modresvpickup on</param>
        /// <param name="modifiedCart">If true, than we modified the cart due to promo code processing rules.</param>
        /// <param name="rentalShoppingCart"></param>
        /// <param name="session"></param>
        /// <param name="reservations"></param>
        private static void CallMerchantService(string referenceNumber, bool modifiedCart, IRentalShoppingCart rentalShoppingCart, IShoppingSession session, List<IReservation> reservations)
        {
            // Nothing is reported unless the shopping session is Complete.
            if (session.Status == ShoppingSessionStatus.Complete)
            {
                long.TryParse(referenceNumber, out long referenceNum);

                // Determine which service to contact (merchant vs transaction)
                IReservation foundReservation = reservations.FirstOrDefault(r => r.ReferenceNumber == referenceNumber);

                // Authorize-at-pickup reservations are reported with an empty item map.
                if (IsAuthorizeAtPickup(referenceNumber, reservations))
                {
                    IKioskClientService kioskClientService = ServiceLocator.Instance.GetService<IKioskClientService>();

                    LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.ReservationPrepositionVend: Calling KioskClientService.Transaction.ReservationPickup()");
                    kioskClientService.Transaction.ReservationPickup(rentalShoppingCart.ShoppingSessionId.ToString(),
                        Session.Instance?.PersonalizationSession?.CustomerProfileNumber,
                        foundReservation?.ReservationDetails?.EmailAddress,
                        referenceNum,
                        new Dictionary<string, ReadOnlyCollection<BaseBrokerService.IProductItem>>(), null); // no item since no products were vended by kiosk
                }
                else
                {
                    // MOD_RESV_PICKUP
                    LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.ReservationPrepositionVend: Calling MerchantServices.ModResvPickup()");

                    if (Session.Instance?.UserInfo?.Email != null)
                    {
                        session.ShoppingCart.SetEmail(Session.Instance?.UserInfo?.Email);
                    }
                    LogHelper.Instance.Log($"Error: ModResvPickup not supported by TransactionService");
                    OrchestrationService.ShoppingCartEndSession(rentalShoppingCart.ShoppingSessionId.ToString());
                    LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.ReservationPrepositionVend: Calling MerchantServices.ModResvPickup() complete");
                }
            }
        }

        /// <summary>
        /// Process the barcodes in the rental shopping cart against the items we have on the server.  Build up a list of
        /// barcodes we're going to reset to known at the end.
        /// </summary>
        /// <param name="rentalShoppingCart"></param>
        /// <param name="barcodesToReset"></param>
        private static void ProcessRentalShoppingCartItems(IRentalShoppingCart rentalShoppingCart, List<string> barcodesToReset)
        {
            foreach (IRentalShoppingCartTitleItem rentalShoppingCartItem in rentalShoppingCart.TitleItems)
            {
                LogHelper.Instance.Log($"> local cart item: {rentalShoppingCartItem.Barcode}");

                // Unknown and Timeout become Unfulfilled before the reset check, so those discs
                // are released as well.
                if (rentalShoppingCartItem.Status == LineItemStatus.Unknown || rentalShoppingCartItem.Status == LineItemStatus.Timeout)
                {
                    LogHelper.Instance.Log($"Item not fullfilled: {rentalShoppingCartItem.Barcode}");

                    rentalShoppingCartItem.Status = LineItemStatus.Unfulfilled;
                }

                if (rentalShoppingCartItem.Status != LineItemStatus.ReadyToVend)
                {
                    LogHelper.Instance.Log($"> Adding {rentalShoppingCartItem.Barcode} to reset barcode list");
                    barcodesToReset.Add(rentalShoppingCartItem.Barcode);
                }

                LogHelper.Instance.Log($"Session update Line Item: {rentalShoppingCartItem.Barcode} for {rentalShoppingCartItem.Action} Price:" +
                $" {rentalShoppingCartItem.Price} {rentalShoppingCartItem.TitleFamily} - {rentalShoppingCartItem.TitleType} source type: {rentalShoppingCartItem.SourceType}");
            }
        }

        /// <summary>
        /// Update each rental shopping cart item's status to a value received from the incoming vend response (vendResultsList).
        /// The statuses in each vendResult will either be "ready_to_vend" or "vend_failed".
        /// </summary>
        /// <param name="vendResultList">The list of vend results.</param>
        /// <param name="rentalShoppingCart">The rental shopping cart that we added the vend results to earlier.</param>
        private static void UpdateRentalShoppingCartItemStatuses(List<VendResult> vendResultList, IRentalShoppingCart rentalShoppingCart)
        {
            if (vendResultList != null)
            {
                foreach (VendResult eachVendResult in vendResultList)
                {
                    LogHelper.Instance.Log($"> vend_results barcode: {eachVendResult?.barcode}, status: {eachVendResult?.status}");

                    IRentalShoppingCartTitleItem rentalShoppingCartTitleItem = rentalShoppingCart.TitleItems.FirstOrDefault(x => x.Barcode == eachVendResult.barcode);
                    if (rentalShoppingCartTitleItem != null)
                    {
                        // This parse is case-sensitive, unlike the case-insensitive parse in
                        // ProcessReservation.
                        if (Enum.TryParse(eachVendResult.status, out LineItemStatus status))
                        {
                            rentalShoppingCartTitleItem.Status = status;
                        }
                        else
                        {
                            LogHelper.Instance.Log($"Error in RentalShoppingCartFunctions.UpdateItemStatus.  Unable to parse status value {eachVendResult.status} for barcode {rentalShoppingCartTitleItem.Barcode}");
                        }
                    }
                    else
                    {
                        LogHelper.Instance.Log($"Unable to find rental shopping cart item with barcode: {eachVendResult?.barcode}");
                    }
                }
            }
            else
            {
                LogHelper.Instance.Log($"{nameof(ReservationFunctions)}.{nameof(UpdateRentalShoppingCartItemStatuses)} - error {nameof(vendResultList)} is null");
            }
        }

        /// <summary>
        /// Finds the Reservations associated with our hashed card ID
        /// </summary>
        /// <param name="swipedhashedCardId">swiped card id</param>
        /// <param name="newHashedCardId">from user data input</param>
        /// <param name="allReservations">reservation list to search.</param>
        /// <returns>List of reservations that matched the card ids given</returns>
        private static List<IReservation> GetReservationsForHashedCardId(string swipedhashedCardId, string newHashedCardId, List<IReservation> allReservations)
        {
            List<IReservation> result = new List<IReservation>();
            // Direct matches on the stored hashed card id come first, using both the swiped and
            // the reservation hash.
            if (!string.IsNullOrEmpty(swipedhashedCardId))
            {
                // check to see if the card indexed in the reservation is the card they swiped.
                result.AddRange(allReservations.Where(r => r.HashedCardId == swipedhashedCardId));
            }

            if (!string.IsNullOrEmpty(newHashedCardId) && newHashedCardId != swipedhashedCardId)
            {
                // if we swiped a card and someone changed the card number in the edit panel, also store by the edited card number (particularly for gift card which disguises the card number at entry)
                result.AddRange(allReservations.Where(r => r.HashedCardId == newHashedCardId));
            }

            // Associated card ids are searched only when there is no direct match. The loop stops
            // at the first hit, so this fallback returns at most one reservation.
            if (result.Count == 0)
            {
                // check if the swiped card is one of the associated card ids in the reservations
                foreach (IReservation tmpReservation in allReservations)
                {
                    if (!string.IsNullOrEmpty(swipedhashedCardId))
                    {
                        if (tmpReservation.ReservationDetails.CreditCardIds.Contains(swipedhashedCardId))
                        {
                            // swiped card matches the associated Credit Card.
                            LogHelper.Instance.Log($"swiped card ..." + ObfuscateHashedCardId(swipedhashedCardId) + $" matches associated credit card");
                            result.Add(tmpReservation);
                            break;
                        }

                        if (tmpReservation.ReservationDetails.GiftCardIds.Contains(swipedhashedCardId))
                        {
                            // swiped card matches the associated Gift Card.
                            LogHelper.Instance.Log($"swiped card ..." + ObfuscateHashedCardId(swipedhashedCardId) + $" matches associated gift card");
                            result.Add(tmpReservation);
                            break;
                        }
                    }

                    // The reservation hash is checked against credit card ids only, never gift
                    // card ids.
                    if (!string.IsNullOrEmpty(newHashedCardId) && newHashedCardId != swipedhashedCardId &&
                    tmpReservation.ReservationDetails.CreditCardIds.Contains(newHashedCardId))
                    {
                        // swiped card matches the associated Credit Card.
                        LogHelper.Instance.Log($"swiped card ..." + ObfuscateHashedCardId(newHashedCardId) + $" matches associated credit card");
                        result.Add(tmpReservation);
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Registers a callback in the business layer to allow the app to register a callback in the UI to handle a mixed cart
        /// </summary>
        /// <param name="vendOnlyReservedTitlesCallback"></param>
        public static void RegisterVendOnlyReservedTitlesCallback(Action<string, string> vendOnlyReservedTitlesCallback)
        {
            _vendOnlyReservedTitlesCallback = vendOnlyReservedTitlesCallback;
        }

        /// <summary>
        /// Invokes our callback, allowing the App to handle mixed carts.
        /// This is getting calleed here from our local broker.
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <param name="referenceNumber"></param>
        public static void InvokeVendOnlyReservedTitlesCallback(string emailAddress, string referenceNumber)
        {
            _vendOnlyReservedTitlesCallback?.Invoke(emailAddress, referenceNumber);
        }

        /// <summary>
        /// Registers a callback in the business layer to allow the app to register a callback in the UI to show the reservation was marked as authorize at pickup
        /// </summary>
        /// <param name="reservationAuthorizeCallback"></param>
        public static void RegisterReservationAuthorizeCallback(Action<string, string> reservationAuthorizeCallback)
        {
            _reservationAuthorizeCallback = reservationAuthorizeCallback;
        }

        /// <summary>
        /// Invokes our callback, allowing the App to handle mixed carts.
        /// This is getting calleed here from our local broker.
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <param name="referenceNumber"></param>
        public static void InvokeReservationAuthorizeCallback(string emailAddress, string referenceNumber)
        {
            _reservationAuthorizeCallback?.Invoke(emailAddress, referenceNumber);
        }

        /// <summary>
        /// Registers a callback in the business layer to allow the app to register a callback in the UI to show the reservation was marked as authorize at pickup and that the cart was modified
        /// </summary>
        /// <param name="callback"></param>
        public static void RegisterAuthorizeOnPickupCallback(Action<string, bool> callback)
        {
            _authorizeOnPickupCallback = callback;
        }

        /// <summary>
        /// Invokes our callback, allowing the App to handle mixed carts.
        /// This is getting calleed here from our local broker.
        /// </summary>
        /// <param name="referenceNumber">string</param>
        /// <param name="cartWasModified">bool</param>
        public static void InvokeAuthorizeOnPickupCallback(string referenceNumber, bool cartWasModified)
        {
            _authorizeOnPickupCallback?.Invoke(referenceNumber, cartWasModified);
        }

        private class ProductItem : BaseBrokerService.IProductItem
        {
            public string Barcode { get; set; }

            public bool MultiDisc { get; set; }

            public LineItemStatus Status { get; set; }
        }

        /// <summary>
        /// Constants used by the reservation functions
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// This is the value stored in the reservation object to track if reservations have ever been downloaded
            /// for this kiosk at this store.  See SyncReservations() for more details.
            /// </summary>
            public const string ReservationsDownloadedFlag = "deddie";


            /// <summary>
            /// Value for key reservations.
            /// </summary>
            public const string Reservations = "reservations";

            /// <summary>
            /// Value for key onlinePickup.
            /// </summary>
            public const string OnlinePickup = "onlinePickup";

            /// <summary>
            /// Value for key cartItem.
            /// </summary>
            public const string CartItem = "cartItem";

            /// <summary>
            /// Value for key barcode.
            /// </summary>
            public const string Barcode = "barcode";

            /// <summary>
            /// Value for key multi_disc.
            /// </summary>
            public const string MultiDisc = "multi_disc";

            /// <summary>
            /// Value for key status.
            /// </summary>
            public const string Status = "status";

            /// <summary>
            /// Value for key Known.
            /// </summary>
            public const string Known = "Known";

            /// <summary>
            /// Value for key empty.
            /// </summary>
            public const string Empty = "empty";

            /// <summary>
            /// Value for key Reserved.
            /// </summary>
            public const string Reserved = "Reserved";
        }

        public enum ReservationCancelResult
        {
            ReservationCancelled = 0,
            ReservationNotFound = 1,
            Error = 2
        }
    }
}
