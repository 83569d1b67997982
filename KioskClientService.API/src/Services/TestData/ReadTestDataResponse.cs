using System;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.TestData
{
    /// <summary>
    /// Holds one test data value as the raw string from the category file. It starts out successful
    /// and is marked failed only by the service's error paths.
    /// </summary>
    public class ReadTestDataResponse: BaseResponse
    {
        public ReadTestDataResponse(): base(200)
        {
            Success = true;
        }

        public string PropertyValue { get; set; }

        /// <summary>
        /// Converts the string PropertyValue to the generic type passed in.  Can convert to
        /// nullable types.  Will also convert to enums.
        /// </summary>
        /// <typeparam name="T">Type you want PropertyValue converted to.  Can be nullable type or an enum</typeparam>
        public T GetPropertyValue<T>()
        {
            Type objectType = typeof(T);
            // This is non-null only for Nullable<T>, such as bool?, and then the conversion
            // targets the inner type.
            Type underlyingType = Nullable.GetUnderlyingType(typeof(T));
            T returnValue;
            
            // Checks to see if the object can be converted to nullable and if the string is null.
            // If the string is null it returns null.
            if (underlyingType != null)
            {
                objectType = underlyingType;

                // For a nullable T a missing value returns null. For a non-nullable T a null
                // string goes on to Convert.ChangeType, which gives default for value types.
                if (PropertyValue == null)
                {
                    return default(T);
                }
            }

            // Enums need to be handled with a parse
            if (objectType.IsEnum)
            {
                // Enum.Parse is case-sensitive and throws on an unknown name or a null value.
                return (T)Enum.Parse(objectType, PropertyValue);
            }

            try
            {
                returnValue = (T) Convert.ChangeType(PropertyValue, objectType);
            }
            catch (Exception e)
            {
                // If it can be converted to nullable then return null instead.
                if (underlyingType != null)
                {
                    returnValue = default(T);
                }
                else
                {
                    // Rethrowing with "throw e" resets the exception's stack trace to this line.
                    throw e;
                }
            }

            return returnValue;
        }
    }
}
