namespace Brarito.REDS.Framework
{
    /// <summary>
    /// A loaded resource bundle and the storage its entries are read from.
    /// </summary>
    public interface IResourceBundle : IBundleSpecifier
    {
        IBundleStorage Storage { get; }
    }
}
