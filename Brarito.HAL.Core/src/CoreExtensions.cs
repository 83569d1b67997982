/*
 * Reads an XML attribute with conversion and a default, and provides a helper that removes
 * substrings.
 */
using System.Xml;

namespace Brarito.HAL.Core
{
    public static class CoreExtensions
    {
        public static T GetAttributeValue<T>(this XmlNode node, string name, T defaultValue)
        {
            // A missing attribute and a node with no attribute collection both give the default; a
            // present but empty value is converted, not defaulted.
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            if (attribute == null)
                return defaultValue;
            return (T)ConversionHelper.ChangeType(attribute.Value, typeof(T));
        }

        public static string RemoveString(this string value, string remove)
        {
            // Removes every occurrence, not only the first.
            return value.Replace(remove, string.Empty);
        }
    }
}
