using System.Linq;
using Brarito.Core;
using System;
using Brarito.REDS.Framework;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;

namespace Brarito.KioskEngine.Kernel
{
    /// <summary>
    /// The Kernel[Events]/Functions[Declarationns]/BundleFunctions.cs file contains definitions for all public bundle
    /// functions.
    /// </summary>
    public static class BundleFunctions
    {
        /// <summary>
        /// Switches the active bundle to the one returned by the provided Product name and version.
        /// </summary>
        /// <param name="productName">The name of the bundle product.</param>
        /// <param name="productVersion">The version of the bundle product.</param>
        [KernelFunction(Name = "kernel.activatebundle")]
        internal static void ActivateBundle(string productName, string productVersion)
        {
            // Any failure in lookup or activation is logged and swallowed, so the script caller
            // never sees an error and cannot tell whether the switch happened.
            try
            {
                var productActivator = ServiceLocator.Instance.GetService<IResourceBundleService>();
                productActivator.Activate(productName, productVersion);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Error in Kernel Function activatebundle.", ex);
            }
        }

        /// <summary>
        /// Requests that the default bundle be activated.
        /// </summary>
        [KernelFunction(Name = "kernel.activatedefaultbundle")]
        internal static void ActivateBundleDefault()
        {
            try
            {
                // This call has no null check on the service, but the surrounding catch turns a
                // missing service into a logged error instead of a script fault.
                ServiceLocator.Instance.GetService<IResourceBundleService>().ActivateDefaultBundle();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Error in Kernel Function activatedefaultbundle.", ex);
            }
        }

        /// <summary>
        /// Returns the relative path to a resource file, given the resource file name. If no resource file is found, it returns NULL.
        /// </summary>
        /// <param name="name">The name of the resource file.</param>
        /// <returns>The relative path to the resource file, from the bundle root directory.</returns>
        [KernelFunction(Name = "kernel.getresourcestoragename")]
        internal static string GetResourceStorageName(string name)
        {
            // A missing bundle service gives NULL rather than an exception, the same result the
            // script sees for an unknown resource name.
            IResourceBundleService resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
            if (resourceBundleService == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            IResource resource = resourceBundleService.GetResource(name);
            // Only the resource is null-checked; StorageEntry is dereferenced directly.
            return resource?.StorageEntry.Path;
        }

        /// <summary>
        /// Returns a property value from an aspect in a resource.
        /// </summary>
        /// <param name="resourceName">The name of the resource.</param>
        /// <param name="aspectName">The name of the resource aspect.</param>
        /// <param name="propertyName">The name of the property to return.</param>
        /// <returns>The value of the property in the resource aspect. NULL is returned if the property or aspect or resource are not found.</returns>
        [KernelFunction(Name = "kernel.getresourceaspectproperty")]
        internal static string GetResourceAspectProperty(string resourceName, string aspectName, string propertyName)
        {
            IResourceBundleService resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
            if (resourceBundleService == null)
            {
                return null;
            }
            // All three names are required; an empty one gives NULL without reaching the service.
            if (string.IsNullOrEmpty(resourceName) || string.IsNullOrEmpty(aspectName) || string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            IResource resource = resourceBundleService.GetResource(resourceName);
            if (resource == null)
            {
                return null;
            }

            IAspect aspect = resource.GetAspect(aspectName);
            if (aspect == null)
            {
                return null;
            }

            // ContainsKey is checked first so that a missing property returns NULL instead of
            // throwing from the indexer.
            if (!aspect.Properties.ContainsKey(propertyName))
            {
                return null;
            }

            return aspect.Properties[propertyName];
        }

        /// <summary>
        /// Determines if a resource file is overriden or not, given the resource name and a single or list of distribution names
        /// that should not be considered for overriding.
        /// </summary>
        /// <param name="name">The name of the resource file.</param>
        /// <param name="exclusions">A single distribution name, or a <see cref="LuaTable"/> of such names, to ignore.</param>
        /// <returns>TRUE if the resource file is overriden by another distribution besides the main engine, false otherwise.</returns>
        [KernelFunction(Name = "kernel.isresourceoverridden")]
        internal static bool IsResourceOverridden(string name, object exclusions)
        {
            IResourceBundleService resourceBundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
            if (resourceBundleService == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            // Exclusions may be absent, a single string or a Lua table; any other type leaves the
            // list empty, so every distribution counts toward overriding.
            var exclusionList = new System.Collections.Generic.List<string>();
            if (exclusions is string exclusionString) { exclusionList.Add(exclusionString); }

            if (exclusions is LuaTable exclusionTable)
            {
                foreach (var value in exclusionTable.Values)
                {
                    // Null entries in the table are skipped so ToString never runs on a null
                    // value.
                    if(value == null) { continue; }
                    exclusionList.Add(value.ToString());
                }
            }

            IResource resource = resourceBundleService.GetResource(name);
            // An unknown resource counts as not overridden.
            return resource != null && resource.IsOverriden(exclusionList.AsReadOnly());
        }

        /// <summary>
        /// Executes the script defined by name. The values returned by the script are passed back to the caller
        /// as separate return values.
        /// </summary>
        /// <param name="name">The name of the script to pass to the <see cref="KernelService"/> for execution.</param>
        /// <returns>An object array of the values returned by the script.</returns>
        [KernelFunction(Name = "kernel.executescript")]
        public static object[] ExecuteScript(string name)
        {
            // A null result from the script becomes an empty array, so the caller always receives
            // an array, never null.
            var results = new System.Collections.Generic.List<object>();
            System.Collections.ObjectModel.ReadOnlyCollection<object> values = KernelService.Instance.ExecuteScript(name);
            if (values != null) { results.AddRange(values); }
            return results.ToArray();
        }

        /// <summary>
        /// Returns a property on a resource by name, given those names. It is the Lua version of ResourceBundleService.GetResource[X].Y
        /// </summary>
        /// <param name="resourceName">The name of the resource.</param>
        /// <param name="propertyName">The name of the property on the resource.</param>
        /// <returns>The value of the resource property, or NULL if no results.</returns>
        [KernelFunction(Name = "kernel.getresourceproperty")]
        internal static object GetResourceProperty(string resourceName, string propertyName)
        {
            IResourceBundleService bundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
            if (bundleService == null)
            {
                return null;
            }

            // Unlike the functions above, an empty resourceName is passed straight to the service.
            IResource resource = bundleService.GetResource(resourceName);
            return resource != null ? resource[propertyName] : null;
        }

        /// <summary>
        /// Returns a Lua Table based on the data defined by the named resource file.
        /// </summary>
        /// <param name="name">The name of the resource file.</param>
        /// <returns>The Lua Table built from the resource file data, or NULL if no results.</returns>
        [KernelFunction(Name = "kernel.gettable")]
        internal static LuaTable GetTable(string name)
        {
            // There is no null check on the service here; a missing service throws to the script
            // caller.
            IResourceBundleService bundle = ServiceLocator.Instance.GetService<IResourceBundleService>();

            System.Xml.XmlNode results = bundle.GetXml(name);
            if (results == null) return null;
            System.Xml.XmlNodeList rows = results.SelectNodes("row");
            if (rows == null) return null;

            LuaTable values = new LuaTable(KernelService.Instance.LuaRuntime);
            // Rows are stored at 1-based numeric keys to match Lua array convention, so a script
            // can walk them with ipairs: the first row is values[1], the second values[2].
            decimal counter = 1;
            foreach (System.Xml.XmlNode row in rows )
            {
                // A row without columns is skipped without taking an index, so the numbering stays
                // continuous.
                System.Xml.XmlNodeList columns = row.SelectNodes("column");
                if (columns == null)
                {
                    continue;
                }

                var currentValues = new LuaTable(KernelService.Instance.LuaRuntime);
                foreach (System.Xml.XmlNode column in columns)
                {
                    // The "type" attribute, when present and resolvable, converts the text value;
                    // otherwise the column stays a string, and an empty element gives an empty
                    // string.
                    string columnName = column.GetAttributeValue<string>("name");
                    object columnValue = column.GetNodeValue<string>(string.Empty);
                    string type = column.GetAttributeValue<string>("type");
                    if (!string.IsNullOrEmpty(type))
                    {
                        var actualType = type.ToType();
                        if (actualType != null)
                        {
                            columnValue = ConversionHelper.ChangeType(columnValue, actualType);
                        }
                    }

                    // A repeated column name within a row overwrites the earlier value.
                    currentValues[ columnName ] = columnValue;
                }

                // add row to the value table...
                values[counter] = currentValues;
                // The counter moves on only after a row is stored.
                ++counter;
            }

            return values;
        }

        /// <summary>
        /// Returns a Lua Table based on the data defined by the provided resource name. If the resource is not an <see cref="System.Xml.XmlNode"/> type, this function returns NULL.
        /// </summary>
        /// <param name="name">The name of the resource to retrieve.</param>
        /// <returns>The Lua table built from the resource, or NULL.</returns>
        [KernelFunction(Name = "kernel.getdictionary")]
        public static LuaTable GetDictionary(string name)
        {
            // Unlike GetTable, this flattens every row into one table keyed by column name.
            IResourceBundleService bundle = ServiceLocator.Instance.GetService<IResourceBundleService>();

            System.Xml.XmlNode results = bundle.GetXml(name);
            if (results == null) return null;
            System.Xml.XmlNodeList rows = results.SelectNodes("row");
            if (rows == null) return null;

            LuaTable values = new LuaTable(KernelService.Instance.LuaRuntime);
            foreach (System.Xml.XmlNode row in rows) {
                System.Xml.XmlNodeList columns = row.SelectNodes("column");
                if (columns == null) { continue; }

                foreach (System.Xml.XmlNode column in columns) {
                    string columnName = column.GetAttributeValue<string>("name");
                    object columnValue = column.GetNodeValue<string>(string.Empty);
                    string type = column.GetAttributeValue<string>("type");
                    if (!string.IsNullOrEmpty(type)) {
                        var actualType = type.ToType();
                        if (actualType != null) {
                            columnValue = ConversionHelper.ChangeType(columnValue, actualType);
                        }
                    }
                    // If several rows share a column name, the last row read wins, so callers
                    // should expect one value per name.
                    values[columnName] = columnValue;
                }

            }

            return values;
        }

        /// <summary>
        /// Gets the value of the resource filter. The resource filter defines the value used to select the appropriate bundles (resource files) for placement on the local site.
        /// </summary>
        /// <param name="name">The name of the filter property to retrieve.</param>
        /// <returns>The value of the filter, as a string, or NULL.</returns>
        [KernelFunction(Name = "kernel.getfilter")]
        internal static string GetFilterProperty(string name)
        {
            // The service is not null-checked, so a missing service throws to the script.
            return ServiceLocator.Instance.GetService<IResourceBundleService>().Filter[name];
        }

        /// <summary>
        /// Sets the value of a filter property.
        /// </summary>
        /// <param name="name">The name of the filter value.</param>
        /// <param name="value">The value to set.</param>
        [KernelFunction(Name = "kernel.setfilter")]
        internal static void SetFilterProperty(string name, string value)
        {
            // Unlike the legacy setters below, this does not reset the current view, so nothing on
            // screen is redrawn.
            ServiceLocator.Instance.GetService<IResourceBundleService>().Filter[name] = value;
        }

        /// <summary>
        /// Gets the vendor name which, when combined with other resource filter values, creates the actual resource name to lookup. This is
        /// a deprecated function in favor of kernel.getfilter.
        /// </summary>
        /// <returns>The vendor name string.</returns>
        [KernelFunction(Name = "kernel.getvendor")]
        [Obsolete("Kernel function is deprecated in favor of kernel.getfilter.")]
        internal static string GetVendor()
        {
            return ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["vendor"];
        }

        /// <summary>
        /// Sets the vendor value in the resource filter. This is a deprecated function in favor of kernel.setfilter.
        /// </summary>
        /// <param name="vendor">The vendor name to use.</param>
        [KernelFunction(Name = "kernel.setvendor")]
        [Obsolete("Kernel function is deprecated in favor of kernel.setfilter.")]
        internal static void SetVendor(string vendor)
        {
            // Every legacy setter redraws the view after changing the filter, so the new vendor
            // takes effect immediately.
            ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["vendor"] = vendor;
            ResetCurrentView();
        }

        /// <summary>
        /// Gets the market value in the resource filter. This is a deprecated function in favor of kernel.getfilter.
        /// </summary>
        /// <returns>The market name string.</returns>
        [KernelFunction(Name = "kernel.getmarket")]
        [Obsolete("Kernel function is deprecated in favor of kernel.getfilter.")]
        internal static string GetMarket()
        {
            return ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["market"];
        }

        /// <summary>
        /// Sets the market value in the resource filter. This is a deprecated function in favor of kernel.setfilter.
        /// </summary>
        /// <param name="market">The market name to use.</param>
        [KernelFunction(Name = "kernel.setmarket")]
        [Obsolete("Kernel function is deprecated in favor of kernel.setfilter.")]
        internal static void SetMarket(string market)
        {
            ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["market"] = market;
            ResetCurrentView();
        }

        /// <summary>
        /// Gets the store number value in the resource filter. This is a deprecated function in favor of kernel.getfilter.
        /// </summary>
        /// <returns>The store number name string.</returns>
        [KernelFunction(Name = "kernel.getstorenumber")]
        [Obsolete("Kernel function is deprecated in favor of kernel.getfilter.")]
        internal static string GetStoreNumber()
        {
            return ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["store_number"];
        }

        /// <summary>
        /// Sets the store number value in the resource filter. This is a deprecated function in favor of kernel.setfilter.
        /// </summary>
        /// <param name="storeNumber">The store number to use.</param>
        [KernelFunction(Name = "kernel.setstorenumber")]
        [Obsolete("Kernel function is deprecated in favor of kernel.setfilter.")]
        internal static void SetStoreNumber(string storeNumber)
        {
            ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["store_number"] = storeNumber;
            ResetCurrentView();
        }

        /// <summary>
        /// Gets the culture value in the resource filter. This is a deprecated function in favor of kernel.getfilter.
        /// </summary>
        /// <returns>The culture name string.</returns>
        [KernelFunction(Name = "kernel.getculture")]
        [Obsolete("Kernel function is deprecated in favor of kernel.getfilter.")]
        internal static string GetCulture()
        {
            return ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["culture"];
        }


        /// <summary>
        /// Sets the culture value in the resource filter. This is a deprecated function in favor of kernel.setfilter.
        /// </summary>
        /// <param name="culture">The culture name to use.</param>
        [KernelFunction(Name = "kernel.setculture")]
        [Obsolete("Kernel function is deprecated in favor of kernel.setfilter.")]
        internal static void SetCulture(string culture)
        {
            ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["culture"] = culture;
            ResetCurrentView();
        }

        /// <summary>
        /// Gets the environment value in the resource filter. This is a deprecated function in favor of kernel.getfilter.
        /// </summary>
        /// <returns>The environment name string.</returns>
        [KernelFunction(Name = "kernel.getenvironment")]
        [Obsolete("Kernel function is deprecated in favor of kernel.getfilter.")]
        internal static string GetEnvironment()
        {
            return ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["environment"];
        }

        /// <summary>
        /// Sets the environment value in the resource filter. This is a deprecated function in favor of kernel.setfilter.
        /// </summary>
        /// <param name="environment">The environment name to use.</param>
        [KernelFunction(Name = "kernel.setenvironment")]
        [Obsolete("Kernel function is deprecated in favor of kernel.setfilter.")]
        internal static void SetEnvironment(string environment)
        {
            ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["environment"] = environment;
            ResetCurrentView();
        }

        /// <summary>
        /// Gets the runtime value in the resource filter. This is a deprecated function in favor of kernel.getfilter.
        /// </summary>
        /// <returns>The runtime name string.</returns>
        [KernelFunction(Name = "kernel.getruntime")]
        [Obsolete("Kernel function is deprecated in favor of kernel.getfilter.")]
        internal static string GetRuntime()
        {
            return ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["runtime"];
        }

        /// <summary>
        /// Gets the platform value in the resource filter. This is a deprecated function in favor of kernel.getfilter.
        /// </summary>
        /// <returns>The platform name string.</returns>
        [KernelFunction(Name = "kernel.getplatform")]
        [Obsolete("Kernel function is deprecated in favor of kernel.getfilter.")]
        internal static string GetPlatform()
        {
            return ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["platform"];
        }

        /// <summary>
        /// Gets the application value in the resource filter. This is a deprecated function in favor of kernel.getfilter.
        /// </summary>
        /// <returns>The application name string.</returns>
        [KernelFunction(Name = "kernel.getapplication")]
        [Obsolete("Kernel function is deprecated in favor of kernel.getfilter.")]
        internal static string GetApplication()
        {
            return ServiceLocator.Instance.GetService<IResourceBundleService>().Filter["application"];
        }

        /// <summary>
        /// Reads the status message kept by the bundle service; the service is not null-checked.
        /// </summary>
        [KernelFunction(Name = "kernel.getswitchstatusmessage")]
        internal static string GetSwitchStatusMessage()
        {
            return ServiceLocator.Instance.GetService<IResourceBundleService>().SwitchStatusMessage;
        }

        /// <summary>
        /// Stores a status message on the bundle service, where a later getswitchstatusmessage call
        /// reads it.
        /// </summary>
        [KernelFunction(Name = "kernel.setswitchstatusmessage")]
        internal static void SetSwitchStatusMessage(string message)
        {
            ServiceLocator.Instance.GetService<IResourceBundleService>().SwitchStatusMessage = message;
        }

        /// <summary>
        /// This method validates the culture value (i.e. en-US) against the runtime's list of specific cultures. It does a string compare
        /// on the culture names.
        /// </summary>
        /// <param name="culture">The culture value to validate</param>
        /// <returns>A <see cref="System.Boolean"/> value</returns>
        [KernelFunction(Name = "kernel.isculturevalid")]
        internal static bool IsCultureValid(string culture)
        {
            // Only specific cultures such as en-US pass; neutral names such as "en" do not. The
            // comparison is ordinal and case-sensitive.
            return System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures).
                Any(c => c.Name == culture);
        }

        /// <summary>
        /// This method loads an XML document that is compliant with XPS standards. This should be used specifically over the XDocument implementation,
        /// when you are using a Grid Container in a view with Display Properties, which require preloaded XPS documents.
        /// </summary>
        /// <param name="documentName">The name of the resource containing the XPS document</param>
        [KernelFunction(Name = "kernel.load_xps_document")]
        internal static void LoadXPSDocument(string documentName)
        {
            LogHelper.Instance.Log("Starting load of XPS document");
            IResourceBundleService xpsDocumentService = ServiceLocator.Instance.GetService<IResourceBundleService>();
            // The loaded document is not returned; the call is made for its effect on the service,
            // and with no service it does nothing.
            xpsDocumentService?.GetXpsDocument(documentName);
            LogHelper.Instance.Log("Finished load of XPS document");
        }

        /// <summary>
        /// This method clears the view cache and shows the current kiosk view again.
        /// </summary>
        private static void ResetCurrentView()
        {
            // Clearing the cache before Show makes the view render with the current filter values.
            IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
            viewService.ClearCache(true);
            viewService.Show();
        }
    }
}
