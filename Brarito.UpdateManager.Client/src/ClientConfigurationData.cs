using System;

namespace Brarito.UpdateManager.Client
{
    /// <summary>
    /// One value of a setting in a configuration file, in force from EffectiveTime until ExpireTime (none: no end).
    /// SettingDataType names the .NET type of the value ("System.Int32"); the value is kept as text.
    /// </summary>
    public class ClientConfigurationData
    {
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string SettingName { get; set; }
        public string SettingDataType { get; set; }
        public string DefaultTypeName { get; set; }
        public int DefaultTypeRank { get; set; }
        public string DefaultTypeDataType { get; set; }
        public string DefaultTypeKey { get; set; }
        public string DefaultTypeValue { get; set; }
        public string Value { get; set; }
        public DateTime EffectiveTime { get; set; }
        public DateTime? ExpireTime { get; set; }
    }
}
