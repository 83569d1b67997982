using System;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Names the theme and the view control name that a WPF control is shown for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ThemedControlAttribute : Attribute
    {
        public string ThemeName { get; set; }
        public string ControlName { get; set; }
    }
}
