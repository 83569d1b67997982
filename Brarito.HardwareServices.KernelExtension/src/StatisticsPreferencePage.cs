/*
 * Lets an operator view and toggle the simulated reset behaviour of the hardware service, and
 * start router and touch-screen resets. LoadValues copies the service's flags into the check boxes
 * and binds the grid to its statistics list. After that, each CheckedChanged handler writes its
 * box straight back to the service, so changes apply at once and SaveValues has nothing to
 * persist. Every access casts the located IHardwareService to TestHardwareService, so any other
 * registered implementation makes these calls throw InvalidCastException.
 */
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.HardwareServices.TestProxy;
using Brarito.KioskEngine.ComponentModel;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Brarito.HardwareServices.KernelExtension
{

    public partial class StatisticsPreferencePage : UserControl, IPreferencePageHost
    {

        /// <summary>
        /// Holds the list that the service's HardwareCorrectionStatistics returned on the last
        /// LoadValues; the grid is bound to this same instance.
        /// </summary>
        private BindingList<IHardwareCorrectionStatistic> _data;

        public StatisticsPreferencePage()
        {
            InitializeComponent();
        }

        public void LoadValues(IPreferencePage preferencePage)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();

            // Setting Checked here raises the matching CheckedChanged handler below whenever the
            // value differs, and that handler writes the just-read value back to the service.
            m_routerResetEnabled.Checked = ((TestHardwareService) service).IsRouterResetEnabled;
            m_routerResetSuccessful.Checked = ((TestHardwareService) service).RouterResetSuccessful;
            m_touchScreenResetSuccessful.Checked = ((TestHardwareService) service).TouchScreenResetSuccessful;
            m_arcusResetSuccessful.Checked = ((TestHardwareService) service).ArcusResetSuccessful;
            m_arcusResetOnVend.Checked = ((TestHardwareService) service).ArcusResetOnVend;
            m_ArcusResetOnReturn.Checked = ((TestHardwareService) service).ArcusResetOnReturn;

            // Binding a BindingList lets the grid follow additions and removals raised through
            // that list.
            _data = ((TestHardwareService) service).HardwareCorrectionStatistics;
            m_statsList.DataSource = _data;

        }

        public bool SaveValues(IPreferencePage preferencePage)
        {
            // Returns true with nothing to store, because each check box handler has already
            // pushed its value to the service.
            return true;
        }

        void OnRouterResetChanged(object sender, EventArgs e)
        {
            ((TestHardwareService)ServiceLocator.Instance.GetService<IHardwareService>()).IsRouterResetEnabled = m_routerResetEnabled.Checked;
        }

        private void OnRouterResetSuccessfulChanged(object sender, EventArgs e)
        {
            ((TestHardwareService)ServiceLocator.Instance.GetService<IHardwareService>()).RouterResetSuccessful = m_routerResetSuccessful.Checked;
        }

        private void OnTouchScreenResetSuccessfulChanged(object sender, EventArgs e)
        {
            ((TestHardwareService)ServiceLocator.Instance.GetService<IHardwareService>()).TouchScreenResetSuccessful = m_touchScreenResetSuccessful.Checked;
        }

        private void OnArcusResetSuccessfulChanged(object sender, EventArgs e)
        {
            ((TestHardwareService)ServiceLocator.Instance.GetService<IHardwareService>()).ArcusResetSuccessful = m_arcusResetSuccessful.Checked;
        }

        private void OnArcusResetOnVendChanged(object sender, EventArgs e)
        {
            ((TestHardwareService)ServiceLocator.Instance.GetService<IHardwareService>()).ArcusResetOnVend = m_arcusResetOnVend.Checked;
        }

        private void OnArcusResetOnReturnChanged(object sender, EventArgs e)
        {
            ((TestHardwareService) ServiceLocator.Instance.GetService<IHardwareService>()).ArcusResetOnReturn =
                m_ArcusResetOnReturn.Checked;
        }

        private void OnResetTouchScreen(object sender, EventArgs e)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            var jobId = (string)null;
            // The first callback discards progress messages and the second logs each reported
            // status.
            service.ResetTouchScreenController((jobIdentity, dateTime, message) => { }, (jobIdentity, status) => LogHelper.Instance.Log(string.Format("Message: {0}", status)), out jobId);
        }

        private void OnResetRouter(object sender, EventArgs e)
        {
            var service = ServiceLocator.Instance.GetService<IHardwareService>();
            var jobId = (string) null;
            // Uses the same callback pattern as the touch-screen reset: progress is ignored and
            // status is logged.
            service.PowerCycleRouter((jobIdentity, dateTime, message) => { }, (jobIdentity, status) => LogHelper.Instance.Log(string.Format("Message: {0}", status)), out jobId);
        }
    }

}
