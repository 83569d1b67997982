using System.Collections.ObjectModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.ConfigProvider;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// The vend view; VendType is the animation of the model it shows.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "VendView")]
    public class VendViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public VendViewType VendType => (DataContext as VendViewModel)?.VendType ?? VendViewType.NoAnimation;
    }

    /// <summary>
    /// The coming soon view: its texts, their style names, and the titles coming soon.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "ComingSoonView")]
    public class ComingSoonViewUserControl : TextToSpeechUserControl, IWPFActor
    {
        public string ComingSoonText { get; set; }
        public string ComingSoonTextStyle { get; set; }
        public string RentalsAreOnTheirWayText { get; set; }
        public string RentalsAreOnTheirWayStyle { get; set; }
        public ObservableCollection<IComingSoonTitle> ComingSoonTitles { get; } = new ObservableCollection<IComingSoonTitle>();

        public void AddComingSoonTitle(IComingSoonTitle comingSoonTitle)
        {
            ComingSoonTitles.Add(comingSoonTitle);
        }
    }

    /// <summary>
    /// The e-mail and password sign-in keyboard view.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "KeyboardSignInView")]
    public class KeyboardSignInViewControl : KeyboardControl
    {
        public KeyboardSignInViewControl()
        {
            KeyboardMode = KeyboardMode.AccountSignIn;
        }

        /// <summary>
        /// Puts the keys in the state of the field being typed: e-mail keys for the e-mail, plain
        /// keys for the password.
        /// </summary>
        public void UpdateKeyStates()
        {
            var model = DataContext as KeyboardModel;
            if (model != null)
            {
                model.KeyEmailMode = model.ControlTextMode;
            }
        }
    }

    /// <summary>
    /// The title details view, found by its type name among the scene's actors.
    /// </summary>
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "TitleDetailsView")]
    public class TitleDetailUserControl : TextToSpeechUserControl, IWPFActor
    {
    }
}
