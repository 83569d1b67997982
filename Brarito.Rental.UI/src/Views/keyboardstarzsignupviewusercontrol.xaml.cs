/*
 * Email entry screen for a sign-up, built on KeyboardControl. The constructor sets the keyboard
 * mode before InitializeComponent and copies it to the on-screen keyboard afterwards. It then
 * links the keyboard to the email field and themes every logical child Control of MainControl. The
 * touch handlers pass through to the base class's continue and key handling.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
	[ThemedControl(ThemeName = "Brarito Classic", ControlName = "KeyboardStarzSignupView")]
	public partial class KeyboardStarzSignupViewUserControl : KeyboardControl
	{
		public KeyboardStarzSignupViewUserControl()
		{
	        KeyboardMode = KeyboardMode.STARZ_SIGN_UP;
			InitializeComponent();
	        KeyboardElem.KeyboardMode = KeyboardMode;
	        InitKeyboardUserControl(KeyboardElem, EmailElem);
			ApplyTheme();
		}
		
		private void ApplyTheme()
        {
            var theme = Core.ServiceLocator.Instance.GetService<IThemeService>()?.CurrentTheme;
            foreach (var control in FindLogicalChildren<Control>(MainControl))
            {
                theme?.SetStyle(control);
            }
        }	
		
		private void ContinueTouched(object sender, RoutedEventArgs e)
		{
			ContinueTouched();
		}
		
		private void EmailSelected(object sender, RoutedEventArgs e)
		{
			KeyTouched();
		}
	}
}
