/*
 * One scheduled job: its name, label, cron expression, the function and program it calls, and its
 * misfire instruction.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public interface ISchedulerEntry
    {
        string JobName { get; }
        string Label { get; }
        string CronExpression { get; }
        string FunctionName { get; }
        string Program { get; }
        string MisfireInstruction { get; }
    }
}
