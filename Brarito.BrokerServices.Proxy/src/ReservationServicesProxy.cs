using System.Collections.Generic;
using Brarito.BrokerServices.Proxy.ComponentModel;
using Brarito.Core;

namespace Brarito.BrokerServices.Proxy
{
    /// <summary>
    /// The reservation services at the broker. Its connection settings are BrokerServicesProxy's, read at each use.
    /// </summary>
    public class ReservationServicesProxy : IReservationServices
    {
        public static ReservationServicesProxy Instance
        {
            get { return Singleton<ReservationServicesProxy>.Instance; }
        }

        private ReservationServicesProxy()
        {
        }

        /// <summary>
        /// True while no reservation call is in flight; the proxy makes no call of its own yet, so it never holds a
        /// bundle switch back.
        /// </summary>
        public bool CanSwitch()
        {
            return true;
        }

        /// <summary>
        /// The proxy keeps no connection or state between uses, so a reset has nothing to drop.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// The store, prices and callbacks given at registration; the broker's requests are answered through them.
        /// </summary>
        public string StoreId { get; private set; }
        public IDictionary<string, IDictionary<string, IDictionary<string, decimal>>> Prices { get; private set; }
        public CreateReservationCallback CreateReservation { get; private set; }
        public CancelReservationCallback CancelReservation { get; private set; }

        public void Register(string storeId, IDictionary<string, IDictionary<string, IDictionary<string, decimal>>> prices, CreateReservationCallback createReservation, CancelReservationCallback cancelReservation)
        {
            LogHelper.Instance.Log($"Registering store {storeId} with the reservation broker");
            StoreId = storeId;
            Prices = prices;
            CreateReservation = createReservation;
            CancelReservation = cancelReservation;
        }

        public IReservationResult NewReservationResult()
        {
            return new Result();
        }

        public IReservedItem NewReservedItem()
        {
            return new ReservedItem();
        }

        public ILocalCancelReservationResult NewCancelReservationResult()
        {
            return new Result();
        }

        private class Result : IReservationResult, ILocalCancelReservationResult
        {
            public bool Success { get; set; }
            public string ErrorMessage { get; set; }
            public List<IReservedItem> Items { get; set; }
        }

        private class ReservedItem : IReservedItem
        {
            public string Barcode { get; set; }
            public int ProductId { get; set; }
        }
    }
}
