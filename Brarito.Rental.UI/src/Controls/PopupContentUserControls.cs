using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Brarito.Rental.UI.Controls
{
    /// <summary>
    /// A QR code with a message under it, for a message popup; binds QRCodeImage, QRCodeMessageText
    /// and MessageStyle of its DataContext.
    /// </summary>
    public class QRCodeDisplayUserControl : UserControl
    {
        public QRCodeDisplayUserControl()
        {
            var image = new Image { Stretch = System.Windows.Media.Stretch.Uniform };
            image.SetBinding(Image.SourceProperty, "QRCodeImage");
            var message = new TextBlock { TextWrapping = TextWrapping.Wrap, HorizontalAlignment = HorizontalAlignment.Center };
            message.SetBinding(TextBlock.TextProperty, "QRCodeMessageText");
            message.SetBinding(StyleProperty, "MessageStyle");
            var panel = new StackPanel();
            panel.Children.Add(image);
            panel.Children.Add(message);
            Content = panel;
        }
    }

    /// <summary>
    /// Three lines of text for the digital code popup; binds MessageLine1 to MessageLine3 of its
    /// DataContext.
    /// </summary>
    public class DigitalCodePopupUserControl : UserControl
    {
        public DigitalCodePopupUserControl()
        {
            var panel = new StackPanel();
            foreach (var path in new[] { "MessageLine1", "MessageLine2", "MessageLine3" })
            {
                var line = new TextBlock { TextWrapping = TextWrapping.Wrap, HorizontalAlignment = HorizontalAlignment.Center };
                line.SetBinding(TextBlock.TextProperty, new Binding(path));
                panel.Children.Add(line);
            }
            Content = panel;
        }
    }
}
