using System.Collections.Generic;

namespace Brarito.REDS.Framework
{
    /// <summary>
    /// A resource of a bundle (a script, image, XML document ...), with the resources it depends on and
    /// its aspects.
    /// </summary>
    public interface IResource
    {
        string Name { get; }

        /// <summary>
        /// The names of the resources that must be loaded before this one.
        /// </summary>
        IList<string> Dependencies { get; }

        StorageEntry StorageEntry { get; }

        /// <summary>
        /// Returns a property of the resource, or null when it has none of that name.
        /// </summary>
        object this[string propertyName] { get; }

        /// <summary>
        /// Returns the named aspect, or null when the resource has none of that name.
        /// </summary>
        IResourceAspect GetAspect(string aspectName);

        /// <summary>
        /// Returns true when a bundle other than the ones named in <paramref name="exclusions"/> overrides this resource.
        /// </summary>
        bool IsOverriden(IEnumerable<string> exclusions);
    }
}
