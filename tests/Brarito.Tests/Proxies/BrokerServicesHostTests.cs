/*
 * Tests the broker services extension by standing in for the machine settings store and the
 * preference service. The settings store sits on a temporary folder, and the preference service
 * stub captures the page host when the general page is registered. The constructor then loads the
 * host, and the tests drive the captured page by setting box text and raising the protected Leave
 * handler through reflection. Results are read back through a second store on the same folder or
 * through the proxy singleton.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Brarito.BrokerServices.KernelExtension;
using Brarito.BrokerServices.Proxy;
using Brarito.BrokerServices.Proxy.ComponentModel;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Xunit;

namespace Brarito.Tests.Proxies
{
    /// <summary>
    /// The broker services extension (001) registers the reservation services and its preference page, whose boxes
    /// write the broker's URL and timeout to the machine settings when they lose focus.
    /// </summary>
    [Collection("Kiosk engine")]
    public class BrokerServicesHostTests : IDisposable
    {
        /// <summary>
        /// A GUID-named folder for each test instance, so settings written by one test never reach
        /// another.
        /// </summary>
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "broker-host-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set only by the preference service stub when the host registers its general page for all
        /// devices; if that never happens it stays null, which the null-conditional in Dispose
        /// tolerates.
        /// </summary>
        private IPreferencePageHost m_page;

        public BrokerServicesHostTests()
        {
            // Registered before Load so the page's writes land in the temporary folder.
            ServiceLocator.Instance.AddService(typeof(IMachineSettingsStore), new MachineSettingsStore(m_dataPath));
            // The stub gets each call's member name and arguments; it relies on argument 0 being
            // the page name, 3 the target and 4 the page host.
            ServiceLocator.Instance.AddService(typeof(IPreferenceService), Stub<IPreferenceService>.Of((name, args) =>
            {
                if ((string)args[0] == "BrokerServices_General" && (PreferencePageTarget)args[3] == PreferencePageTarget.AllDevices)
                    m_page = (IPreferencePageHost)args[4];
                return null;
            }));
            // Any entry in Load's result fails construction, and so fails every test in the class.
            Assert.Empty(new BrokerServicesHost().Load());
        }

        public void Dispose()
        {
            ServiceLocator.Instance.RemoveService(typeof(IPreferenceService));
            ServiceLocator.Instance.RemoveService(typeof(IMachineSettingsStore));
            ((Control)m_page)?.Dispose();
            if (Directory.Exists(m_dataPath))
                Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public void PreferencePageSavesUrlAndTimeoutToMachineSettings()
        {
            // Load must have registered the reservation proxy singleton itself as the
            // IReservationServices service.
            Assert.Same(ReservationServicesProxy.Instance, ServiceLocator.Instance.GetService<IReservationServices>());
            Leave("m_brokerServicesUrlTextBox", "http://broker:8080/");
            Leave("m_brokerServicesTimeoutTextBox", "45000");

            // A fresh store on the same folder shows the values were persisted, not merely held by
            // the first store.
            var settings = new MachineSettingsStore(m_dataPath);
            Assert.Equal("http://broker:8080/", settings.GetValue<string>("Remote Services\\Reservation Services", "BrokerServicesUrl"));
            Assert.Equal(45000, settings.GetValue<int>("Remote Services\\Reservation Services", "BrokerServicesTimeout"));
        }

        [Fact]
        public void EmptyUrlAndNonNumericTimeoutKeepTheSavedValues()
        {
            // Seeds the proxy; LoadValues(null) then copies these into the boxes, as the timeout
            // box check shows.
            BrokerServicesProxy.Instance.Url = "http://broker:8080/";
            BrokerServicesProxy.Instance.Timeout = 45000;
            m_page.LoadValues(null);
            Assert.Equal("45000", Box("m_brokerServicesTimeoutTextBox").Text);

            // An empty URL and the non-numeric "soon" are rejected on leave, so the proxy keeps
            // the seeded URL and 45000.
            Leave("m_brokerServicesUrlTextBox", "");
            Leave("m_brokerServicesTimeoutTextBox", "soon");
            Assert.Equal("http://broker:8080/", BrokerServicesProxy.Instance.Url);
            Assert.Equal(45000, BrokerServicesProxy.Instance.Timeout);
        }

        private TextBox Box(string name)
        {
            // Searches all nested controls (true) and takes the first match; if no box has the
            // name, indexing throws.
            return (TextBox)((Control)m_page).Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Types the text into the box and moves the focus away from it.
        /// </summary>
        private void Leave(string name, string text)
        {
            var box = Box(name);
            box.Text = text;
            // OnLeave is protected on Control, so reflection raises Leave without a shown form or
            // real focus.
            typeof(Control).GetMethod("OnLeave", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
        }
    }
}
