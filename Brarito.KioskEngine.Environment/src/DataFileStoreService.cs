/*
 * Saves objects as one JSON file per key in a folder set by Initialize. Initialize has to run
 * first, because every file name is built from m_path and m_extension. Set writes a file. Get
 * reads it back, and moves an unreadable file aside under the corrupt extension. GetKeys lists the
 * files by extension, and Delete removes one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Newtonsoft.Json;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// One JSON file per key; the files carry their types, so a value read as an interface comes back
    /// as the class it was saved as.
    /// </summary>
    public class DataFileStoreService : IDataFileStoreService
    {
        /// <summary>
        /// With Auto, and with Set declaring object as the type, the root object gets its type name
        /// written, so Get&lt;T&gt; can rebuild the saved class.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
        private string m_name;
        private string m_path;
        private string m_extension;
        private string m_corruptExtension;

        public void Initialize(string name, string path, string extension, string corruptExtension, bool createPath)
        {
            m_name = name;
            m_path = path;
            m_extension = extension;
            m_corruptExtension = corruptExtension;
            if (createPath)
                Directory.CreateDirectory(path);
        }

        public bool Set(string key, object value)
        {
            try
            {
                // The folder is created on every write, so Set still works when Initialize was
                // called without createPath or the folder was removed.
                Directory.CreateDirectory(m_path);
                File.WriteAllText(FileName(key), JsonConvert.SerializeObject(value, typeof(object), Settings));
                return true;
            }
            catch (Exception ex)
            {
                // A failed write is logged and reported as false rather than thrown.
                LogHelper.Instance.Log(string.Format("{0}: can't write {1}", m_name, key), ex);
                return false;
            }
        }

        public bool Get<T>(string key, out T value)
        {
            // value stays default whenever false is returned.
            value = default(T);
            string file = FileName(key);
            if (!File.Exists(file))
                return false;
            try
            {
                value = JsonConvert.DeserializeObject<T>(File.ReadAllText(file), Settings);
                // A file holding JSON null gives false even though it exists.
                return value != null;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(string.Format("{0}: {1} can't be read, kept as {2}", m_name, key, m_corruptExtension), ex);
                // For example, key "a" with extensions "json" and "bad" turns a.json into a.bad.
                // Overwrite is true, so an older copy is replaced. The original is then deleted,
                // so the next Get simply returns false.
                File.Copy(file, Path.ChangeExtension(file, m_corruptExtension), true);
                File.Delete(file);
                return false;
            }
        }

        public IEnumerable<string> GetKeys()
        {
            // For example, "x.json" yields the key "x". A missing folder gives an empty list
            // instead of an exception.
            return Directory.Exists(m_path)
                ? Directory.GetFiles(m_path, "*." + m_extension).Select(Path.GetFileNameWithoutExtension).ToList()
                : new List<string>();
        }

        /// <summary>
        /// False when there is no file for the key.
        /// </summary>
        public bool Delete(string key)
        {
            string file = FileName(key);
            if (!File.Exists(file))
                return false;
            File.Delete(file);
            return true;
        }

        private string FileName(string key)
        {
            // The key is used as the file name as it is: key "x" with extension "dat" becomes
            // m_path\x.dat.
            return Path.Combine(m_path, key + "." + m_extension);
        }
    }
}
