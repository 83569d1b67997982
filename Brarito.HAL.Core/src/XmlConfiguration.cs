using System.Reflection;
using System.Xml;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// Sets a subclass's properties from matching XML attributes, then raises
    /// ConfigurationChangeEnd.
    /// </summary>
    public abstract class XmlConfiguration
    {
        public delegate void ConfigurationChangeHandler();

        public event ConfigurationChangeHandler ConfigurationChangeEnd;

        public void Load(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                // Name matching ignores case, so an attribute named baud sets Baud; attributes
                // with no writable property are skipped.
                PropertyInfo property = GetType().GetProperty(attribute.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite)
                    property.SetValue(this, ConversionHelper.ChangeType(attribute.Value, property.PropertyType), null);
            }
            // Raised once, after all attributes are applied, so handlers see the full set.
            ConfigurationChangeEnd?.Invoke();
        }
    }
}
