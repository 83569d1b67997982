using System;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Marks a view definition class for the view registry, under its view name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ViewDefinitionAttribute : Attribute
    {
        public string ViewName { get; set; }
    }
}
