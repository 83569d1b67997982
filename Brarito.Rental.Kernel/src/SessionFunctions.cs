/*
 * Gives Lua scripts control over the rental session. Scripts can close the open session and start
 * a new one, query whether a rental session is active, and close shopping cart analytics. They can
 * also read or write any property of Session.Instance by name. The by-name access goes through a
 * single shared BaseSettingFunctions instance, which resolves the name to a property and converts
 * values to its type.
 */
using System;
using System.Reflection;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Services;
using Brarito.Rental.Services.Session;

namespace Brarito.Rental.Kernel
{
    public static class SessionFunctions
    {
        private static BaseSettingFunctions _baseSettingFunctions = new BaseSettingFunctions();

        [KernelFunction(Name = "kernel.close_open_session_and_start_new_rental_session")]
        public static void CloseOpenSessionAndStartNewRentalSession(string newSessionContext)
        {
            try
            {
                // If no IBraritoRental service is registered, the call is skipped silently.
                // Exceptions are logged with their full details and then rethrown to the script.
                ServiceLocator.Instance.GetService<IBraritoRental>()?.CloseOpenSessionAndStartNewRentalSession(newSessionContext, true);
            }
            catch (Exception e)
            {
                LogHelper.Instance.LogEntireException("An unhandled exception was raised in SessionFunctions.CloseOpenSessionAndStartNewRentalSession",
                    e, "CloseOpenSessionAndStartNewRentalSession");
                throw e;
            }
        }

        [KernelFunction(Name = "kernel.is_rental_session_active")]
        public static bool IsRentalSessionActive()
        {
            return OrchestrationService.IsRentalSessionActive();
        }

        [KernelFunction(Name = "kernel.close_shopping_cart_analytics")]
        public static void CloseShoppingCartAnalytics(string sessionId, string isSessionAbandoned)
        {
            // A null id is replaced by a new random Guid rather than rejected, while a malformed
            // non-null id throws. Boolean.Parse accepts only "true" or "false", ignoring case and
            // surrounding whitespace, and throws on anything else, including null.
            Guid parsedSessionId = sessionId != null ? new Guid(sessionId) : Guid.NewGuid();
            OrchestrationService.CloseShoppingCartAnalytics(parsedSessionId, Boolean.Parse(isSessionAbandoned));
        }

        [KernelFunction(Name = "kernel.get_session_value")]
        public static object GetSessionValue(string valueName)
        {
            object result = null;

            if (valueName != null)
            {
                // The name is resolved against Session.Instance by BaseSettingFunctions; a null
                // name throws instead of returning nil.
                result = _baseSettingFunctions.GetPropertyValue(Session.Instance, valueName);
            }
            else
            {
                throw new ArgumentNullException("Error in GetSessionValue.  valueName can not be null.");
            }

            return result;
        }

        [KernelFunction(Name = "kernel.set_session_value")]
        public static void SetPropertyValue(string propertyName, object value)
        {
            Session session = (Session)Session.Instance;

            object propertyObject = null;
            PropertyInfo propertyInfo = null;

            // Resolves the name to the object that owns the property and its PropertyInfo. Both
            // must be found before a write happens; otherwise an ArgumentException names the
            // property.
            _baseSettingFunctions.GetProperty(session, propertyName, out propertyObject, out propertyInfo);

            if(propertyInfo != null && propertyObject != null)
            {
                // The value from Lua is converted to the property's declared type before SetValue.
                var convertedValue = _baseSettingFunctions.ConvertValueToPropertyType(propertyInfo, value);
                propertyInfo.SetValue(propertyObject, convertedValue, null);
            }
            else
            {
                throw new ArgumentException(string.Format("kernel.set_session_value unable to locate property {0}", propertyName));
            }
        }
    }
}
