using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace KioskClientService.API.Validation
{
    /// <summary>
    /// Checks that a IEnumerable is non-null and contains at least a single element
    /// Null and Empty collections will fail
    /// </summary>
    public class NotEmptyEnumerableAttribute : ValidationAttribute
    {
        public const string DefaultErrorMessage = "The {0} field must not be null and have at least one element";

        public NotEmptyEnumerableAttribute() : base (DefaultErrorMessage)
        {            
        }

        /// <summary>
        /// Any value that is not an IEnumerable also fails, so a scalar field with this attribute
        /// can never be valid.
        /// </summary>
        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return false;
            }

            var valueAsEnumerable = value as IEnumerable;
            if (valueAsEnumerable == null)
            {
                return false;
            }

            // At most one element is read, so large or lazy sequences are not walked in full.
            foreach (var _ in valueAsEnumerable)
            {
                //at least one element
                return true;
            }

            return false;
        }
    }
}
