/*
 * One error or warning with a code, a description and details. NewError and NewWarning differ only
 * in IsWarning. The exception overload stores the exception's full text as the details.
 */
using System;

namespace Brarito.KioskEngine.ComponentModel
{
    public class Error
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public string Details { get; set; }

        /// <summary>
        /// A warning is reported with the errors but does not count as one (ErrorList.ContainsError).
        /// </summary>
        public bool IsWarning { get; set; }

        public static Error NewError(string code, string description, string details)
        {
            return new Error { Code = code, Description = description, Details = details };
        }

        public static Error NewWarning(string code, string description, string details)
        {
            return new Error { Code = code, Description = description, Details = details, IsWarning = true };
        }

        public static Error NewError(string code, string description, Exception exception)
        {
            // A null exception gives null details instead of throwing.
            return NewError(code, description, exception?.ToString());
        }

        public override string ToString()
        {
            // For example, code E1, description Failed and null details give "E1: Failed " with a
            // trailing space.
            return string.Format("{0}: {1} {2}", Code, Description, Details);
        }
    }
}
