namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The stored values of one preference page, read and written by its host control.
    /// </summary>
    public interface IPreferencePage
    {
        T GetValue<T>(string key, T defaultValue);
        void SetValue<T>(string key, T value);
    }
}
