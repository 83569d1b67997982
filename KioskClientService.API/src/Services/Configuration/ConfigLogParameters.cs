/*
 * Holds include and exclude filters for configuration logging, by category name and by
 * category-and-setting pairs.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Services.Configuration
{
    public class ConfigLogParameters
    {
        /// <summary>
        /// All four lists start as null until a caller assigns them.
        /// </summary>
        public List<string> IncludeCategories { get; set; }
        public List<string> ExcludeCategories { get; set; }
        public List<(string categoryName, string settingName)> IncludeSettings { get; set; }
        public List<(string categoryName, string settingName)> ExcludeSettings { get; set; }
    }
}
