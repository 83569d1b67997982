using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The preference pages the kernel extensions add, by id. A page's values are kept under its tree path in the
    /// machine settings (the user settings for a user page); PreferenceWindow shows the pages.
    /// </summary>
    public class PreferenceService : IPreferenceService
    {
        private readonly Dictionary<string, Page> m_pages = new Dictionary<string, Page>();

        public void AddPreferencePage(string id, string treePath, string title, PreferencePageTarget target, IPreferencePageHost host)
        {
            lock (m_pages)
            {
                m_pages[id] = new Page { Id = id, TreePath = treePath, Title = title, Target = target, Host = host };
            }
        }

        /// <summary>
        /// The value of a setting of the page with that id; the type's default when there is no such page or value.
        /// </summary>
        public T GetValue<T>(string pageName, string settingName)
        {
            Page page;
            lock (m_pages)
                m_pages.TryGetValue(pageName ?? string.Empty, out page);
            return page == null ? default(T) : page.GetValue(settingName, default(T));
        }

        public IEnumerable<Page> Pages
        {
            get { lock (m_pages) return m_pages.Values.ToList(); }
        }

        public sealed class Page : IPreferencePage
        {
            public string Id { get; set; }
            public string TreePath { get; set; }
            public string Title { get; set; }
            public PreferencePageTarget Target { get; set; }
            public IPreferencePageHost Host { get; set; }

            public T GetValue<T>(string key, T defaultValue)
            {
                return Target == PreferencePageTarget.User
                    ? ServiceLocator.Instance.GetService<IUserSettingsStore>().GetValue(TreePath, key, defaultValue)
                    : ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue(TreePath, key, defaultValue);
            }

            public void SetValue<T>(string key, T value)
            {
                if (Target == PreferencePageTarget.User)
                    ServiceLocator.Instance.GetService<IUserSettingsStore>().SetValue(TreePath, key, value);
                else
                    ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue(TreePath, key, value);
            }
        }
    }
}
