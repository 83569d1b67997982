/*
 * Wraps a HAL hardware correction statistic so it can be used through the proxy's statistic
 * interface while still meeting the HAL interface. Values are copied once, when the adapter is
 * built, and the statistic is kept both in its HAL form and converted to the proxy's type.
 */
#region Using Directives

using System;
using Brarito.HAL.Component.Model;
using HardwareCorrectionStatisticType =
	Brarito.HardwareServices.Proxy.ComponentModel.HardwareCorrectionStatisticType;
using IHardwareCorrectionStatistic =
	Brarito.HardwareServices.Proxy.ComponentModel.IHardwareCorrectionStatistic;

#endregion

namespace Brarito.HardwareServices.Proxy
{
	internal class HardwareCorrectionStatisticAdapter :
		IHardwareCorrectionStatistic, HAL.Component.Model.IHardwareCorrectionStatistic
	{
		/// <summary>
		/// Leaves every property at its default, and the get-only ones can never change afterwards.
		/// </summary>
		public HardwareCorrectionStatisticAdapter()
		{
		}

		public HardwareCorrectionStatisticAdapter(HAL.Component.Model.IHardwareCorrectionStatistic stat)
		{
			Statistic = stat.Statistic;
			// Converted with the plain cast in ToStatType, so both types must agree value for
			// value.
			StatisticType = stat.Statistic.ToStatType();
			ProgramName = stat.ProgramName;
			CorrectionOk = stat.CorrectionOk;
			CorrectionTime = stat.CorrectionTime;
		}

		public HardwareCorrectionStatisticType StatisticType { get; set; }
		public HardwareCorrectionStatistic Statistic { get; set; }
		public string ProgramName { get; }
		public bool CorrectionOk { get; }
		public DateTime CorrectionTime { get; }
	}
}
