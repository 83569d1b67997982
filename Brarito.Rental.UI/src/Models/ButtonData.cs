namespace Brarito.Rental.UI.Models
{
    /// <summary>
    /// One button of an option selection dialog: its text, the command it runs with Tag as the
    /// parameter, and the text read out for it when that differs from the button text.
    /// </summary>
    public class ButtonData
    {
        public ButtonData(string text, DynamicRoutedCommand command, object tag = null, bool isFilterButton = false, string ttsText = null)
        {
            Text = text;
            Command = command;
            Tag = tag;
            IsFilterButton = isFilterButton;
            TtsText = ttsText;
        }

        public string Text { get; set; }
        public DynamicRoutedCommand Command { get; set; }
        public object Tag { get; set; }
        public bool IsFilterButton { get; set; }
        public string TtsText { get; set; }
    }
}
