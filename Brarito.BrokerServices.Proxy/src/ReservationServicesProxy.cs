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
    }
}
