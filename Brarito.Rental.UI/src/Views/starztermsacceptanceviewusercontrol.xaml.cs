/*
 * Code-behind for the terms acceptance screen; it only answers speech control requests by asking
 * the bound StarzTermsAcceptanceViewModel.
 */
using System.Windows;
using System.Windows.Controls;

using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
	[ThemedControl(ThemeName = "Brarito Classic", ControlName = "StarzTermsAcceptanceView")]
	public partial class StarzTermsAcceptanceViewUserControl : TextToSpeechUserControl, IWPFActor
	{
		public StarzTermsAcceptanceViewUserControl()
		{
			InitializeComponent();
		}

        public override ISpeechControl GetSpeechControl()
        {
            return StarzTermsAcceptanceViewModel?.ProcessGetSpeechControl();
        }

        /// <summary>
        /// The as cast gives null for an empty DataContext or one of another type, so
        /// GetSpeechControl returns null instead of throwing.
        /// </summary>
        private StarzTermsAcceptanceViewModel StarzTermsAcceptanceViewModel
        {
            get
            {
                return DataContext as StarzTermsAcceptanceViewModel;
            }
        }

    }
}
