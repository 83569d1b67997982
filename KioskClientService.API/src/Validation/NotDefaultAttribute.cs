using System;
using System.ComponentModel.DataAnnotations;

namespace KioskClientService.API.Validation
{
    /// <summary>
    /// Check that a value has been assigned (is not the default value)
    /// Intended for enums where the default is 0, as there is no way to know if 0 was assigned or left unassigned.
    /// </summary>
    public class NotDefaultAttribute : ValidationAttribute
    {
        public const string DefaultErrorMessage = "The {0} field must not have the default value";
        public NotDefaultAttribute() : base(DefaultErrorMessage)
        {
        }

        /// <summary>
        /// A null value passes on purpose so that this attribute can be combined with [Required].
        /// </summary>
        public override bool IsValid(object value)
        {
            if (value == null)
            {
                //use [Required] for null checks
                return true;
            }

            var type = value.GetType();
            if (type.IsValueType)
            {
                // Activator.CreateInstance on a value type gives its zero value: 0 for int, the
                // member with value 0 for an enum.
                var defaultValue = Activator.CreateInstance(type);
                // An enum member that is explicitly defined as 0 is still rejected, because it
                // cannot be told apart from an unassigned value.
                return !value.Equals(defaultValue);
            }

            //this attribute was applied to a class/interface/etc - we don't support that
            return true;
        }
    }
}
