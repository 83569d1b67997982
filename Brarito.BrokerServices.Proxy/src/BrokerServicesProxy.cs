using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.BrokerServices.Proxy
{
    /// <summary>
    /// The broker service's address and call timeout (milliseconds), kept in the machine settings.
    /// </summary>
    public class BrokerServicesProxy
    {
        private const string SettingsPath = "Remote Services\\Reservation Services";
        internal const int DefaultTimeout = 30000;

        public static BrokerServicesProxy Instance
        {
            get { return Singleton<BrokerServicesProxy>.Instance; }
        }

        private BrokerServicesProxy()
        {
        }

        public string Url
        {
            get { return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>(SettingsPath, "BrokerServicesUrl", null); }
            set { ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue(SettingsPath, "BrokerServicesUrl", value); }
        }

        public int Timeout
        {
            get { return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue(SettingsPath, "BrokerServicesTimeout", DefaultTimeout); }
            set { ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue(SettingsPath, "BrokerServicesTimeout", value); }
        }
    }
}
