/*
 * The engine-side contract for the update manager. Every method returns an ErrorList and hands
 * back its data through out parameters. Downloads and messages come as read-only collections, and
 * the subscription state comes as a string.
 */
using System;
using System.Collections.ObjectModel;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.UpdateServices.Proxy.ComponentModel
{
    /// <summary>
    /// The update manager service as the engine reaches it.
    /// </summary>
    public interface IUpdateManagerService
    {
        ErrorList ForceScheduleEvent(string eventName, out bool isRunning);
        ErrorList GetDownloadState(out ReadOnlyCollection<IDownloadData> downloads);
        ErrorList GetSubscriptionState(out DateTime lastRun, out string subscriptionState);
        ErrorList ForceSubscriptionPublish();
        ErrorList ExecuteCommand(string command, out ReadOnlyCollection<string> messages);
    }
}
