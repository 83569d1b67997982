using System.Windows.Forms;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.HardwareServices.KernelExtension
{
    /// <summary>
    /// The test page for returns; the simulated hardware service has no return setting to show, so it holds
    /// nothing to load or save.
    /// </summary>
    public class ReturnPreferencePage : UserControl, IPreferencePageHost
    {
        public bool SaveValues(IPreferencePage preferencePage)
        {
            return true;
        }

        public void LoadValues(IPreferencePage preferencePage)
        {
        }
    }
}
