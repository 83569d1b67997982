/*
 * Lets scripts read and write properties of the ApplicationState singleton by dotted path. Both
 * functions hand the path walking to one shared BaseSettingFunctions instance. Writes also convert
 * the incoming value to the target property's type first.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Services;
using System;

namespace Brarito.Rental.Kernel
{
    public class ApplicationStateFunctions
    {
        static BaseSettingFunctions _baseSettingFunctions = new BaseSettingFunctions();

        [KernelFunction(Name = "kernel.get_application_state_value")]
        public static object GetSessionValue(string valueName)
        {           
            object resultObject = null;

            // A null name is rejected up front. An unknown path makes GetPropertyValue throw
            // ArgumentException instead.
            if(valueName != null)
                resultObject = _baseSettingFunctions.GetPropertyValue(ApplicationState.Instance, valueName);
            else
                throw new ArgumentNullException("Error in GetSessionValue.  valueName can not be null.");

            return resultObject;
        }

        [KernelFunction(Name = "kernel.set_application_state_value")]
        public static void SetPropertyValue(string propertyName, object value)
        {
            var appState = ApplicationState.Instance;

            object obj = null;
            System.Reflection.PropertyInfo propertyInfo = null;
            // Walks the path so that obj receives the object owning the last segment and
            // propertyInfo receives that segment's property. Both stay null if the last segment
            // cannot be resolved, which leads to the ArgumentException below.
            _baseSettingFunctions.GetProperty(ApplicationState.Instance, propertyName, out obj, out propertyInfo);

            if (propertyInfo != null && obj != null)
            {
                // Conversion runs before SetValue so that script numbers and strings fit int,
                // decimal and enum properties.
                object newValue = _baseSettingFunctions.ConvertValueToPropertyType(propertyInfo, value);
                propertyInfo.SetValue(obj, newValue, null);
            }
            else
                throw new ArgumentException(string.Format("kernel.set_application_state_value unable to locate property {0}", propertyName));
        }
    }
}
