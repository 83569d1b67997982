/*
 * Holds one watched configuration file and its runtime state. The public members describe the file
 * and how often it is checked. The internal members hold the activation callbacks, the data last
 * read, the recorded file time and a Timer.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Brarito.UpdateManager.Client
{
    /// <summary>
    /// A monitored configuration file and the values last read from it.
    /// </summary>
    public class ConfigurationClientItem
    {
        public string Key { get; set; }
        public string DefaultCategory { get; set; }
        public TimeSpan? CheckTime { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// Each Has flag is true only while the matching internal callback is set, so callers
        /// outside the assembly can test for it without reaching it.
        /// </summary>
        public bool HasCanActivate => CanActivate != null;
        public bool HasActivateAction => ActivateAction != null;

        internal Func<bool> CanActivate { get; set; }
        internal Action ActivateAction { get; set; }
        internal List<ClientConfigurationData> Data { get; set; }
        internal DateTime FileTime { get; set; }
        internal Timer Timer { get; set; }
    }
}
