/*
 * Lets the user choose a screen resolution from those DisplayHelper reports as supported. Each
 * time the view becomes visible it reloads the list, selects the current mode and stores it in
 * _initial. Save is enabled only when the drop-down closes on a mode different from _initial.
 * Saving applies the chosen mode and hides the view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.ControlPanel.UI.Views
{
	/// <summary>
	/// Interaction logic for DisplayViewUserControl.xaml
	/// </summary>
	[ThemedControl(ThemeName = "Brarito Classic", ControlName = "DisplayViewUserControl")]
	public partial class DisplayViewUserControl : UserControl
    {
        public DisplayViewUserControl()
        {
            this.InitializeComponent();
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.DisplayViewUserControl_IsVisibleChanged);
            this.resolution_combo.DropDownClosed += new EventHandler(this.ResolutionDropDownClosed);
        }

        /// <summary>
        /// The view is hidden even when nothing is selected.
        /// </summary>
        private void ButtonSaveClick(object sender, RoutedEventArgs e)
        {
            DisplayHelper.DisplayDEVMODE? selectedItem = this.SelectedItem;
            if (selectedItem.HasValue)
            {
                DisplayHelper.SetScreenResolution(selectedItem.Value);
            }

            CloseClick(sender, e);
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        private void PopulateResolutions()
        {
            this.resolution_combo.ItemsSource = DisplayHelper.GetSupportedScreenResolutions();
            // The chained assignment both remembers the current mode in _initial and selects it in
            // the combo box.
            this.resolution_combo.SelectedItem = this._initial = DisplayHelper.GetCurrentScreenResolution();
            this.button_save.IsEnabled = false;
        }

        private void DisplayViewUserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The list is reloaded only when the view becomes visible, not when it is hidden.
            if ((bool)e.NewValue)
            {
                this.PopulateResolutions();
            }
        }

        private void ResolutionDropDownClosed(object sender, EventArgs e)
        {
            // A null selection leaves Save as it was.
            if (this.resolution_combo.SelectedItem == null)
                return;
            // Picking the original mode again disables Save.
            this.button_save.IsEnabled = !this.SelectedItem.Equals(this._initial);
        }

        private DisplayHelper.DisplayDEVMODE? SelectedItem
        {
            get
            {
                // The `as` cast gives null when the selected item is not a DisplayDEVMODE.
                return this.resolution_combo.SelectedItem as DisplayHelper.DisplayDEVMODE?;
            }
        }

        private DisplayHelper.DisplayDEVMODE? _initial;
    }
}
