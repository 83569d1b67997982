/*
 * Holds one product's cached catalog and history state: flags, counts, dates and its own barcode
 * map, with no logic, so callers keep the fields consistent.
 */
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.Cache
{
    /// <summary>
    /// Cached catalog and history state of one product, with the barcodes that carry it keyed by
    /// barcode.
    /// </summary>
    public class TitleCache
    {
        public long ProductId { get; set; }

        public bool IsComingSoon { get; set; }

        public bool IsAvailable { get; set; }

        public string ProductFamilyName { get; set; }

        public bool InStock { get; set; }

        public string ProductTypeName { get; set; }

        public int OfrCount { get; set; }

        public int LastMaxOfr { get; set; }

        public int OnHandCount { get; set; }

        public DateTime CreatedDate { get; set; }

        public int CurrentMaxOfr { get; set; }

        public DateTime LastMaxOfrDate { get; set; }

        public bool ThinnedOut { get; set; }

        /// <summary>
        /// Nullable, unlike CreatedDate and LastMaxOfrDate, so it can stay unset.
        /// </summary>
        public DateTime? LastDateOutOfStock { get; set; }

        /// <summary>
        /// Also nullable, so a product can have no sold-out date.
        /// </summary>
        public DateTime? SoldOut { get; set; }

        /// <summary>
        /// Get-only and built with the object, so it is never null, though callers can still add
        /// and remove entries.
        /// </summary>
        public Dictionary<string, BarcodeProduct> BarcodeProducts { get; } = new Dictionary<string, BarcodeProduct>();
    }
}
