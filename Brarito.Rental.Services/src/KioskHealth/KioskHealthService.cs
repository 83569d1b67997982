/*
 * Holds a list of health items and forwards Start, Stop and Restart to each of them in list order,
 * so items must be registered through AddHealthItem before Start for Start to reach them. Start
 * reads the active flag from configuration first and goes no further when it is off; Stop and
 * Restart do not check that flag. An exception from any item is caught and logged, and because
 * List.ForEach stops at the first throw, items after the failing one are skipped in that call.
 */
namespace Brarito.Rental.Services.KioskHealth
{
    using System;
    using System.Collections.Generic;
    using Brarito.Core;
    using Brarito.Rental.Model.KioskEvents;
    using Brarito.Rental.Model.KioskHealth;
    using Brarito.Rental.Services.Configuration;

    public class KioskHealthService : IKioskHealthService
    {
        private IKioskEventService _kioskEvents;
        /// <summary>
        /// Only Start sets this, through ReadConfiguration; it begins false, so until Start runs
        /// nothing treats the service as active.
        /// </summary>
        private bool _kioskHealthActive = false;
        private List<IKioskHealthItem> _kioskHealthItems = new List<IKioskHealthItem>();

        public KioskHealthService(IKioskEventService kioskEvents)
        {
            _kioskEvents = kioskEvents;
        }

        /// <summary>
        /// Start the health for the kiosk
        /// </summary>
        public void Start()
        {
            try
            {
                ReadConfiguration();

                if (!_kioskHealthActive)
                {
                    LogHelper.Instance.Log("KioskHealthService is not active");
                    return;
                }

                LogHelper.Instance.Log("KioskHealthService.Start");

                _kioskHealthItems.ForEach(hi => hi.Start());
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("KioskHealthService.Start - exception occurred", ex);
            }
        }

        /// <summary>
        /// Stop the health for the kiosk
        /// </summary>
        public void Stop()
        {
            try
            {
                LogHelper.Instance.Log("KioskHealthService.Stop");
                _kioskHealthItems.ForEach(hi => hi.Stop());
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("KioskHealthService.Stop - exception occured", ex);
            }
        }

        /// <summary>
        /// Restart the health for the kiosk
        /// </summary>
        public void Restart()
        {
            try
            {
                LogHelper.Instance.Log("KioskHealthService.ReStart");
                _kioskHealthItems.ForEach(hi => hi.Restart());
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("KioskHealthService.Restart - exception occured", ex);
            }
        }

        /// <summary>
        /// Add a health item to the collection of kiosk health items.
        /// </summary>
        /// <param name="healthItem"></param>
        /// <returns></returns>
        public IKioskHealthItem AddHealthItem(IKioskHealthItem healthItem)
        {
            // There is no null or duplicate check: adding the same item twice means it receives
            // each Start, Stop and Restart twice. Returning the argument lets a caller register an
            // item and keep the reference in one expression.
            _kioskHealthItems.Add(healthItem);
            return healthItem;
        }

        /// <summary>
        /// Read settings from configuration
        /// </summary>
        private void ReadConfiguration()
        {
            // Read on every Start, so a configuration change takes effect on the next Start.
            _kioskHealthActive = Services.Configuration.Configuration.Instance.Current.KioskHealth.KioskHealthActive;
            LogHelper.Instance.Log("KioskHealthService Active {0}", _kioskHealthActive);
        }
    }
}
