using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    public delegate void NavigateUrlCallback(string browseType, string url);

    /// <summary>
    /// Called when a setting changes: store is "machine" or "user", action e.g. "set".
    /// </summary>
    public delegate void ConfigurationCallback(string store, string action, string path, string key, object newValue);

    public enum TouchScreenState
    {
        IS_ON,
        IS_OFF,
        Unknown
    }

    public interface IEnvironmentNotificationService
    {
        bool CheckCardReader { get; }
        bool HasValidCardReader { get; }
        void DetectCardReaderAndRegisterTrackDataService();
        void LaunchSecureBrowser(Dictionary<string, string> approvedUrls, NavigateUrlCallback navigateUrlCallback);
        void RegisterConfigurationCallback(string name, ConfigurationCallback callback);
        void UnregisterConfigurationCallback(string name);
        void ToggleTouchScreen();
        TouchScreenState TouchScreenStatus();
        string TouchScreenDriver();

        /// <summary>
        /// Whether a track data service is registered, and the kind the last one that went away was.
        /// </summary>
        bool IsTrackDataServiceRegistered { get; }
        bool PreviousTrackDataServiceWasDeviceServiceTrackDataService { get; }
        bool PreviousTrackDataServiceWasClassicTrackDataService { get; }

        /// <summary>
        /// Called when card reader detection finds a reader, loses one (with the track data service it had), finds
        /// the reader tampered, or the engine finds its database corrupt.
        /// </summary>
        void RegisterCardReaderConnectedCallback(System.Action callback);
        void RegisterCardReaderDisconnectedCallback(System.Action<ITrackDataService> callback);
        void RegisterTamperedCardReaderCallback(System.Action callback);
        void RegisterCorruptDbCallback(System.Action callback);
        void RaiseCorruptDb();
    }
}
