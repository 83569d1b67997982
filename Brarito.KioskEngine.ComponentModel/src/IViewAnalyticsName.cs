namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// A view parameter that names the view for analytics (a popup shown for different reasons
    /// reports each under its own name).
    /// </summary>
    public interface IViewAnalyticsName
    {
        string ViewAnalyticsName { get; }
    }
}
