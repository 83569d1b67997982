/*
 * Singleton whose construction registers the AddKioskSessionJson processor with the queue service
 * when one is found, so queued session messages reach the proxy. Otherwise it only logs an error.
 */
using Brarito.Core;
using Brarito.KioskDataServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskDataServices.Proxy
{
    public class KioskSessionJsonAnalyticsService : IKioskSessionJsonAnalyticsService
    {
        public static KioskSessionJsonAnalyticsService Instance
        {
            get { return Singleton<KioskSessionJsonAnalyticsService>.Instance; }
        }

        private KioskSessionJsonAnalyticsService()
        {
            var queueService = ServiceLocator.Instance.GetService<IQueueService>();

            if (queueService != null)
            {
                queueService.RegisterMessageProcessorService(new AddKioskSessionJsonMessageProcessorService());

                return;
            }

            // Reached only when no queue service is available, in which case no processor is
            // registered.
            LogHelper.Instance.Log("Error in KioskSessionAnalyticsServices.RegisterWithQueueService.  Unable to find QueueService.");
        }
    }
}
