using System;

namespace Brarito.HardwareServices.Proxy.ComponentModel
{
    /// <summary>
    /// The kinds of correction the HAL counts; the values are those of the HAL's HardwareCorrectionStatistic.
    /// </summary>
    public enum HardwareCorrectionStatisticType
    {
        Arcus,
        Router,
        Touchscreen
    }

    public interface IHardwareCorrectionStatistic
    {
        HardwareCorrectionStatisticType StatisticType { get; }
        string ProgramName { get; }
        bool CorrectionOk { get; }
        DateTime CorrectionTime { get; }
    }
}
