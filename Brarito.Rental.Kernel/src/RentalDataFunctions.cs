/*
 * Exposes store-manager and data-service lookups as kernel functions. Each call resolves its
 * service from ServiceLocator and keeps no state between calls. The culture functions log and
 * return null when the store manager is missing. The data-service functions wrap their work in
 * try/catch and log any exception, then return null, or false for the can-sell-used flag, so the
 * caller gets nil or false rather than an error. Records are copied into string-keyed dictionaries
 * with snake_case keys before ToLuaTable converts them, and lists go through the ICollection
 * overload.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.Profile;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Kernel
{
    public static class RentalDataFunctions
    {
        #region Get from Store Manager

        /// <summary>
        /// Only the missing-service case is handled; there is no try/catch, so an exception thrown
        /// by the store manager's own GetDefaultCulture reaches the caller, unlike the data-service
        /// functions below.
        /// </summary>
        [KernelFunction(Name = "kernel.rental_get_default_culture")]
        internal static string GetDefaultCulture()
        {
            // Attempt to get the store manager out of the service locator.
            var sm = ServiceLocator.Instance.GetService<IStoreManager>();
            // A null service would otherwise fail on the next call; returning null instead gives
            // the caller nil to fall back on.
            if (sm == null)
            {
                // Log a message if there is a problem getting the store manager from service locator.
                // i.e. The object isn't in service locator.
                LogHelper.Instance.Log("IStoreManager interface has not been added to the service locater.");
                return null;
            }

            // The value is logged whatever it is, so a null culture from the store manager also
            // appears in the log before being returned.
            var culture = sm.GetDefaultCulture();

            // Log some debugging info
            LogHelper.Instance.Log("StoreManager.GetDefaultCulture({0})", culture);

            // Return the default culture
            return culture;
        }


        /// <summary>
        /// Same flow as GetDefaultCulture: null and a log entry when the store manager is missing,
        /// and no exception handling around the lookup itself.
        /// </summary>
        [KernelFunction(Name = "kernel.rental_get_alternate_culture")]
        internal static string GetAlternateCulture()
        {
            // Attempt to get the store manager out of the service locator.
            var sm = ServiceLocator.Instance.GetService<IStoreManager>();
            if (sm == null)
            {
                // Log a message if there is a problem getting the store manager from service locator.
                // i.e. The object isn't in service locator.
                LogHelper.Instance.Log("IStoreManager interface has not been added to the service locater.");
                return null;
            }

            var culture = sm.GetAlternateCulture();

            // Log some debugging info
            LogHelper.Instance.Log("StoreManager.GetAlternateCulture({0})", culture);

            // Return the alternate culture
            return culture;
        }

        /// <summary>
        /// False has two meanings here: the store manager reports that used items cannot be sold,
        /// or the lookup failed.
        /// </summary>
        [KernelFunction(Name = "kernel.get_can_sell_used")]
        internal static bool GetCanSellUsed()
        {
            try
            {
                // There is no null check, so an unregistered store manager makes the property
                // access below throw NullReferenceException, which the catch turns into false.
                var storeManager = ServiceLocator.Instance.GetService<IStoreManager>();

                return storeManager.CanSellUsed;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An exception was raised in RentalDataFunctions.GetCanSellUsed", ex);
                return false;
            }
        }

        #endregion

        #region Get from Data Service

        /// <summary>
        /// Returns nil in three cases: when the data service is not registered, because ret keeps
        /// its null start value; when any exception is thrown; or when the conversion yields
        /// nothing.
        /// </summary>
        [KernelFunction(Name = "kernel.get_all_unmatched_multi_disc_barcodes")]
        internal static LuaTable GetAllUnmatchedMultiDiscBarcodes()
        {
            try
            {
                LuaTable ret = null;

                var dataService = ServiceLocator.Instance.GetService<IDataService>();
                if (dataService != null)
                {
                    var barcodesToCheck = dataService.GetAllUnmatchedMultiDiscBarcodes();
                    // The cast to ICollection chooses the non-generic ToLuaTable overload for
                    // whatever collection the data service returns.
                    ret = (barcodesToCheck as ICollection).ToLuaTable();
                }

                return ret;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An exception was raised in RentalDataFunctions.GetAllUnmatchedMultiDiscBarcodes", ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up one product type by a linear scan of the full list from the data service. It
        /// returns nil when the service is absent, when the list is null (the ?. skips the scan),
        /// or when no entry has the requested id.
        /// </summary>
        [KernelFunction(Name = "kernel.get_product_type")]
        internal static LuaTable GetProductType(long productTypeId)
        {
            try
            {
                LuaTable ret = null;

                var dataService = ServiceLocator.Instance.GetService<IDataService>();
                if (dataService != null)
                {
                    var productTypes = dataService.GetProductTypes();
                    // FirstOrDefault takes the first match in list order, so if two entries shared
                    // an id only the earlier one would be returned.
                    var productType = productTypes?.FirstOrDefault(x => x.ProductTypeId == productTypeId);

                    // The dictionary keys are the names the caller reads. Renaming a key changes
                    // the table's shape for every script that uses it.
                    if (productType != null)
                        ret = new Dictionary<string, object>
                        {
                            ["product_type_id"] = productType.ProductTypeId,
                            ["product_type_name"] = productType.ProductTypeName,
                            ["product_family_id"] = productType.ProductFamilyId
                        }.ToLuaTable();
                }

                return ret;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An exception was raised in RentalDataFunctions.GetProductType", ex);
                return null;
            }
        }

        /// <summary>
        /// Copies nine catalog fields for one product into a table. It returns nil when the service
        /// is absent, when the title is not found, or on any exception.
        /// </summary>
        [KernelFunction(Name = "kernel.get_product_catalog_title")]
        internal static LuaTable GetProductCatalogTitle(long productId)
        {
            try
            {
                LuaTable ret = null;

                var dataService = ServiceLocator.Instance.GetService<IDataService>();
                if (dataService != null)
                {
                    var title = dataService.GetProductCatalogTitle(productId);
                    // merchandise_date and do_not_rent_date are passed through unconverted, unlike
                    // the cart item table, which formats its merchandise date as a string.
                    if (title != null)
                        ret = new Dictionary<string, object>
                        {
                            ["product_id"] = title.ProductId,
                            ["merchandise_date"] = title.MerchandiseDate,
                            ["coming_soon_days"] = title.ComingSoonDays,
                            ["long_name"] = title.LongName,
                            ["do_not_rent_date"] = title.DoNotRentDate,
                            ["sort_name"] = title.SortName,
                            ["product_type_id"] = title.ProductTypeId,
                            ["rating_id"] = title.RatingId,
                            ["disc_number"] = title.DiscNumber
                        }.ToLuaTable();
                }

                return ret;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An exception was raised in RentalDataFunctions.GetProductCatalogTitle", ex);
                return null;
            }
        }

        /// <summary>
        /// Filters the whole catalog down to the ids of titles whose merchandise date falls within
        /// their own coming-soon window, counted from today.
        /// </summary>
        [KernelFunction(Name = "kernel.get_coming_soon_product_ids")]
        internal static LuaTable GetComingSoonProductIds()
        {
            try
            {
                LuaTable ret = null;

                var dataService = ServiceLocator.Instance.GetService<IDataService>();
                if (dataService != null)
                {
                    // A null catalog leaves ret null, so the caller gets nil. A non-null catalog
                    // with no qualifying titles gives an empty table instead.
                    var titles = dataService.GetProductCatalogTitles();
                    if (titles != null)
                    {
                        var comingSoonIds = new List<long>();
                        foreach (var title in titles)
                        {
                            // The catalog is iterated as key/value entries; only the value, the
                            // title record, is read.
                            var pctitle = title.Value;

                            // We have to do a check for the comingsoon, which requires us to know the merchdate and the comingsoon days.
                            if (pctitle.ComingSoonDays > 0)
                            {
                                // Titles with a ComingSoonDays of zero or less, or with no
                                // merchandise date, never qualify.
                                if (pctitle.MerchandiseDate != null)
                                {
                                    // Now we check to see if the delta between now and the merchdate is within the comingsoon days.
                                    double days = (pctitle.MerchandiseDate.Value - DateTime.Today).TotalDays;
                                    // We want this to be a positive number, i.e. the merchdate is today or later. But less than
                                    // the number of days in the comingsoon days for the title.
                                    if (days >= 0 && days <= pctitle.ComingSoonDays)
                                        comingSoonIds.Add(pctitle.ProductId);
                                }
                            }
                        }

                        // The ids are added in catalog iteration order, and that order carries
                        // into the table.
                        ret = (comingSoonIds as ICollection).ToLuaTable();
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An exception was raised in RentalDataFunctions.GetComingSoonProductIds", ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up the store record for a kiosk id and returns its id, zip, return time and state.
        /// It returns nil when the service or the store is missing, or on any exception.
        /// </summary>
        [KernelFunction(Name = "kernel.get_store")]
        internal static LuaTable GetStore(long kioskId)
        {
            try
            {
                LuaTable ret = null;

                var dataService = ServiceLocator.Instance.GetService<IDataService>();
                if (dataService != null)
                {
                    var store = dataService.GetStore(kioskId);
                    if (store != null)
                        ret = new Dictionary<string, object>
                        {
                            ["store_id"] = store.StoreId,
                            ["zip"] = store.Zip,
                            ["return_time"] = store.ReturnTime,
                            ["state"] = store.State
                        }.ToLuaTable();
                }

                return ret;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An exception was raised in RentalDataFunctions.GetStore", ex);
                return null;
            }
        }

        /// <summary>
        /// Reports which machine produced the loaded profile data and when it was generated.
        /// </summary>
        [KernelFunction(Name = "kernel.get_profile_version")]
        internal static LuaTable GetProfileVersion()
        {
            try
            {
                LuaTable ret = null;
                var dataService = ServiceLocator.Instance.GetService<IDataService>();
                // The null-conditional covers both a missing data service and a missing version
                // object. In either case ret stays null and the caller gets nil.
                if (dataService?.ProfileDataVersion != null)
                {
                    ret = new Dictionary<string, object>
                    {
                        ["origin_machine"] = dataService.ProfileDataVersion.OriginMachine,
                        ["generated_on"] = dataService.ProfileDataVersion.GeneratedOn
                    }.ToLuaTable();
                }
                return ret;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An exception was raised in RentalDataFunctions.GetStore", ex);
                return null;
            }
        }

        #endregion
    }
}
