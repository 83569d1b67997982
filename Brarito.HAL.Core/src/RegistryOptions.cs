using Microsoft.Win32;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// Reads typed values from under HKEY_LOCAL_MACHINE, using the default when the key or value is
    /// missing.
    /// </summary>
    public class RegistryOptions
    {
        public static RegistryOptions Instance
        {
            get { return Singleton<RegistryOptions>.Instance; }
        }

        public T GetSecretValue<T>(string keyName, string valueName, T defaultValue = default(T))
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
                {
                    object value = key == null ? null : key.GetValue(valueName);
                    // Registry values are converted to T through ConversionHelper, for example the
                    // string "30" to the int 30.
                    return value == null ? defaultValue : (T)ConversionHelper.ChangeType(value, typeof(T));
                }
            }
            catch
            {
                // Any failure, whether access, conversion or cast, also gives the default.
                return defaultValue;
            }
        }
    }
}
