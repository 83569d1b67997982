/*
 * Gives LogHelper a LogInformation method that forwards the message to Log.
 */
using Brarito.Core;

namespace Brarito.Rental.Services.App
{
	public static class LoggerExtensions
	{
		public static void LogInformation(this LogHelper logHelper, string message)
		{
			logHelper.Log(message);
		}
	}
}
