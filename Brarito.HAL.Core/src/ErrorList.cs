/*
 * An error record with a code, description, details and a warning flag, plus a plain list of such
 * records.
 */
using System.Collections.Generic;

namespace Brarito.HAL.Core
{
    public class Error
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public string Details { get; set; }

        public bool IsWarning { get; set; }

        public static Error NewError(string code, string description, string details)
        {
            // IsWarning stays false; set it afterwards for a warning.
            return new Error { Code = code, Description = description, Details = details };
        }

        public override string ToString()
        {
            // A null part prints as empty: code E1, description Jam and null details give "E1: Jam
            // ".
            return string.Format("{0}: {1} {2}", Code, Description, Details);
        }
    }

    public class ErrorList : List<Error>
    {
    }
}
