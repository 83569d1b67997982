using System.Collections.Generic;
using System.Windows.Controls;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The themes whose controls carry ThemedControlAttribute, and the one the views are styled with.
    /// </summary>
    public interface IThemeService
    {
        List<ITheme> Themes { get; }
        ITheme CurrentTheme { get; set; }
        void RegisterThemedControls(string assemblyFileName);
    }

    public interface ITheme
    {
        string Name { get; }
        bool IsDefault { get; set; }
        bool IsAnimated { get; set; }
        void SetStyle(Control control);
    }
}
