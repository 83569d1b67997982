/*
 * Keeps settings in memory as a case-insensitive map from section path to a case-insensitive map
 * of JSON tokens. The map is loaded once from the file at construction, and the whole file is
 * rewritten after each change. Reads convert the stored token to the requested type. Setting and
 * removing a value save under the lock and then raise Changed outside it; RemoveKey raises no
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Values by key under a path of sections ("Remote Services\Merchant Services"), kept in a JSON file.
    /// Paths and keys ignore case, as registry keys do.
    /// </summary>
    public abstract class SettingsStore
    {
        private readonly string m_file;
        private readonly Dictionary<string, Dictionary<string, JToken>> m_sections;

        /// <summary>
        /// Raised after a value is set ("set") or removed ("remove"): action, path, key, new value.
        /// </summary>
        public event Action<string, string, string, object> Changed;

        protected SettingsStore(string file)
        {
            m_file = file;
            // The deserialized dictionaries use the default case-sensitive comparer, so the
            // contents are copied into these case-insensitive ones. Sections whose names differ
            // only in case collapse into the last one read.
            m_sections = new Dictionary<string, Dictionary<string, JToken>>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(file))
            {
                foreach (var section in JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, JToken>>>(File.ReadAllText(file)))
                    m_sections[section.Key] = new Dictionary<string, JToken>(section.Value, StringComparer.OrdinalIgnoreCase);
            }
        }

        public T GetValue<T>(string path, string key)
        {
            return GetValue(path, key, default(T));
        }

        public virtual T GetValue<T>(string path, string key, T defaultValue)
        {
            lock (m_sections)
            {
                // A missing section or key gives the default; a stored token that cannot be
                // converted to T throws from ToObject.
                return m_sections.TryGetValue(path, out var section) && section.TryGetValue(key, out var value)
                    ? value.ToObject<T>()
                    : defaultValue;
            }
        }

        public virtual void SetValue<T>(string path, string key, T value)
        {
            lock (m_sections)
            {
                if (!m_sections.TryGetValue(path, out var section))
                {
                    section = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
                    m_sections[path] = section;
                }
                // Null is stored as a JSON null token, so the key still exists afterwards.
                section[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Save();
            }
            // Raised after the lock is released, so handlers may call back into the store.
            Changed?.Invoke("set", path, key, value);
        }

        /// <summary>
        /// Removes the section and the sections beneath it.
        /// </summary>
        public void RemoveKey(string path)
        {
            lock (m_sections)
            {
                // Matches the path itself and any name that begins with the path plus a backslash,
                // so "A" removes "A\B" but not "AB".
                foreach (string name in m_sections.Keys.Where(k => k.Equals(path, StringComparison.OrdinalIgnoreCase)
                    || k.StartsWith(path + "\\", StringComparison.OrdinalIgnoreCase)).ToList())
                    m_sections.Remove(name);
                // Saves even when nothing matched.
                Save();
            }
        }

        public virtual void RemoveValue(string path, string key)
        {
            lock (m_sections)
            {
                if (m_sections.TryGetValue(path, out var section) && section.Remove(key))
                    Save();
            }
            // Raised whether or not the key existed.
            Changed?.Invoke("remove", path, key, null);
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(m_file));
            File.WriteAllText(m_file, JsonConvert.SerializeObject(m_sections, Formatting.Indented));
        }
    }
}
