/*
 * Lets an operator choose which PreposResultType the test hardware service reports for a vend.
 * LoadValues fills the combo box with every enum value and selects the current result. Each later
 * selection is written straight to the service.
 */
using System;
using System.Windows.Forms;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.HardwareServices.TestProxy;
using Brarito.HardwareServices.TestProxy.Common;
using Brarito.HardwareServices.TestProxy.Interfaces;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.HardwareServices.KernelExtension
{
    public partial class VendPreferencePage : UserControl, IPreferencePageHost
    {
        private readonly TestHardwareService _hardwareService;
        private readonly IInventoryTestService _inventoryService;
        /// <summary>
        /// Guards against change events raised while LoadValues binds and selects. Binding the data
        /// source selects the first enum value, which without this flag would overwrite VendResult
        /// before the stored value is read back.
        /// </summary>
        private bool _initializing = false;
        
        public VendPreferencePage()
        {
            InitializeComponent();
            // Resolved once here; the cast throws InvalidCastException if another IHardwareService
            // is registered.
            _hardwareService = (TestHardwareService)ServiceLocator.Instance.GetService<IHardwareService>();
            _inventoryService = ServiceLocator.Instance.GetService<IInventoryTestService>();
        }

        public bool SaveValues(IPreferencePage preferencePage)
        {
            return true;
        }

        public void LoadValues(IPreferencePage preferencePage)
        {
            _initializing = true;
            cmb_vendResult.DataSource = Enum.GetValues(typeof(PreposResultType));
            cmb_vendResult.SelectedItem = _hardwareService.VendResult;
            _initializing = false;
        }

        private void cmb_vendResult_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_initializing) return;
            _hardwareService.VendResult = (PreposResultType)cmb_vendResult.SelectedItem;
        }
    }
}
