using System.Xml;

namespace Brarito.Core
{
    public static class XmlNodeExtensions
    {
        public static T GetAttributeValue<T>(this XmlNode node, string name)
        {
            var attribute = node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? default(T) : (T)ConversionHelper.ChangeType(attribute.Value, typeof(T));
        }

        public static T GetNodeValue<T>(this XmlNode node, T defaultValue)
        {
            var text = node.InnerText;
            return string.IsNullOrEmpty(text) ? defaultValue : (T)ConversionHelper.ChangeType(text, typeof(T));
        }
    }
}
