namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The control shown for a preference page.
    /// </summary>
    public interface IPreferencePageHost
    {
        bool SaveValues(IPreferencePage preferencePage);
        void LoadValues(IPreferencePage preferencePage);
    }
}
