using System.Drawing;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// The named style sheets of the loaded bundles; a style is looked up by name in its sheet.
    /// </summary>
    public interface IStyleSheetService
    {
        IStyleSheet GetStyleSheet(string name);
    }

    public interface IStyleSheet
    {
        IStyleSheetStyle GetStyle(string name);
    }

    public interface IStyleSheetStyle
    {
        string Name { get; }
    }

    /// <summary>
    /// The fonts of the loaded bundles, by name.
    /// </summary>
    public interface IFontCacheService
    {
        Font GetFont(string name);
    }
}
