using System;

namespace Brarito.Core
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UsageAttribute : Attribute
    {
        public UsageAttribute(string usage)
        {
            Usage = usage;
        }

        public string Usage { get; private set; }
    }
}
