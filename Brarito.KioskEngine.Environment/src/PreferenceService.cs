using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The preference pages the kernel extensions add, by id. The preferences window that shows them is not rebuilt.
    /// </summary>
    public class PreferenceService : IPreferenceService
    {
        private readonly Dictionary<string, IPreferencePageHost> m_pages = new Dictionary<string, IPreferencePageHost>();

        public void AddPreferencePage(string id, string treePath, string title, PreferencePageTarget target, IPreferencePageHost host)
        {
            lock (m_pages)
            {
                m_pages[id] = host;
            }
        }
    }
}
