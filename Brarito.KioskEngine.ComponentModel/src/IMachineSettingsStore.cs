namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Machine settings: values by key under a path of sections.
    /// </summary>
    public interface IMachineSettingsStore
    {
        T GetValue<T>(string path, string key);
        T GetValue<T>(string path, string key, T defaultValue);
        void SetValue<T>(string path, string key, T value);
        void RemoveKey(string path);
        void RemoveValue(string path, string key);
    }
}
