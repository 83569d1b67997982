/*
 * A job as the engine lists it; every field, times and priority included, arrives as a string.
 */
namespace Brarito.HardwareServices.Proxy.ComponentModel
{
    public interface IHardwareJob
    {
        string ID { get; }
        string Status { get; }
        string Label { get; }
        string Priority { get; }
        string ProgramName { get; }
        string StartTime { get; }
        string ExecutionTime { get; }
    }
}
