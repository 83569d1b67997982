/*
 * Holds one hardware job's id, status, label, priority, program name, start time and execution
 * time, all kept as strings that can be set only within the assembly.
 */
using Brarito.HardwareServices.Proxy.ComponentModel;

namespace Brarito.HardwareServices.Proxy
{
	internal class HardwareJob : IHardwareJob
	{
		#region Implementation of IHardwareJob

		public string ID { get; internal set; }
		public string Status { get; internal set; }
		public string Label { get; internal set; }
		public string Priority { get; internal set; }
		public string ProgramName { get; internal set; }
		public string StartTime { get; internal set; }
		public string ExecutionTime { get; internal set; }

		#endregion
	}
}
