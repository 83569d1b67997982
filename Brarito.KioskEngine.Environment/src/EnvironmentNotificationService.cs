using System.Collections.Generic;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment.CardDataReader;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Tells the scripts of changes around the engine: a change of a machine or user setting runs each registered
    /// configuration callback on the script thread; it finds the card reader and keeps the touch screen's state.
    /// The secure browser and the touch-screen driver are devices of the kiosk's Windows set-up: stand-ins here
    /// (the browser is not opened, the touch screen only switches its state).
    /// </summary>
    public class EnvironmentNotificationService : IEnvironmentNotificationService
    {
        private readonly Dictionary<string, ConfigurationCallback> m_callbacks = new Dictionary<string, ConfigurationCallback>();
        private readonly ICallbackService m_engineCallbacks;
        private TouchScreenState m_touchScreen = TouchScreenState.IS_ON;

        public EnvironmentNotificationService(ICallbackService engineCallbacks, SettingsStore machine, SettingsStore user)
        {
            m_engineCallbacks = engineCallbacks;
            machine.Changed += (action, path, key, value) => Notify("machine", action, path, key, value);
            user.Changed += (action, path, key, value) => Notify("user", action, path, key, value);
        }

        /// <summary>
        /// The machine setting Kiosk Engine\CheckCardReader (checked unless set false).
        /// </summary>
        public bool CheckCardReader
        {
            get { return ServiceLocator.Instance.GetService<IMachineSettingsStore>()?.GetValue("Kiosk Engine", "CheckCardReader", true) ?? true; }
        }

        public bool HasValidCardReader { get; private set; }

        /// <summary>
        /// A USB card reader attached, or the device service's reader connected.
        /// </summary>
        public void DetectCardReaderAndRegisterTrackDataService()
        {
            bool usbReader = CardReaderDetector.IsUSBCardReaderAttached();
            var deviceService = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
            bool hadReader = HasValidCardReader;
            HasValidCardReader = usbReader || (deviceService?.IsCardReaderConnected ?? false);
            LogHelper.Instance.Log("Card reader found: {0}", HasValidCardReader);
            if (deviceService?.IsCardReaderTampered ?? false)
                m_tamperedCardReader?.Invoke();
            if (usbReader && !IsTrackDataServiceRegistered)
                ServiceLocator.Instance.AddService(typeof(ITrackDataService), new CardDataReader.ClassicTrackDataService());
            if (HasValidCardReader && !hadReader)
                m_cardReaderConnected?.Invoke();
            if (!HasValidCardReader && IsTrackDataServiceRegistered)
            {
                var previous = ServiceLocator.Instance.GetService<ITrackDataService>();
                PreviousTrackDataServiceWasDeviceServiceTrackDataService = previous is ComponentModel.TrackData.IDeviceServiceTrackDataService;
                PreviousTrackDataServiceWasClassicTrackDataService = previous is ComponentModel.TrackData.IClassicTrackDataService;
                ServiceLocator.Instance.RemoveService(typeof(ITrackDataService));
                m_cardReaderDisconnected?.Invoke(previous);
            }
        }

        public bool IsTrackDataServiceRegistered
        {
            get { return ServiceLocator.Instance.GetService<ITrackDataService>() != null; }
        }

        public bool PreviousTrackDataServiceWasDeviceServiceTrackDataService { get; private set; }
        public bool PreviousTrackDataServiceWasClassicTrackDataService { get; private set; }

        private System.Action m_cardReaderConnected;
        private System.Action<ITrackDataService> m_cardReaderDisconnected;
        private System.Action m_tamperedCardReader;
        private System.Action m_corruptDb;

        public void RegisterCardReaderConnectedCallback(System.Action callback)
        {
            m_cardReaderConnected = callback;
        }

        public void RegisterCardReaderDisconnectedCallback(System.Action<ITrackDataService> callback)
        {
            m_cardReaderDisconnected = callback;
        }

        public void RegisterTamperedCardReaderCallback(System.Action callback)
        {
            m_tamperedCardReader = callback;
        }

        /// <summary>
        /// The engine's stores are files it rewrites whole, so nothing here finds one corrupt; the callback runs
        /// when a caller that failed to read its data raises it.
        /// </summary>
        public void RegisterCorruptDbCallback(System.Action callback)
        {
            m_corruptDb = callback;
        }

        public void RaiseCorruptDb()
        {
            m_corruptDb?.Invoke();
        }

        public void LaunchSecureBrowser(Dictionary<string, string> approvedUrls, NavigateUrlCallback navigateUrlCallback)
        {
            LogHelper.Instance.Log("Secure browser (stand-in, not opened) for {0} approved URLs.", approvedUrls?.Count ?? 0);
        }

        public void RegisterConfigurationCallback(string name, ConfigurationCallback callback)
        {
            lock (m_callbacks)
                m_callbacks[name] = callback;
        }

        public void UnregisterConfigurationCallback(string name)
        {
            lock (m_callbacks)
                m_callbacks.Remove(name);
        }

        public void ToggleTouchScreen()
        {
            m_touchScreen = m_touchScreen == TouchScreenState.IS_ON ? TouchScreenState.IS_OFF : TouchScreenState.IS_ON;
        }

        public TouchScreenState TouchScreenStatus()
        {
            return m_touchScreen;
        }

        public string TouchScreenDriver()
        {
            return "Stand-in touch screen";
        }

        private void Notify(string store, string action, string path, string key, object value)
        {
            List<ConfigurationCallback> callbacks;
            lock (m_callbacks)
                callbacks = new List<ConfigurationCallback>(m_callbacks.Values);
            foreach (ConfigurationCallback callback in callbacks)
                m_engineCallbacks.EnqueueCallback(new ActionCallback("configuration changed", () => callback(store, action, path, key, value)));
        }
    }
}
