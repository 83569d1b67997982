using System.Collections.Generic;

namespace Brarito.IPC.Framework
{
    /// <summary>
    /// The answer to one command line, sent back as one line of JSON.
    /// </summary>
    public class CommandResult
    {
        public List<string> CommandMessages { get; set; } = new List<string>();
        public List<Error> Errors { get; set; } = new List<Error>();
    }
}
