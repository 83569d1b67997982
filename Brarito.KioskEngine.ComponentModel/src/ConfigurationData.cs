using System;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// One setting value of a configuration file, with the time span in which it is in force.
    /// </summary>
    public class ConfigurationData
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
