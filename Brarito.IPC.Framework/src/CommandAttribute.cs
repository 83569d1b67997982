using System;

namespace Brarito.IPC.Framework
{
    /// <summary>
    /// Marks a class whose [CommandForm] methods answer the command lines starting with Name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CommandAttribute : Attribute
    {
        public CommandAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
