using System.Windows;
using System.Windows.Controls;

namespace Brarito.KioskEngine.PreferenceManager.Controls
{
    /// <summary>
    /// A message with a title and an OK button, over the page's window.
    /// </summary>
    public class SimpleMessageWindow : Window
    {
        public static bool? Show(Window owner, string title, string message)
        {
            var ok = new Button { Content = "OK", IsDefault = true, IsCancel = true, Width = 80, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8) });
            panel.Children.Add(ok);
            var window = new SimpleMessageWindow { Title = title, Owner = owner, Content = panel, SizeToContent = SizeToContent.WidthAndHeight, MaxWidth = 600, WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen };
            ok.Click += (sender, e) => window.Close();
            return window.ShowDialog();
        }
    }
}
