/*
 * Response shapes for the inventory calls: merchandizing orders, status updates with the barcodes
 * that failed, and title counts for several kiosks under one message id.
 */
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskClientService.Inventory
{
    public interface IGetMerchandizingOrdersResponse
    {
        bool Success { get; }

        List<MerchandizingOrder> MerchandizingOrders { get; }
    }

    public interface IUpdateMerchandizingStatusResponse
    {
        bool Success { get; }

        /// <summary>
        /// Holds the updates that were not applied, in the same MerchStatusUpdate shape as the ones
        /// sent.
        /// </summary>
        List<MerchStatusUpdate> FailedBarcodes { get; }

        string Error { get; }
    }

    public interface IKioskTitlesCountResponse
    {
        Guid MessageId { get; }

        List<_KioskTitlesCount> KioskTitlesCount { get; }
    }

    /// <summary>
    /// Titles in stock at one kiosk: title id to disc count.
    /// </summary>
    public class _KioskTitlesCount
    {
        public long KioskId { get; set; }

        /// <summary>
        /// A public field rather than a property, created empty so entries can be added without a
        /// null check.
        /// </summary>
        public Dictionary<long, int> TitlesCount = new Dictionary<long, int>();
    }
}
