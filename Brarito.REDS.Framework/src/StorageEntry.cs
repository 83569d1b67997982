namespace Brarito.REDS.Framework
{
    /// <summary>
    /// The entry of a bundle's storage that holds a resource.
    /// </summary>
    public class StorageEntry
    {
        public StorageEntry(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The entry's path inside the bundle storage.
        /// </summary>
        public string Path { get; }
    }
}
