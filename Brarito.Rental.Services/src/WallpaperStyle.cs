namespace Brarito.Rental.Services
{
    /// <summary>
    /// The Wallpaper Style Option
    /// </summary>
    public enum WallpaperStyle
    {
        /// <summary>
        /// The values are listed in order, and NoChange leaves the wallpaper alone on shutdown.
        /// </summary>
        Tile,
        Center,
        Stretch,
        /// <summary>
        /// No change on shutdown
        /// </summary>
        NoChange,
    }
}
