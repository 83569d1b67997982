namespace Brarito.Rental.Model.EngineApplication
{
	/// <summary>
	/// Shuts the kiosk engine down on request of the engine API.
	/// </summary>
	public interface IEngineApplicationService
	{
		int ProcessId { get; }
		PerformShutdownResponse PerformShutdown();
	}

	/// <summary>
	/// The answer to a shutdown request; Error is empty when the shutdown was accepted.
	/// </summary>
	public class PerformShutdownResponse
	{
		public int? ProcessId { get; set; }
		public string Error { get; set; }
	}
}
