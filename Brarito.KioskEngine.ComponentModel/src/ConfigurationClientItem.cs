/*
 * Registration details of one monitored file, as returned by IConfigurationService.GetItems.
 */
using System;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// A monitored configuration file.
    /// </summary>
    public class ConfigurationClientItem
    {
        public string Key { get; set; }
        public string DefaultCategory { get; set; }
        public TimeSpan? CheckTime { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// These are only flags; the delegates themselves are not kept here.
        /// </summary>
        public bool HasCanActivate { get; set; }
        public bool HasActivateAction { get; set; }
    }
}
