/*
 * Hosts a subscription offer detail screen whose DataContext is a StarzOfferDetailViewModel. Each
 * time the DataContext changes to a model that has an OfferUserControl, that control replaces
 * whatever the container held; otherwise the old content stays. Speech control requests go to the
 * model, and return null when no such model is bound.
 */
using System.Windows;
using System.Windows.Controls;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Controls;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
	[ThemedControl(ThemeName = "Brarito Classic", ControlName = "StarzOfferDetailView")]
	public partial class StarzOfferDetailView : TextToSpeechUserControl, IWPFActor
    {
		public StarzOfferDetailView()
		{
			InitializeComponent();
		}

        public override ISpeechControl GetSpeechControl()
        {
            return Model?.ProcessGetSpeechControl();
        }

        private StarzOfferDetailViewModel Model
        {
            get
            {
                return DataContext as StarzOfferDetailViewModel;
            }
        }
        private void TextToSpeechUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Model?.OfferUserControl != null)
            {
                UserControlContainer.Children.Clear();
                UserControlContainer.Children.Add(Model.OfferUserControl);
            }
        }
    }
}
