/*
 * Keeps, per key, a configuration file parsed from JSON into a list of ClientConfigurationData. It
 * answers lookups for the value of a setting in force now, by category or by the key's default
 * category. Add reads the file at once and stores it under the key, replacing any earlier entry.
 * Start gives every item that has a CheckTime a timer. On each tick the timer rereads the file
 * when its last write time has changed and CanActivate, if set, allows it, then runs
 * ActivateAction. Stop disposes the timers, and an Add made after Start starts its item's timer
 * straight away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Brarito.Core;
using Newtonsoft.Json;

namespace Brarito.UpdateManager.Client
{
    /// <summary>
    /// The configuration files delivered by the update manager, each known by a key. A file is a JSON array of
    /// ClientConfigurationData. While started, a file with a CheckTime is checked that often and read again
    /// when it changed and its CanActivate allows; its ActivateAction runs after.
    /// Names of keys, categories and settings ignore case.
    /// </summary>
    public class ConfigurationClient
    {
        /// <summary>
        /// A single comparer serves both the map and every name comparison below. So "General" and
        /// "general" match alike as keys, category names and setting names.
        /// </summary>
        private static readonly StringComparer Names = StringComparer.OrdinalIgnoreCase;
        private readonly Dictionary<string, ConfigurationClientItem> m_items = new Dictionary<string, ConfigurationClientItem>(Names);
        /// <summary>
        /// Set by Start and cleared by Stop. Add reads it under the lock to decide whether a newly
        /// added item gets its timer immediately.
        /// </summary>
        private bool m_started;

        public static ConfigurationClient Instance => Singleton<ConfigurationClient>.Instance;

        private ConfigurationClient()
        {
        }

        public void Initialize()
        {
            // Initialize only clears the items and disposes their timers; it leaves m_started
            // unchanged. Items added after a Start therefore still get timers, even after
            // Initialize.
            RemoveAll();
        }

        public void Add(string key, string filepath, string defaultCategory)
        {
            // With no CheckTime no timer is ever created for this item. The file is read once,
            // here, and never again.
            Add(key, filepath, defaultCategory, null, null, null);
        }

        public void Add(string key, string filepath, string defaultCategory, TimeSpan? checkTime, Func<bool> canActivate, Action activateAction)
        {
            var item = new ConfigurationClientItem { Key = key, FilePath = filepath, DefaultCategory = defaultCategory, CheckTime = checkTime, CanActivate = canActivate, ActivateAction = activateAction };
            // Read runs before the lock, so any exception from reading or parsing reaches the
            // caller before the map is touched. A failing Add therefore leaves any earlier item
            // under the same key in place.
            Read(item);
            lock (m_items)
            {
                // Remove disposes the old item's timer. The lock is re-entrant, so calling Remove
                // while already holding it does not deadlock.
                Remove(key);
                m_items[key] = item;
                // After Start the new item gets its timer now. Before Start, Start will create it
                // later.
                if (m_started)
                    StartTimer(item);
            }
        }

        public void Remove(string key)
        {
            lock (m_items)
            {
                ConfigurationClientItem item;
                if (m_items.TryGetValue(key, out item))
                {
                    // Dispose stops further callbacks from being scheduled. A Check that is
                    // already running may still finish.
                    item.Timer?.Dispose();
                    m_items.Remove(key);
                }
            }
        }

        public void RemoveAll()
        {
            lock (m_items)
            {
                // The keys are copied with ToList first because Remove changes the dictionary
                // during the loop.
                foreach (string key in m_items.Keys.ToList())
                    Remove(key);
            }
        }

        public List<ConfigurationClientItem> GetItems()
        {
            // Returns a new list, but the items in it are the same objects that the timers keep
            // updating.
            lock (m_items)
                return m_items.Values.ToList();
        }

        public void Start()
        {
            lock (m_items)
            {
                m_started = true;
                // StartTimer skips any item that already has a timer, so calling Start twice does
                // not create a second timer.
                foreach (ConfigurationClientItem item in m_items.Values)
                    StartTimer(item);
            }
        }

        public void Stop()
        {
            lock (m_items)
            {
                m_started = false;
                foreach (ConfigurationClientItem item in m_items.Values)
                {
                    item.Timer?.Dispose();
                    // Setting Timer to null lets a later Start see no timer and create a new one.
                    item.Timer = null;
                }
            }
        }

        public bool GetCategoryNames(string key, out List<string> list)
        {
            List<ClientConfigurationData> data = GetData(key);
            // Gives false and a null list when the key is unknown or its file parsed to null.
            // Names are de-duplicated ignoring case, and Distinct keeps the first spelling it
            // meets.
            list = data?.Select(d => d.CategoryName).Distinct(Names).ToList();
            return list != null;
        }

        public bool GetSettingNames(string key, out List<string> list)
        {
            return GetSettingNames(key, GetItem(key)?.DefaultCategory, out list);
        }

        /// <summary>
        /// Gives false and a null list when the key or the category is unknown.
        /// </summary>
        public bool GetSettingNames(string key, string category, out List<string> list)
        {
            list = null;
            // Names.Equals treats two nulls as equal. A null category, for example the default
            // category of an item added with none, matches only entries whose CategoryName is
            // null.
            List<ClientConfigurationData> data = GetData(key)?.Where(d => Names.Equals(d.CategoryName, category)).ToList();
            // When nothing matches, list stays null. A known key with an unmatched category
            // therefore also gives false.
            if (data != null && data.Count > 0)
                list = data.Select(d => d.SettingName).Distinct(Names).ToList();
            return list != null;
        }

        public bool TryGetValue<T>(string key, string category, string setting, out T value)
        {
            value = default(T);
            ClientConfigurationData data;
            if (!TryGetConfigurationData(key, category, setting, out data))
                return false;
            try
            {
                // The stored text is converted by ConversionHelper.ChangeType and the resulting
                // object is then cast to T.
                value = (T)ConversionHelper.ChangeType(data.Value, typeof(T));
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                // Only these four conversion exception types turn into false. Any other exception
                // propagates to the caller.
                return false;
            }
        }

        public bool TryGetValue<T>(string key, string setting, out T value)
        {
            return TryGetValue(key, GetItem(key)?.DefaultCategory, setting, out value);
        }

        /// <summary>
        /// The value as its SettingDataType; as text where that names no known type.
        /// </summary>
        public bool TryGetObject(string key, string category, string setting, out object value)
        {
            value = null;
            ClientConfigurationData data;
            if (!TryGetConfigurationData(key, category, setting, out data))
                return false;
            // Type.GetType resolves a name such as "System.Int32" and returns null, without
            // throwing, for a name it cannot resolve. In that case the raw text is returned as the
            // value.
            Type type = data.SettingDataType == null ? null : Type.GetType(data.SettingDataType);
            try
            {
                value = type == null ? data.Value : ConversionHelper.ChangeType(data.Value, type);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }
        }

        public bool TryGetObject(string key, string setting, out object value)
        {
            return TryGetObject(key, GetItem(key)?.DefaultCategory, setting, out value);
        }

        /// <summary>
        /// The value in force now: of those whose time span holds now, the one that took effect last.
        /// </summary>
        public bool TryGetConfigurationData(string key, string category, string setting, out ClientConfigurationData value)
        {
            // This is local time. DateTime comparison ignores Kind, so EffectiveTime and
            // ExpireTime are compared as plain clock values.
            DateTime now = DateTime.Now;
            List<ClientConfigurationData> list;
            // The bool result is ignored. An unknown key gives an empty list here, and so false
            // below.
            GetAllConfigurationData(key, category, setting, out list);
            // Worked example at 12:00, with entries effective 09:00 (no expiry), 10:00 (expiring
            // 13:00) and 11:00 (expiring 11:30). The 11:00 entry has expired, so of the other two
            // the 10:00 one is returned as the later EffectiveTime. An EffectiveTime equal to now
            // counts as in force; an ExpireTime equal to now does not. On a tie the entry first in
            // the file wins, because OrderByDescending is stable.
            value = list.Where(d => d.EffectiveTime <= now && (d.ExpireTime == null || d.ExpireTime > now))
                .OrderByDescending(d => d.EffectiveTime).FirstOrDefault();
            return value != null;
        }

        public bool TryGetConfigurationData(string key, string setting, out ClientConfigurationData value)
        {
            return TryGetConfigurationData(key, GetItem(key)?.DefaultCategory, setting, out value);
        }

        public bool GetAllConfigurationData(string key, out List<ClientConfigurationData> list)
        {
            // The list is a copy and is never null. The result says only whether the key exists,
            // so a known key whose file parsed to null still gives true with an empty list.
            list = GetData(key)?.ToList() ?? new List<ClientConfigurationData>();
            return GetItem(key) != null;
        }

        public bool GetAllConfigurationData(string key, string category, string setting, out List<ClientConfigurationData> list)
        {
            list = (GetData(key) ?? new List<ClientConfigurationData>())
                .Where(d => Names.Equals(d.CategoryName, category) && Names.Equals(d.SettingName, setting)).ToList();
            // Unlike the overload above, this result reports whether any entries matched, not
            // whether the key exists.
            return list.Count > 0;
        }

        public bool GetAllConfigurationData(string key, string setting, out List<ClientConfigurationData> list)
        {
            return GetAllConfigurationData(key, GetItem(key)?.DefaultCategory, setting, out list);
        }

        private ConfigurationClientItem GetItem(string key)
        {
            lock (m_items)
            {
                ConfigurationClientItem item;
                return m_items.TryGetValue(key, out item) ? item : null;
            }
        }

        private List<ClientConfigurationData> GetData(string key)
        {
            // Data can be null when the file's JSON parsed to null. Every caller here handles that
            // with ?. or ??.
            return GetItem(key)?.Data;
        }

        private static void Read(ConfigurationClientItem item)
        {
            // The write time is taken before the file is read. If the file changes during the
            // read, the stored time is older than the file's, so the next Check reads it again.
            // For a missing file this call returns a fixed placeholder time rather than throwing,
            // and ReadAllText throws instead.
            item.FileTime = File.GetLastWriteTimeUtc(item.FilePath);
            // Empty or "null" JSON leaves Data null. Data is swapped as a whole list reference
            // rather than edited in place.
            item.Data = JsonConvert.DeserializeObject<List<ClientConfigurationData>>(File.ReadAllText(item.FilePath));
        }

        private static void StartTimer(ConfigurationClientItem item)
        {
            if (item.CheckTime.HasValue && item.Timer == null)
                item.Timer = new Timer(_ => Check(item), null, item.CheckTime.Value, item.CheckTime.Value);
        }

        private static void Check(ConfigurationClientItem item)
        {
            try
            {
                // Any difference in write time counts as a change, including an older time.
                // CanActivate is asked only when the time differs. A refusal leaves FileTime as it
                // was, so the next tick asks again.
                if (File.GetLastWriteTimeUtc(item.FilePath) == item.FileTime || (item.CanActivate != null && !item.CanActivate()))
                    return;
                Read(item);
                // Runs on the timer thread, and only after Read has completed without an
                // exception.
                item.ActivateAction?.Invoke();
            }
            catch (Exception ex)
            {
                // Exceptions from CanActivate, the read or ActivateAction are logged and swallowed
                // here instead of escaping the timer callback.
                LogHelper.Instance.Log("Unable to read the configuration file " + item.FilePath, ex);
            }
        }
    }
}
