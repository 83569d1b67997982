using System.ComponentModel.DataAnnotations;

namespace KioskClientService.API.App
{
    /// <summary>
    /// A range check whose error message takes the value that failed as {0}, where
    /// RangeAttribute puts the field's name.
    /// </summary>
    public class ValueRangeAttribute : RangeAttribute
    {
        public ValueRangeAttribute(int minimum, int maximum) : base(minimum, maximum)
        {
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            return IsValid(value)
                ? ValidationResult.Success
                : new ValidationResult(string.Format(ErrorMessageString, value, Minimum, Maximum), new[] { validationContext.MemberName });
        }
    }
}
