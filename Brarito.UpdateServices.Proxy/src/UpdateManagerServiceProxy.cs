using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.UpdateManager.Client;
using Brarito.UpdateManager.ComponentModel;
using Brarito.UpdateServices.Proxy.ComponentModel;

namespace Brarito.UpdateServices.Proxy
{
    /// <summary>
    /// Wrapper for calls to the update manager client service
    /// </summary>
    public class UpdateManagerServiceProxy : IUpdateManagerService
    {
        /// <summary>
        /// The client connection is static and shared by every call; ResetService disposes it and
        /// builds a new one from the current Url and Timeout.
        /// </summary>
        private static UpdateManager.Client.UpdateManagerService m_service;
        /// <summary>
        /// The value is in milliseconds, so 600000 is a 10 minute timeout; it is used only when
        /// machine settings hold no value.
        /// </summary>
        internal const int DefaultUpdateServiceTimeout = 600000;
        internal const string DefaultUpdateServiceUrl = "rcp://localhost:7004"; 

        /// <summary>
        /// Singleton access method
        /// </summary>
        public static UpdateManagerServiceProxy Instance => Singleton<UpdateManagerServiceProxy>.Instance;

        /// <summary>
        /// Initialize the the component
        /// </summary>
        /// <returns></returns>
        public ErrorList Initialize()
        {
            // Initialize must run before any other method, because until then m_service is null
            // and every call on it throws.
            ResetService();
            ServiceLocator.Instance.AddService(typeof (IUpdateManagerService), Instance);
            return new ErrorList();
        }

        /// <summary>
        /// Forces the jobs for a given event to run
        /// </summary>
        /// <param name="eventName">Name of the event to run</param>
        /// <param name="isRunning">Out: True if successful, false if not</param>
        /// <returns></returns>
        public ErrorList ForceScheduleEvent(string eventName, out bool isRunning)
        {
            // Errors reported by the remote service are turned into local errors, but exceptions
            // raised by the client call itself are not caught.
            return MakeLocalErrorList(m_service.ForceScheduleEvent(eventName, out isRunning).Errors);
        }

        /// <summary>
        /// Gets a list of the current downloads being processed by the Update Manager
        /// </summary>
        /// <param name="downloads">A read-only collection of Download data</param>
        /// <returns></returns>
        public ErrorList GetDownloadState(out ReadOnlyCollection<IDownloadData> downloads)
        {
            List<Download> clientDownloadList;
            List<IDownloadData> downloadList = new List<IDownloadData>();
            var commandResult = m_service.GetCurrentDownloads(out clientDownloadList);
            // clientDownloadList is read even when commandResult reports errors, so the client has
            // to set it in every case.
            foreach (var client in clientDownloadList)
            {
                downloadList.Add(new DownloadData
                {
                    Id = client.ID,
                    Name = client.Name,
                    Owner = client.Owner,
                    Status = client.Status.ToString(),
                    JobType = client.JobType.ToString(),
                    TotalBytes = client.TotalBytes,
                    StartTime = client.StartTime,
                    FinishTime = client.FinishTime,
                    ModifiedTime = client.ModifiedTime,
                    TotalBytesTransferred = client.TotalBytesTransfered
                });
            }
            // The list is wrapped read-only and the remote errors are returned alongside it; a
            // list with some entries can still come with errors.
            downloads = downloadList.AsReadOnly();
            return MakeLocalErrorList(commandResult.Errors);
        }

        /// <summary>
        /// Gets the time that Dvd flat files were generated, the Global Subscription Host State
        /// </summary>
        /// <param name="lastRun"></param>
        /// <param name="subscriptionState"></param>
        /// <returns></returns>
        public ErrorList GetSubscriptionState(out DateTime lastRun, out string subscriptionState)
        {
            SubscriptionState tempState;
            var cmdResult = m_service.GetDvdDataState(out lastRun, out tempState);
            // The enum is passed on as its name string so callers do not depend on the client
            // assembly's enum.
            subscriptionState = tempState.ToString();
            return MakeLocalErrorList(cmdResult.Errors);
        }

        /// <summary>
        /// Providing a method for forcing the publish of flat files.
        /// </summary>
        /// <returns></returns>
        public ErrorList ForceSubscriptionPublish()
        {
            return MakeLocalErrorList(m_service.ForceDvdDataPublish().Errors);
        }

        /// <summary>
        /// Execute the command string and returns a list of messages
        /// </summary>
        /// <param name="command"></param>
        /// <param name="messages"></param>
        /// <returns></returns>
        public ErrorList ExecuteCommand(string command, out ReadOnlyCollection<string> messages)
        {
            var commandResult = m_service.ExecuteCommandString(command);
            messages = commandResult.CommandMessages.AsReadOnly();
            return MakeLocalErrorList(commandResult.Errors);
        }

        /// <summary>
        /// Get/Set the remote service timeout setting (millis)
        /// </summary>
        public int Timeout
        {
            // Connection settings live in machine settings under "Remote Services\Store Services",
            // so they persist across restarts; each read goes back to the store.
            get { return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<int>("Remote Services\\Store Services", "UpdateManagerServiceTimeout", DefaultUpdateServiceTimeout); }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<int>("Remote Services\\Store Services", "UpdateManagerServiceTimeout", value);
                // Saving a setting rebuilds the connection straight away, so the new value applies
                // to the next call.
                ResetService();
            }
        }

        /// <summary>
        /// Get/Set the remote service URL setting
        /// </summary>
        public string Url
        {
            get { return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Remote Services\\Store Services", "UpdateManagerServiceURL", DefaultUpdateServiceUrl); }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<string>("Remote Services\\Store Services", "UpdateManagerServiceURL", value);
                ResetService();
            }
        }

        internal void ResetService()
        {
            // A failed Dispose is only logged, and a new connection is created anyway.
            try
            {
                if (m_service != null)
                {
                    m_service.Dispose();
                    m_service = null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An unhandled exception was raised in UpdateManagerServiceProxy.ResetService.",
                    ex);
            }
            // Url and Timeout are read from the store here, so a value set before Initialize is
            // picked up.
            m_service = UpdateManager.Client.UpdateManagerService.GetService(Url, Timeout);
        }

        private UpdateManagerServiceProxy()
        {
        }

        private static ErrorList MakeLocalErrorList(IEnumerable<IPC.Framework.Error> foreignErrors)
        {
            ErrorList errorList = new ErrorList();
            // Warnings stay warnings and errors stay errors; code, description and details are
            // copied unchanged.
            foreach (IPC.Framework.Error error in foreignErrors)
                errorList.Add(error.IsWarning ? Error.NewWarning(error.Code, error.Description, error.Details) : Error.NewError(error.Code, error.Description, error.Details));
            return errorList;
        }

        internal class DownloadData : IDownloadData
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public string Owner { get; set; }
            public string Status { get; set; }
            public string JobType { get; set; }
            public ulong TotalBytes { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime? FinishTime { get; set; }
            public DateTime ModifiedTime { get; set; }
            public ulong TotalBytesTransferred { get; set; }
        }
    }
}
