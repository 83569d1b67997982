/*
 * Converts between the HAL correction statistic type and the proxy's own statistic type with plain
 * casts, and wraps a sequence of HAL correction statistics into a read-only list of adapters that
 * expose them through the proxy's interface.
 */
#region Using Directives

using Brarito.HAL.Component.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using HardwareCorrectionStatisticType = Brarito.HardwareServices.Proxy.ComponentModel
	.HardwareCorrectionStatisticType;
using IHardwareCorrectionStatistic =
	Brarito.HardwareServices.Proxy.ComponentModel.IHardwareCorrectionStatistic;

#endregion

namespace Brarito.HardwareServices.Proxy
{
	internal static class Extensions
	{
		public static HardwareCorrectionStatisticType ToStatType(this HardwareCorrectionStatistic stat)
		{
			// The conversion is a plain cast with no lookup, so the two types must agree value for
			// value.
			return (HardwareCorrectionStatisticType)stat;
		}

		public static HardwareCorrectionStatistic ToStat(this HardwareCorrectionStatisticType type)
		{
			return (HardwareCorrectionStatistic)type;
		}

		public static ReadOnlyCollection<IHardwareCorrectionStatistic> ToStatList(
			this IEnumerable<HAL.Component.Model.IHardwareCorrectionStatistic>
				data)
		{
			var results = new List<IHardwareCorrectionStatistic>();
			// A null sequence yields an empty read-only list instead of an exception.
			if (data != null)
				data.ToList()
					.ForEach(x =>
						results.Add(new HardwareCorrectionStatisticAdapter(x)));
			return results.AsReadOnly();
		}
	}
}
