namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// What a view reports to its owner's analytics action: the view shown or the button pressed.
    /// </summary>
    public enum AnalyticsTypes
    {
        View,
        Continue,
        ButtonContinue,
        ButtonCancel,
        ButtonOther
    }
}
