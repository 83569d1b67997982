namespace Brarito.KioskEngine.ComponentModel
{
    public interface IPreferenceService
    {
        /// <summary>
        /// Adds a page under treePath (folders split by '\'), shown for the given target.
        /// </summary>
        void AddPreferencePage(string id, string treePath, string title, PreferencePageTarget target, IPreferencePageHost host);

        /// <summary>
        /// The value of a setting of the page with that id.
        /// </summary>
        T GetValue<T>(string pageName, string settingName);
    }
}
