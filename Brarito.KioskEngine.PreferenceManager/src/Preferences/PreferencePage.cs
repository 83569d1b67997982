/*
 * Declares the attribute that places a preference page in the tree by name, path and order. It
 * also declares the interfaces that pair a page description with a host that loads and saves its
 * values.
 */
using System;
using System.Threading.Tasks;

namespace Brarito.KioskEngine.PreferenceManager.Preferences
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class PreferencePageAttribute : Attribute
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public int TreeOrder { get; set; }

        public Type HostType { get; set; }
    }

    public interface IPreferencePage
    {
        string Name { get; set; }
        string Path { get; set; }
        int TreeOrder { get; set; }
        Type PreferencePageHostType { get; set; }
        Object PreferencePageHost { get; set; }
    }

    public interface IPreferencePageHost
    {
        Task<bool> SaveValues(IPreferencePage preferencePage);
        /// <summary>
        /// Returns void, so unlike SaveValues a caller cannot await the completion of a load.
        /// </summary>
        void LoadValues(IPreferencePage preferencePage);
    }
}
