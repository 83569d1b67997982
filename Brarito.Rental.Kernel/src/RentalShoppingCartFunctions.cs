/*
 * Exposes rental shopping cart operations as kernel functions that address carts by a Guid string
 * and resolve IRentalShoppingCartService from ServiceLocator on each call. Several of them pass a
 * lambda to ProcessRentalShoppingCartAction, which parses the id, looks the cart up and runs the
 * lambda only when the cart exists, logging otherwise; results come back through locals captured
 * by the lambda. Creation and abandonment substitute a new Guid for a null id. Cart items are
 * flattened into string-keyed dictionaries, with nested upsell and pricing-policy tables, before
 * ToLuaTable converts them.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.ShoppingCart;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brarito.Rental.Kernel
{
    public static class RentalShoppingCartFunctions
    {
        #region Rental Shopping Cart Management

        /// <summary>
        /// Returns quietly, with nothing logged, when the service is not registered or no cart has
        /// the id.
        /// </summary>
        [KernelFunction(Name = "kernel.abandon_rental_shopping_cart")]
        public static void AbandonRentalShoppingCart(string id, string reason)
        {
            // A null id becomes a newly generated Guid rather than an error. A non-null string
            // that is not a valid Guid makes the constructor throw FormatException, and that is
            // not caught here.
            var rentalShoppingCartId = id == null ? Guid.NewGuid() : new Guid(id);
            var rentalShoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            var rentalShoppingCart = rentalShoppingCartService?.GetRentalShoppingCart(rentalShoppingCartId);
            if (rentalShoppingCart == null)
                return;
            rentalShoppingCart.Abandon(reason);
        }

        /// <summary>
        /// The caller may supply the cart id or pass null to get a generated one. Either way the id
        /// is returned in the default hyphenated Guid format so later calls can address the cart.
        /// </summary>
        [KernelFunction(Name = "kernel.create_rental_shopping_cart")]
        public static string CreateRentalShoppingCart(string id)
        {
            var rentalShoppingCartId = id == null ? Guid.NewGuid() : new Guid(id);
            try
            {
                var rentalShoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
                // If the service is not registered, nothing is created, but the id is still
                // returned.
                rentalShoppingCartService?.CreateNew(rentalShoppingCartId);
            }
            catch (Exception ex)
            {
                LogHelper.Instance?.LogEntireException("Unhandled exception in RentalShoppingCartFunctions.CreateRentalShoppingCart.", ex);
                // The exception is logged in full and then rethrown, so a failed creation reaches
                // the caller instead of returning an id with no cart behind it.
                throw ex;
            }

            return rentalShoppingCartId.ToString();
        }

        #region Common RentalShoppingCart Functions

        /// <summary>
        /// Reads a field from a Lua table and parses its string form with decimal.TryParse, which
        /// follows the current culture. For example, a field holding 2.5 yields true and 2.5 under
        /// a culture that uses a dot as the decimal separator. A missing table, a missing field or
        /// an unparsable value yields false with value left at 0.
        /// </summary>
        private static bool GetDecimalValue(LuaTable luaTable, string propertyName, out decimal value)
        {
            var returnValue = false;
            value = default(decimal);
            if (luaTable != null)
            {
                var testValue = luaTable[propertyName];

                if (testValue != null && decimal.TryParse(testValue.ToString(), out decimal decimalValue))
                {
                    value = decimalValue;
                    returnValue = true;
                }
            }

            return returnValue;
        }

        [KernelFunction(Name = "kernel.rental_shopping_cart_clear")]
        public static void Clear(string sessionId)
        {
            ProcessRentalShoppingCartAction(sessionId, (rentalShoppingCart) =>
            {
                rentalShoppingCart?.Clear();
            });
        }

        /// <summary>
        /// Asks the service to assign physical barcodes to the cart's items. It returns nil when
        /// the cart is not found, when the service is absent, or when the service returns null.
        /// </summary>
        [KernelFunction(Name = "kernel.rental_shopping_cart_assign_barcodes_to_vend")]
        public static LuaTable AssignBarcodesToVend(string sessionId)
        {
            List<string> barcodeList = null;
            ProcessRentalShoppingCartAction(sessionId, (rentalShoppingCart) =>
            {
                var rentalShoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
                // The service is resolved again inside the lambda because
                // ProcessRentalShoppingCartAction passes in only the cart, not the service.
                barcodeList = rentalShoppingCartService?.AssignBarcodesToVend(rentalShoppingCart);
            });

            return barcodeList?.ToLuaTable();
        }

        /// <summary>
        /// Shared lookup for the per-cart functions. The Guid constructor throws
        /// ArgumentNullException for a null id and FormatException for a malformed one; neither is
        /// caught, so both reach the kernel function's caller.
        /// </summary>
        private static void ProcessRentalShoppingCartAction(string sessionId, Action<IRentalShoppingCart> rentalShoppingCartAction)
        {
            var rentalShoppingCartId = new Guid(sessionId);
            var rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.GetRentalShoppingCart(rentalShoppingCartId);
            // A missing service or an unknown id both arrive here as a null cart and produce the
            // same log line.
            if (rentalShoppingCart != null)
            {
                if (rentalShoppingCartAction != null)
                    rentalShoppingCartAction(rentalShoppingCart);
            }
            else
                LogHelper.Instance.Log("Error in RentalShoppingCartFunctions.ProcessRentalShoppingCartAction.  Unable to find rental shopping cart with id {0}", sessionId);
        }

        /// <summary>
        /// Value-returning counterpart of ProcessRentalShoppingCartAction. When the cart is not
        /// found, or the function is null, it returns default(T): 0 for int, false for bool, null
        /// for reference types.
        /// </summary>
        private static T GetValueFromRentalShoppingCartFunction<T>(string sessionId, Func<IRentalShoppingCart, T> rentalShoppingCartFunction)
        {
            var rentalShoppingCartId = new Guid(sessionId);
            var rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.GetRentalShoppingCart(rentalShoppingCartId);
            if (rentalShoppingCart != null)
            {
                if (rentalShoppingCartFunction != null)
                    return rentalShoppingCartFunction(rentalShoppingCart);
            }
            else
                LogHelper.Instance.Log("Error in RentalShoppingCartFunctions.ProcessRentalShoppingCartAction.  Unable to find rental shopping cart with id {0}", sessionId);
            return default(T);
        }

        /// <summary>
        /// A missing cart also yields false, so the result cannot tell "not shown" apart from "no
        /// such cart".
        /// </summary>
        [KernelFunction(Name = "kernel.rental_shopping_cart_get_pickup_recommendations_shown")]
        public static bool GetPickupRecommendationsShown(string id)
        {
            bool result = false;
            ProcessRentalShoppingCartAction(id, (rentalShoppingCart) =>
            {
                result = rentalShoppingCart.PickupRecommendationsShown;
            });

            return result;
        }

        [KernelFunction(Name = "kernel.rental_shopping_cart_remove_non_reserved_products")]
        public static void RemoveNonReservedProductsFromRentalShoppingCart(string sessionId)
        {
            // Unlike the other functions, a null id returns early here instead of reaching the
            // Guid constructor. The service then resolves the cart from the id itself.
            if (sessionId == null) return;
            var sessionIdGuid = new Guid(sessionId);
            var rentalShoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            rentalShoppingCartService?.RemoveNonReservedProductsFromRentalShoppingCart(sessionIdGuid);
        }

        /// <summary>
        /// Counts items in the service's current cart rather than in one chosen by id, and returns
        /// 0 when the service is not registered.
        /// </summary>
        [KernelFunction(Name = "kernel.current_rental_shopping_cart_item_count")]
        public static int ItemCount()
        {
            var itemCount = 0;
            var rentalShoppingCartService = ServiceLocator.Instance.GetService<IRentalShoppingCartService>();
            if (rentalShoppingCartService != null)
                itemCount = rentalShoppingCartService.CurrentRentalShoppingCart.Count;
            return itemCount;
        }

        /// <summary>
        /// Builds an array of item tables in TitleItems order. It returns nil, with nothing logged,
        /// when the service or the cart is missing.
        /// </summary>
        [KernelFunction(Name = "kernel.get_rental_shopping_cart_items")]
        public static LuaTable GetRentalShoppingCartItems(string id)
        {
            LuaTable rentalShoppingCartItemLuaTable = null;
            var rentalShoppingCartId = new Guid(id);
            var rentalShoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>()?.GetRentalShoppingCart(rentalShoppingCartId);
            if (rentalShoppingCart != null)
            {
                var rentalShoppingCartDetails = new List<Dictionary<string, object>>();
                foreach (var rentalShoppingCartItem in rentalShoppingCart.TitleItems)
                    rentalShoppingCartDetails.Add(CreateLuaTableFromRentalShoppingCartItem(rentalShoppingCart, rentalShoppingCartItem));
                rentalShoppingCartItemLuaTable = rentalShoppingCartDetails.ToLuaTable();
            }

            return rentalShoppingCartItemLuaTable;
        }

        [KernelFunction(Name = "kernel.rental_shopping_cart_clear_promo_code")]
        public static void ClearPromoCode(string sessionId)
        {
            ProcessRentalShoppingCartAction(sessionId, (rentalShoppingCart) =>
            {
                rentalShoppingCart.ClearPromoCode();
            });
        }

        /// <summary>
        /// Flattens one cart item into a dictionary. A null item yields an empty dictionary, so the
        /// list built by the caller keeps one entry per item.
        /// </summary>
        private static Dictionary<string, object> CreateLuaTableFromRentalShoppingCartItem(IRentalShoppingCart rentalShoppingCart, IRentalShoppingCartTitleItem rentalShoppingCartItem)
        {
            var rentalShoppingCartItemDictionary = new Dictionary<string, object>();
            if (rentalShoppingCartItem != null)
            {
                rentalShoppingCartItemDictionary["product_id"] = rentalShoppingCartItem.ProductId;
                rentalShoppingCartItemDictionary["action"] = rentalShoppingCartItem.Action.ToString();
                rentalShoppingCartItemDictionary["barcode"] = rentalShoppingCartItem.Barcode;
                rentalShoppingCartItemDictionary["price"] = rentalShoppingCartItem.Price;
                // Only BRD is renamed, to the display text "Blu-ray"; every other title type is
                // sent as its enum name. product_type_id below keeps the numeric enum value for
                // all types.
                rentalShoppingCartItemDictionary["product_type"] = rentalShoppingCartItem.TitleType == TitleType.BRD ? "Blu-ray" : rentalShoppingCartItem.TitleType.ToString();
                rentalShoppingCartItemDictionary["product_type_id"] = (int)rentalShoppingCartItem.TitleType;
                rentalShoppingCartItemDictionary["product_family"] = rentalShoppingCartItem.TitleFamily.ToString();
                rentalShoppingCartItemDictionary["rating_id"] = (int)rentalShoppingCartItem.Rating;
                // The merchandise date becomes a 14-digit string with no separators, so string
                // comparison of two such values follows time order.
                rentalShoppingCartItemDictionary["merchandise_date"] = rentalShoppingCartItem.MerchandiseDate.ToString("yyyyMMddHHmmss");
                rentalShoppingCartItemDictionary["sort_name"] = rentalShoppingCartItem.SortName;
                // Invariant culture keeps the sequence number in plain digits whatever the kiosk's
                // locale.
                rentalShoppingCartItemDictionary["add_sequence"] = rentalShoppingCartItem.Sequence.ToString(CultureInfo.InvariantCulture);
                rentalShoppingCartItemDictionary["status"] = rentalShoppingCartItem.Status.ToString();
                rentalShoppingCartItemDictionary["quantity"] = rentalShoppingCartItem.Quantity;
                rentalShoppingCartItemDictionary["source_type"] = rentalShoppingCartItem.SourceType.ToString();

                // Matching on either the original or the upsell product id gives both items of an
                // upsell pair the same upsell details. When several entries match, only the first
                // is used.
                var itemUpsell = rentalShoppingCart?.UpsellInfo?.Items.FirstOrDefault(x => x.OriginalProductId == rentalShoppingCartItem.ProductId || x.UpsellProductId == rentalShoppingCartItem.ProductId);
                var bluRayUpsell = new Dictionary<string, object>();
                if (itemUpsell != null)
                {
                    bluRayUpsell.Add("product_group_id", itemUpsell.ProductGroupId);
                    bluRayUpsell.Add("offer", itemUpsell.OfferResponse.ToString());
                    bluRayUpsell.Add("title_id", rentalShoppingCartItem.ProductId);
                }

                // The upsell table is always present and is empty when no entry matched, so
                // readers can index blu_ray_upsell without a nil check.
                rentalShoppingCartItemDictionary["blu_ray_upsell"] = bluRayUpsell.ToLuaTable();
                rentalShoppingCartItemDictionary["multi_disc"] = rentalShoppingCartItem.MultiDisc.ToString();
                // pricing_policy follows the same rule: the record's own dictionary when there is
                // one, otherwise an empty table instead of nil.
                rentalShoppingCartItemDictionary["pricing_policy"] = rentalShoppingCartItem.PricingRecord != null
                    ? rentalShoppingCartItem.PricingRecord.ToDictionary().ToLuaTable()
                    : new Dictionary<string, object>().ToLuaTable();
            }

            return rentalShoppingCartItemDictionary;
        }

        /// <summary>
        /// Returns the field's ToString form, so a numeric field holding 5 comes back as "5". It
        /// returns null when the table or the field is missing.
        /// </summary>
        private static string GetLuaTableStringValue(LuaTable luaTable, string propertyName)
        {
            string returnValue = null;
            if (luaTable != null && luaTable[propertyName] != null)
                returnValue = luaTable[propertyName].ToString();
            return returnValue;
        }

        #endregion

        #endregion
    }
}
