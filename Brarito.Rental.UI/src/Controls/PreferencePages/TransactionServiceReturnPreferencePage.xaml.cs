/*
 * Shows and edits the configuration flag that decides whether returns are sent to the kiosk client
 * service, and lets an operator send one return built from the form fields through the inventory
 * service. LoadValues copies the flag into the checkbox. Both the checkbox click handler and
 * SaveValues write it back, so a click changes the configuration at once, before any save.
 * SendReturnClicked reads the combo box and text boxes, and only calls Return when the deck and
 * slot parse as integers.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.Rental.UI.Controls.PreferencePages
{
    public partial class TransactionServiceReturnPreferencePage : UserControl, IPreferencePageHost
    {
        public TransactionServiceReturnPreferencePage()
        {
            InitializeComponent();
        }

        public void LoadValues(IPreferencePage preferencePage)
        {
            IConfiguration configuration = ServiceLocator.Instance.GetService<IConfiguration>();
            UseTransactionServiceCheckBox.IsChecked = configuration.SendReturnToKioskClientService;
        }

        public bool SaveValues(IPreferencePage preferencePage)
        {
            IConfiguration configuration = ServiceLocator.Instance.GetService<IConfiguration>();
            // IsChecked is a nullable bool, so an unset (null) checkbox is saved as false.
            configuration.SendReturnToKioskClientService = UseTransactionServiceCheckBox.IsChecked ?? false;
            // Always reports success, because no input on this page can fail validation.
            return true;
        }

        private void UseTransactionServiceClicked(object sender, RoutedEventArgs args)
        {
            IConfiguration configuration = ServiceLocator.Instance.GetService<IConfiguration>();
            configuration.SendReturnToKioskClientService = UseTransactionServiceCheckBox.IsChecked ?? false;            
        }

        private void SendReturnClicked(object sender, RoutedEventArgs args)
        {
            IInventoryServices iService = ServiceLocator.Instance.GetService<IInventoryServices>();
            string storeNumber = ServiceLocator.Instance.GetService<IStoreServices>().StoreNumberString;

            // Selected text that matches no ReturnType name, in any letter case, becomes
            // ReturnType.Unknown.
            ReturnType returnType = Enum<ReturnType>.ParseIgnoringCase(ReturnTypeComboBox.SelectedValue.ToString(), ReturnType.Unknown);
            string barcode = BarcodeTextbox.Text;
            // Empty or non-numeric deck or slot text sends nothing.
            int deck;
            int slot;
            if (!Int32.TryParse(DeckTextbox.Text, out deck) || !Int32.TryParse(SlotTextbox.Text, out slot))
                return;
            // The scan time is the local current time, formatted with the current culture's
            // default date and time pattern.
            string scannedDateTime = DateTime.Now.ToString();
            bool failedSecurityRead = FailedSecurityReadCheckBox.IsChecked ?? false;
            string fraudFilename = FraudFilenameTextbox.Text;

            iService.Return(storeNumber, returnType, barcode, deck, slot, scannedDateTime, failedSecurityRead, fraudFilename, null);
        }
    }
}
