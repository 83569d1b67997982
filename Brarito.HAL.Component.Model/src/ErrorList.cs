/*
 * HAL errors; an error flagged IsWarning does not make a command result fail.
 */
using System.Collections.Generic;

namespace Brarito.HAL.Component.Model
{
    public class Error
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public string Details { get; set; }
        public bool IsWarning { get; set; }
    }

    public class ErrorList : List<Error>
    {
    }
}
