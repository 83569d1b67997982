/*
 * The base for kiosk configuration classes. The constructor walks the BaseCategorySetting
 * properties of the bound settings and substitutes a new instance for any that is null. It points
 * each category back at this object and copies it onto the same-named property of the derived
 * class. Log then walks the derived class's category properties and writes each setting. The
 * optional include and exclude lists filter what is written, and values marked with MaskLogValue
 * are masked.
 */
using System;
using System.Linq;
using System.Reflection;
using KioskClientService.API.App;
using KioskClientService.API.Services.Encryption;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace KioskClientService.API.Services.Configuration
{
    /// <summary>
    /// Fills each category property of the derived class from the bound settings (a missing
    /// category gets its defaults) and logs the settings with secrets masked.
    /// </summary>
    public abstract class BaseConfiguration
    {
        private readonly ILogger _logger;
        protected readonly IEncryptionService _encryptionService;

        /// <summary>
        /// Both protected constructors read the settings once, as CurrentValue or Value, and hand
        /// that single object to the private constructor.
        /// </summary>
        protected BaseConfiguration(ILogger logger, IOptionsMonitor<KioskConfigurationSettings> optionsMonitor, IEncryptionService encryptionService)
            : this(logger, optionsMonitor.CurrentValue, encryptionService) { }

        protected BaseConfiguration(ILogger logger, IOptions<KioskConfigurationSettings> options, IEncryptionService encryptionService)
            : this(logger, options.Value, encryptionService) { }

        private BaseConfiguration(ILogger logger, KioskConfigurationSettings settings, IEncryptionService encryptionService)
        {
            _logger = logger;
            _encryptionService = encryptionService;
            ConfigurationVersion = settings.ConfigurationVersion;

            foreach (var property in CategoryProperties(settings.GetType()))
            {
                // A null category is replaced by a new instance of its declared type, so its
                // defaults apply. That type needs a parameterless constructor, or Activator
                // throws.
                var category = (BaseCategorySetting)(property.GetValue(settings) ?? Activator.CreateInstance(property.PropertyType));
                // The cast gives null when the derived class does not implement
                // IKioskConfiguration.
                category.ParentKioskConfiguration = this as IKioskConfiguration;
                // Categories are matched by property name. A category with no public same-named
                // property on the derived class is skipped without error.
                GetType().GetProperty(property.Name)?.SetValue(this, category);
            }
        }

        public long ConfigurationVersion { get; }

        public void Log(ConfigLogParameters loggingParameters = null)
        {
            _logger.LogInformation($"KioskConfiguration - ConfigurationVersion: {ConfigurationVersion}");

            foreach (var property in CategoryProperties(GetType()))
            {
                var category = property.GetValue(this);
                var categoryName = property.PropertyType.GetCustomAttribute<CategoryAttribute>()?.Name ?? property.PropertyType.Name;
                // An include list filters only when it is given: == false is true only for a
                // non-null list that lacks the name, while a null parameter or list lets the
                // category through. A category named in both lists is skipped.
                if (category == null
                    || loggingParameters?.IncludeCategories?.Contains(categoryName) == false
                    || loggingParameters?.ExcludeCategories?.Contains(categoryName) == true)
                {
                    continue;
                }

                // Members declared on BaseCategorySetting, such as ParentKioskConfiguration, are
                // left out of the log.
                foreach (var setting in property.PropertyType.GetProperties().Where(p => p.DeclaringType != typeof(BaseCategorySetting)))
                {
                    var settingName = setting.GetCustomAttribute<SettingAttribute>()?.Name ?? setting.Name;
                    // Settings are filtered by the (category, setting) pair, using the attribute
                    // names when they are present.
                    if (loggingParameters?.IncludeSettings?.Contains((categoryName, settingName)) == false
                        || loggingParameters?.ExcludeSettings?.Contains((categoryName, settingName)) == true)
                    {
                        continue;
                    }

                    var value = setting.GetValue(category)?.ToString();
                    var mask = setting.GetCustomAttribute<MaskLogValue>();
                    if (mask != null)
                    {
                        // The visible count is capped at the value's length. For example,
                        // VisibleChars 4 on a 2-character value passes 2, and a null value passes
                        // 0.
                        value = value.MaskLogValue(Math.Min(mask.VisibleChars, value?.Length ?? 0));
                    }

                    _logger.LogInformation($"KioskConfiguration - {categoryName}.{settingName}: {value}");
                }
            }
        }

        private static PropertyInfo[] CategoryProperties(Type type)
        {
            return type.GetProperties().Where(p => typeof(BaseCategorySetting).IsAssignableFrom(p.PropertyType)).ToArray();
        }
    }
}
