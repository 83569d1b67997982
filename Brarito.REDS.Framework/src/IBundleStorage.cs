namespace Brarito.REDS.Framework
{
    /// <summary>
    /// The physical store of a bundle (its files), read by entry name.
    /// </summary>
    public interface IBundleStorage
    {
        /// <summary>
        /// Returns the bytes of the named entry.
        /// </summary>
        byte[] GetEntryContent(string entryName);
    }
}
