using System;

namespace Brarito.IPC.Framework
{
    /// <summary>
    /// Marks the method answering "command Name ..."; it takes a CommandContext or the parameters as string[].
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandFormAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
