namespace Brarito.REDS.Framework
{
    /// <summary>
    /// An aspect of a resource that carries content: a string or a byte array.
    /// </summary>
    public interface IResourceAspect : IAspect
    {
        object GetContent();
    }
}
