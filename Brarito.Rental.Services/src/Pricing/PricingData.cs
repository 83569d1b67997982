/*
 * Loads kiosk pricing from a JSON file and keeps it in memory. The active instance is read on
 * first use or when forced. LoadStaged copies a staged file over the active one and rereads it.
 * Both paths hold the same lock, so a reload and a promotion never interleave. Each read
 * deserializes the full GetKioskPricing, finds this kiosk's entry by KioskId, and uses that
 * entry's id lists to pick rows out of the shared pricing dictionaries.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using Newtonsoft.Json;
using ProductPricing.Model;
using Brarito.Core;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Exceptions;
using Brarito.Rental.Services.Pricing.FileCacheData;

namespace Brarito.Rental.Services.Pricing
{
    public interface IPricingData
    {
        IPricingDataInstance GetActiveInstance(bool force = false);

        void LoadStaged();
    }

    public interface IPricingDataInstance
    {
        DateTime VersionTimeStamp { get; set; }

        GetKioskPricing KioskPricing { get; }

        List<DefaultRentalPricing> DefaultRentalPricing { get; set; }

        List<RentalPricing> RentalPricing { get; set; }

        List<PurchasePricing> PurchasePricing { get; set; }
    }
}

namespace Brarito.Rental.Services.Pricing
{
    using System.IO;
    using System.Linq;
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.Rental.Model;

    /// <summary>
    /// The kiosk's pricing, read from "Pricing/pricing.json" under the application data path (the prices of every
    /// kiosk, as GetKioskPricing); new pricing is staged beside it as "pricing.staged.json" and becomes active when
    /// loaded. The instance holds this kiosk's rows.
    /// </summary>
    public class PricingData : IPricingData
    {
        private readonly IStoreManager _storeManager;
        private readonly object _lock = new object();
        /// <summary>
        /// The cached pricing, null until a read succeeds; it is only touched under _lock.
        /// </summary>
        private IPricingDataInstance _active;

        public PricingData(IKernelService kernelService, IStoreManager storeManager)
        {
            _storeManager = storeManager;
        }

        /// <summary>
        /// A null ApplicationDataPath becomes empty, so the folder resolves to the relative path
        /// "Pricing".
        /// </summary>
        private string FolderPath => Path.Combine(_storeManager.ApplicationDataPath ?? string.Empty, "Pricing");
        private string ActivePath => Path.Combine(FolderPath, "pricing.json");
        private string StagedPath => Path.Combine(FolderPath, "pricing.staged.json");

        public IPricingDataInstance GetActiveInstance(bool force = false)
        {
            lock (_lock)
            {
                if (_active == null || force)
                    _active = Read(ActivePath) ?? _active;
                return _active;
            }
        }

        /// <summary>
        /// Makes staged pricing the active pricing; with nothing staged the active pricing stays.
        /// </summary>
        public void LoadStaged()
        {
            lock (_lock)
            {
                if (!File.Exists(StagedPath))
                    return;
                // Overwrites the active file first and deletes the staged one after, so if the
                // delete fails the staged file stays and is copied again on the next call.
                File.Copy(StagedPath, ActivePath, true);
                File.Delete(StagedPath);
                // Unlike GetActiveInstance, a failed read here leaves the active instance null, so
                // the next GetActiveInstance call reads the file again.
                _active = Read(ActivePath);
            }
        }

        private IPricingDataInstance Read(string path)
        {
            // A missing file returns null without logging.
            if (!File.Exists(path))
                return null;
            try
            {
                var pricing = JsonConvert.DeserializeObject<GetKioskPricing>(File.ReadAllText(path));
                KioskPricing kiosk = null;
                // When the file has no KioskPricing or no entry for this kiosk id, kiosk stays
                // null and all three row lists come back empty.
                pricing?.KioskPricing?.TryGetValue(_storeManager.KioskId, out kiosk);
                return new PricingDataInstance
                {
                    VersionTimeStamp = File.GetLastWriteTimeUtc(path),
                    KioskPricing = pricing,
                    DefaultRentalPricing = Rows(kiosk?.DefaultRentalPricing, pricing?.DefaultRentalPricing),
                    RentalPricing = Rows(kiosk?.RentalPricing, pricing?.RentalPricing),
                    PurchasePricing = Rows(kiosk?.PurchasePricing, pricing?.PurchasePricing)
                };
            }
            catch (Exception ex)
            {
                // Bad JSON or an I/O error is logged and treated like a missing file.
                LogHelper.Instance.LogException("PricingData: unable to read " + path, ex);
                return null;
            }
        }

        private static List<T> Rows<T>(List<long> ids, IDictionary<long, T> rows)
        {
            // Keeps the order of the kiosk's id list and skips ids that have no row. For example,
            // ids [5, 9, 2] with rows for 5 and 2 give [row 5, row 2], and a repeated id yields
            // its row twice.
            return ids == null || rows == null ? new List<T>() : ids.Where(rows.ContainsKey).Select(id => rows[id]).ToList();
        }

        /// <summary>
        /// Has setters on every property so Read can fill it; callers see KioskPricing as read-only
        /// through the interface.
        /// </summary>
        private class PricingDataInstance : IPricingDataInstance
        {
            public DateTime VersionTimeStamp { get; set; }
            public GetKioskPricing KioskPricing { get; set; }
            public List<DefaultRentalPricing> DefaultRentalPricing { get; set; }
            public List<RentalPricing> RentalPricing { get; set; }
            public List<PurchasePricing> PurchasePricing { get; set; }
        }
    }
}
