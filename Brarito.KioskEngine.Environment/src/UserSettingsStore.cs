/*
 * Keeps user settings in UserSettings.json inside the given data folder, through the base settings
 * store.
 */
using System.IO;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    public class UserSettingsStore : SettingsStore, IUserSettingsStore
    {
        /// <summary>
        /// A null dataPath makes Path.Combine throw ArgumentNullException.
        /// </summary>
        public UserSettingsStore(string dataPath)
            : base(Path.Combine(dataPath, "UserSettings.json"))
        {
        }
    }
}
