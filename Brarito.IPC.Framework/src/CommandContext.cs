using System.Collections.Generic;

namespace Brarito.IPC.Framework
{
    /// <summary>
    /// One command being run: the words after the form name, and the messages and errors of the answer.
    /// </summary>
    public class CommandContext
    {
        public string[] Parameters { get; set; }
        public List<string> Messages { get; } = new List<string>();
        public List<Error> Errors { get; } = new List<Error>();
    }
}
