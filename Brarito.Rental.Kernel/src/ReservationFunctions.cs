/*
 * Exposes reservation operations to Lua scripts under kernel.* names. Most methods pass their
 * arguments unchanged to the same-named static methods of the services-layer ReservationFunctions
 * controller. The rest convert between Lua tables and .NET lists: barcode lists, reservation
 * summaries and vend results are turned into tables, and vend-result tables into VendResult lists.
 * Lua callbacks are mostly handed straight to the controller. The barcode-status callback is
 * instead kept in a static field and wrapped, so the controller can report plain string lists
 * while Lua receives a table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.Services.Session;

namespace Brarito.Rental.Kernel
{
    public class ReservationFunctions
    {
        #region Properties
        /// <summary>
        /// Lua-side barcode-status handler. It stays null until RegisterUpdateBarcodeStatusCallback
        /// runs, and until then UpdateBarcodeStatus sends nothing.
        /// </summary>
        private static Action<LuaTable, string> _updateBarcodeStatusCallback;
        #endregion

        #region Kernel Methods
        [KernelFunction(Name = "kernel.register_vend_only_reserved_titles_callback")]
        internal static void RegisterVendOnlyReservedTitlesCallback(Action<string, string> vendOnlyReservedTitlesCallback)
        {
            Services.Controllers.ReservationFunctions.RegisterVendOnlyReservedTitlesCallback(vendOnlyReservedTitlesCallback);
        }

        [KernelFunction(Name = "kernel.register_reservation_authorize_callback")]
        internal static void RegisterReservationAuthorizeCallback(Action<string, string> reservationAuthorizeCallback)
        {
            Services.Controllers.ReservationFunctions.RegisterReservationAuthorizeCallback(reservationAuthorizeCallback);
        }

        [KernelFunction(Name = "kernel.register_authorize_on_pickup_callback")]
        internal static void RegisterAuthorizeOnPickupCallback(Action<string, Boolean> callback)
        {
            Services.Controllers.ReservationFunctions.RegisterAuthorizeOnPickupCallback(callback);
        }

        [KernelFunction(Name = "kernel.is_qualified_for_recommendation_on_pickup")]
        internal static Boolean IsQualifiedForRecommendationOnPickup()
        {
            return Services.Controllers.ReservationFunctions.IsQualifiedForRecommendationOnPickup();
        }

        [KernelFunction(Name = "kernel.add_recommended_products_to_analytics")]
        internal static void AddRecommendedProductsToAnalytics()
        {
            Services.Controllers.ReservationFunctions.AddRecommendedProductsToAnalytics();
        }

        [KernelFunction(Name = "kernel.get_account_reservations")]
        internal static void GetAccountReservations()
        {
            Services.Controllers.ReservationFunctions.GetAccountReservations();
        }

        [KernelFunction(Name = "kernel.populate_shopping_cart_with_reservation_items")]
        internal static void PopulateShoppingCartWithReservationItems(string sessionId, string referenceNumber)
        {
            // new Guid throws on a null or non-GUID string, so a malformed session id stops the
            // call before any cart lookup.
            var parsedSessionId = new Guid(sessionId);
            // If the shopping cart service is not registered, the null-conditional yields a null
            // cart and that null is still passed on.
            var cart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.GetRentalShoppingCart(parsedSessionId);
            Services.Controllers.ReservationFunctions.PopulateShoppingCartWithReservationItems(cart, referenceNumber, true);
        }

        [KernelFunction(Name = "kernel.sync_reservations")]
        internal static void SyncReservations()
        {
            Services.Controllers.ReservationFunctions.SyncReservations();
        }

        [KernelFunction(Name = "kernel.get_reserved_barcodes")]
        internal static LuaTable GetReservedBarcodes()
        {
            // Stays null, which Lua sees as nil, when the controller returns null or an empty
            // list, so scripts get nil rather than an empty table.
            LuaTable barcodesResult = null;
            List<string> barcodes = Services.Controllers.ReservationFunctions.GetReservedBarcodes();
            if (barcodes != null && barcodes.Count > 0)
            {
                barcodesResult = barcodes.ToLuaTable();
            }

            return barcodesResult;
        }

        [KernelFunction(Name = "kernel.get_reserved_barcodes_count")]
        internal static int GetReservedBarcodesCount()
        {
            return Services.Controllers.ReservationFunctions.GetReservedBarcodesCount();
        }

        [KernelFunction(Name = "kernel.get_account_reservations_count")]
        internal static int GetAccountReservationsCount(bool checkExpire = false)
        {
            // checkExpire defaults to false when the script omits it and is forwarded to the
            // controller overload; the result is the size of the list it returns.
            return Services.Controllers.ReservationFunctions.GetAccountReservations(checkExpire).Count;
        }

        [KernelFunction(Name = "kernel.get_account_reservations_info")]
        internal static LuaTable GetAccountReservationsInfo()
        {
            // Builds a summary from one fetch of the account's reservations. Each reference number
            // goes into exactly one of the rap or non_rap lists, split on AuthorizeAtPickup. For
            // example, three reservations with one authorized at pickup give
            // number_of_reservations 3, one rap entry and two non_rap entries.
            var reservations = Services.Controllers.ReservationFunctions.GetAccountReservations();
            var result = new Dictionary<string, object>
            {
                ["number_of_reservations"] = reservations.Count,
                ["reference_numbers"] = reservations.Select(y => y.ReferenceNumber).ToList(),
                ["non_rap_reference_numbers"] = reservations.Where(w => !w.ReservationDetails.AuthorizeAtPickup).Select(y => y.ReferenceNumber).ToList(),
                ["rap_reference_numbers"] = reservations.Where(w => w.ReservationDetails.AuthorizeAtPickup).Select(y => y.ReferenceNumber).ToList()
            };

            return result.ToLuaTable();
        }

        [KernelFunction(Name = "kernel.is_barcode_reserved")]
        internal static bool IsBarcodeReserved(string barcode)
        {
            return Services.Controllers.ReservationFunctions.IsBarcodeReserved(barcode);
        }

        [KernelFunction(Name = "kernel.register_update_barcode_status_callback")]
        internal static void RegisterUpdateBarcodeStatusCallback(Action<LuaTable, string> updateBarcodeStatusCallback)
        {
            // The Lua handler is stored before the wrapper is registered, so a status update
            // raised through the wrapper after registration already finds the handler.
            _updateBarcodeStatusCallback = updateBarcodeStatusCallback;
            Services.Controllers.ReservationFunctions.RegisterUpdateBarcodeStatusCallback(UpdateBarcodeStatus);
        }

        internal static void UpdateBarcodeStatus(List<string> barcodes, string status)
        {
            // Converts the controller's list for Lua; if the conversion yields null, the handler
            // is not called.
            LuaTable barcodeTable = barcodes.ToLuaTable();
            if (barcodeTable != null)
            {
                _updateBarcodeStatusCallback?.Invoke(barcodeTable, status);
            }
        }

        [KernelFunction(Name = "kernel.register_get_store_return_time_callback")]
        internal static void RegisterGetStoreReturnTimeCallback(Func<string> getStoreReturnTimeCallback)
        {
            Services.Controllers.ReservationFunctions.RegisterGetStoreReturnTimeCallback(getStoreReturnTimeCallback);
        }

        [KernelFunction(Name = "kernel.cancel_reservation")]
        internal static LuaTable CancelReservation(string referenceNumber)
        {
            // The returned table reports success true whenever CancelLocalReservation returns
            // without throwing; no other outcome is reported to Lua.
            Services.Controllers.ReservationFunctions.CancelLocalReservation(referenceNumber);
            return new Dictionary<string, object> { { "success", true } }.ToLuaTable();
        }

        [KernelFunction(Name = "kernel.initialize_expire_reservation_timer")]
        internal static void CreateExpireReservationTimer()
        {
            Services.Controllers.ReservationFunctions.InitializeExpireReservationTimer();
        }

        [KernelFunction(Name = "kernel.get_reserved_barcodes_to_vend")]
        internal static LuaTable GetReservedBarcodesToVend()
        {
            return Services.Controllers.ReservationFunctions.GetReservedBarcodesToVend(null).ToLuaTable();
        }

        [KernelFunction(Name = "kernel.preposition_vend_complete")]
        internal static void ReservationPrepositionVendComplete(LuaTable vendResults)
        {
            if (vendResults != null)
            {
                // An empty result table triggers a hardware alert and a log entry, but processing
                // continues, so the controller still receives an empty list.
                if ((vendResults.Values?.Count ?? 0) <= 0)
                {
                    ServiceLocator.Instance.GetService<IHardwareAlertManagerService>()?.SendAlert("HardwareError", "ReservationFunctions.ReservationPrepositionVendComplete", "vendResults empty", null, null, "PrepositionVendResultsEmpty");
                    LogHelper.Instance.Log($"ReservationFunctions.ReservationPrepositionVendComplete vendResults empty, Alert sent");
                }

                List<Services.Controllers.VendResult> vendList = new List<Services.Controllers.VendResult>();
                foreach (object value in vendResults.Values)
                {
                    // Entries that are not tables are skipped. A missing barcode or status key
                    // leaves that field null in the VendResult.
                    if (value is LuaTable)
                    {
                        LuaTable item = value as LuaTable;
                        Services.Controllers.VendResult vendResult = new Services.Controllers.VendResult
                        {
                            barcode = item["barcode"]?.ToString(),
                            status = item["status"]?.ToString(),
                        };

                        vendList.Add(vendResult);
                    }
                }

                // Called with whatever entries were parsed, possibly none.
                Services.Controllers.ReservationFunctions.ReservationPrepositionVendComplete(vendList);
            }
            else
            {
                LogHelper.Instance.Log($"ReservationPrepositionVendComplete: Vend result must not be null.");
            }
        }

        [KernelFunction(Name = "kernel.recommendation_on_pickup_preposition_vend_complete")]
        internal static void RecommendationOnPickupPrepositionVendComplete(LuaTable vendResults, string referenceNumber, string modifiedCart)
        {
            if (vendResults != null)
            {
                // Parses the vend entries the same way as ReservationPrepositionVendComplete, but
                // sends no alert when the table is empty.
                List<Services.Controllers.VendResult> vendList = new List<Services.Controllers.VendResult>();
                foreach (object value in vendResults.Values)
                {
                    if (value is LuaTable)
                    {
                        LuaTable item = value as LuaTable;
                        Services.Controllers.VendResult vendResult = new Services.Controllers.VendResult
                        {
                            barcode = item["barcode"]?.ToString(),
                            status = item["status"]?.ToString(),
                        };

                        vendList.Add(vendResult);
                    }
                }

                // TryParse leaves false for null or unrecognised text; "true" in any letter case
                // gives true.
                bool isModifiedCart = false;
                bool.TryParse(modifiedCart, out isModifiedCart);
                Services.Controllers.ReservationFunctions.RecommendationOnPickupPrepositionVendComplete(vendList, referenceNumber, isModifiedCart);
            }
            else
            {
                LogHelper.Instance.Log($"ReservationPrepositionVend: Vend result must not be null.");
            }
        }

        [KernelFunction(Name = "kernel.on_pickup_validation_failure")]
        internal static void OnPickupValidationFailure()
        {
            Services.Controllers.ReservationFunctions.OnPickupValidationFailure();
        }

        [KernelFunction(Name = "kernel.register_with_broker_service")]
        internal static void RegisterWithBrokerService()
        {
            Services.Controllers.ReservationFunctions.RegisterWithBrokerService();
        }

        [KernelFunction(Name = "kernel.set_validated_reservations")]
        internal static void SetValidatedReservations(LuaTable validatedReservations)
        {
            // A null table means the controller is never called; an empty table calls it with an
            // empty list. Each value is passed on as its string form.
            List<string> validatedReservationList = new List<string>();
            if (validatedReservations != null)
            {
                foreach (object value in validatedReservations.Values)
                {
                    validatedReservationList.Add(value.ToString());
                }

                Services.Controllers.ReservationFunctions.SetValidatedReservations(validatedReservationList);
            }
        }

        [KernelFunction(Name = "kernel.register_zero_touch_pickup_callbacks")]
        internal static void RegisterZeroTouchPickupCallbacks(Action continueReservation)
        {
            Services.Controllers.ReservationFunctions.RegisterZeroTouchPickupCallbacks(continueReservation);
        }

        [KernelFunction(Name = "kernel.show_reservation_not_found_view")]
        internal static void ShowReservationNotFoundView(Action timeOutAction, Action continueAction)
        {
            MessagePopupViewController.ShowReservationNotFoundView(timeOutAction, continueAction);
        }

        [KernelFunction(Name = "kernel.show_authorize_at_pickup_offline_message")]
        internal static void ShowAuthorizeAtPickupOfflineMessage(Action completeAction)
        {
            // Runs after the popup's other actions. It invokes the caller's action, starts a
            // browse user interaction, resets the browse state to its default set and then shows
            // the browse view.
            Action lastAction = () =>
            {
                completeAction?.Invoke();
                OrchestrationService.StartUserInteraction(SessionStartTriggerActionList.Instance.FindByName(SessionStartTriggerActionConstants.ShowBrowseView), AnalyticsSessionType.Browse);
                Session.Instance?.BrowseState?.SetDefaultBrowseStateSet();
                OrchestrationService.ViewShow("browse_view", BrowseFunctions.GetBrowseViewparameters());
            };

            // The UI culture is set before the popup is built.
            OrchestrationService.SetCurrentUICulture();
            // completeAction fills both of the first two action slots, and lastAction fills the
            // third.
            MessagePopupViewController.ShowAuthorizeAtPickupOfflineMessage(completeAction, completeAction, lastAction);
        }
        #endregion
    }
}
