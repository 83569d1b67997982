/*
 * One correction run: its device kind (Arcus, router or touchscreen), the program that ran it,
 * whether it succeeded, and when.
 */
using System;

namespace Brarito.HAL.Component.Model
{
    public enum HardwareCorrectionStatistic
    {
        Arcus,
        Router,
        Touchscreen
    }

    public interface IHardwareCorrectionStatistic
    {
        HardwareCorrectionStatistic Statistic { get; }
        string ProgramName { get; }
        bool CorrectionOk { get; }
        DateTime CorrectionTime { get; }
    }
}
