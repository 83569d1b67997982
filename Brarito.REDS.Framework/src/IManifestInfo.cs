namespace Brarito.REDS.Framework
{
    /// <summary>
    /// The manifest of the active bundle.
    /// </summary>
    public interface IManifestInfo
    {
        string ProductName { get; }
    }
}
