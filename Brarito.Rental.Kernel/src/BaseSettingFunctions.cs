/*
 * Provides reflection helpers for dotted property paths such as "A.B.C", resolved one segment at a
 * time. They can read the final value, or locate the owning object and PropertyInfo so a caller
 * can set it. A third helper converts loosely typed values to a property's type. Lookups use
 * Type.GetProperty by name, so each segment must match a public property name exactly, including
 * case.
 */
using System;
using System.Linq;

namespace Brarito.Rental.Kernel
{
    public class BaseSettingFunctions
    {
        public object ConvertValueToPropertyType(System.Reflection.PropertyInfo propertyInfo, object value)
        {
            object newValue = value;
            if(value != null)
            {
                // Get the property's underlying type.
                var propertyType = propertyInfo.PropertyType;
                // Nullable properties are unwrapped, so an int? target converts the same way as
                // int.
                if (propertyType.IsGenericType
                    && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    propertyType = propertyType.GetGenericArguments()[0];

                // Only int, decimal and enum targets are converted; any other type gets the value
                // unchanged. Convert.ToInt32 rounds to even, so 2.5 becomes 2 and 3.5 becomes 4.
                // Enum.Parse accepts a member name or its numeric text.
                if (propertyType == typeof(int))
                    newValue = Convert.ToInt32(value);
                else if (propertyType == typeof(decimal))
                    newValue = Convert.ToDecimal(value);
                else if (propertyType.IsEnum)
                    newValue = Enum.Parse(propertyType, value.ToString());
            }
            
            
            return newValue;
        }

        public void GetProperty(object obj, string name, out object resultObject, out System.Reflection.PropertyInfo resultPropertyInfo)
        {
            resultObject = null;
            resultPropertyInfo = null;
            var names = name.Split('.').ToList();

            for (int i = 0; i < names.Count(); i++)
            {
                var currentName = names[i];

                // A null intermediate value ends the walk with both outputs still null.
                if (obj == null)                
                    break;

                var property = obj.GetType().GetProperty(currentName);

                if (property != null)
                {
                    // Only the last segment fills the outputs. For "A.B", the loop first replaces
                    // obj with the value of A, then returns that value as the owner and B as the
                    // property.
                    if (i == (names.Count() - 1))
                    {
                        resultPropertyInfo = property;
                        resultObject = obj;
                    }
                    else
                    {
                        obj = property.GetValue(obj, null);
                    }
                }
            }
        }

        public object GetPropertyValue(object obj, string name)
        {
            object resultObject = null;

            // A null root returns null without examining the name.
            if (obj != null)
            {
                var found = false;

                foreach (var namePath in name.Split('.'))
                {
                    if (obj == null)
                        break;

                    found = false;
                    var property = obj.GetType().GetProperty(namePath);

                    if (property != null)
                    {
                        obj = property.GetValue(obj, null);
                        found = true;
                    }
                    else
                    {
                        break;
                    }
                }

                // found reflects only the last segment visited. If a middle value is null, the
                // loop breaks with found still true, so "A.B" with A null returns null rather than
                // throwing.
                if (!found)
                {
                    throw new ArgumentException(string.Format("Error in GetPropertyValue.  Unable to locate property {0}", name));
                }

                resultObject = obj;
            }

            return resultObject;
        }
    }
}
