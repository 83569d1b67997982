/*
 * Queues one statistic as a name and value pair.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public interface IKernelHelperService
    {
        void EnqueueStatistic(string name, string value);
    }
}
