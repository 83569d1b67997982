using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brarito.Core;
using Brarito.IPC.Framework;
using Brarito.UpdateManager.ComponentModel;

namespace Brarito.UpdateManager.Client
{
    /// <summary>
    /// The update manager service reached over rcp://. Each call sends one command line; the out values are set
    /// in every case, from the answer's messages when the call succeeded.
    /// </summary>
    public class UpdateManagerService : IDisposable
    {
        private readonly IPCServiceClient m_client;

        private UpdateManagerService(IPCServiceClient client)
        {
            m_client = client;
        }

        public static UpdateManagerService GetService(string url, int timeout)
        {
            return new UpdateManagerService(new IPCServiceClient(IPCProtocol.Parse(url), timeout));
        }

        public CommandResult ForceScheduleEvent(string eventName, out bool isRunning)
        {
            CommandResult result = m_client.ExecuteCommand(string.Format("schedule force-event \"{0}\"", eventName));
            isRunning = result.CommandMessages.Count > 0 && bool.Parse(result.CommandMessages[0]);
            return result;
        }

        /// <summary>
        /// The answer holds one download per message, as JSON.
        /// </summary>
        public CommandResult GetCurrentDownloads(out List<Download> downloads)
        {
            CommandResult result = m_client.ExecuteCommand("download list");
            downloads = result.CommandMessages.Select(m => m.ToObject<Download>()).ToList();
            return result;
        }

        /// <summary>
        /// The answer holds the last publish time (round-trip format) and the state name.
        /// </summary>
        public CommandResult GetDvdDataState(out DateTime lastRun, out SubscriptionState state)
        {
            CommandResult result = m_client.ExecuteCommand("dvd-data state");
            lastRun = DateTime.MinValue;
            state = SubscriptionState.Unknown;
            if (result.CommandMessages.Count == 2)
            {
                lastRun = DateTime.Parse(result.CommandMessages[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                state = (SubscriptionState)Enum.Parse(typeof(SubscriptionState), result.CommandMessages[1], true);
            }
            return result;
        }

        public CommandResult ForceDvdDataPublish()
        {
            return m_client.ExecuteCommand("dvd-data publish");
        }

        public CommandResult ExecuteCommandString(string command)
        {
            return m_client.ExecuteCommand(command);
        }

        /// <summary>
        /// Each call opens and closes its own connection, so nothing is held between calls.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
