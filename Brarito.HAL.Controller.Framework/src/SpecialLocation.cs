using System.Xml;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents a special location on the kiosk.
  /// </summary>
  public class SpecialLocation
  {
    /// <summary>
    /// Gets whether or not the location should be considered secure.
    /// </summary>
    public bool IsSecureLocation { get; protected set; }
    /// <summary>
    /// Gets whether or not movements are allowed to this location.
    /// </summary>
    public bool CanMoveTo { get; protected set; }

    /// <summary>
    /// Gets the <see cref="String"/> name.
    /// </summary>
    public string Name { get; private set; }
    /// <summary>
    /// Gets the <see cref="int"/> deck.
    /// </summary>
    public int? Deck { get; private set; }
    /// <summary>
    /// Gets the <see cref="Range"/> of slots.
    /// </summary>
    public Range Slots { get; private set; }
    /// <summary>
    /// Gets the <see cref="int"/> y-value.
    /// </summary>
    public int? Offset { get; protected set; }

    /// <summary>
    /// Always returns an empty string.
    /// </summary>
    public virtual string EncryptedPassword
    {
      get { return string.Empty; }
    }

    /// <summary>
    /// Gets a <see cref="Location"/> value that is moveable, or null.
    /// </summary>
    public virtual Location MoveableLocation()
    {
      // Offset-only locations and secure locations give null. Otherwise the result is the first
      // slot of the range.
      if (Deck == null || IsSecureLocation)
        return null;
      return new Location(Deck.Value, Slots.Start);
    }

    /// <summary>
    /// Gets whether or not a slot should be excluded from ESP.
    /// </summary>
    internal virtual bool ExcludeFromESP(Deck deck, int slot)
    {
      // The base class excludes nothing. Subclasses can override this.
      return false;
    }

    /// <summary>
    /// Creates a new <see cref="SpecialLocation"/> instance.
    /// </summary>
    public SpecialLocation(string name, int deck, Range slotRange)
    {
      Name = name;
      Deck = deck;
      Slots = slotRange;
    }

    /// <summary>
    /// Creates a new <see cref="SpecialLocation"/> instance.
    /// </summary>
    public SpecialLocation(string name, int offset)
    {
      Name = name;
      Offset = offset;
    }

    /// <summary>
    /// Deserializes the object from an <see cref="XmlNode"/>.
    /// </summary>
    public static SpecialLocation FromXmlNode(XmlNode node)
    {
      string name = node.GetAttributeValue<string>("Name", null);
      int deck = node.GetAttributeValue<int>("Deck", -1);
      // A Deck of -1, or no Deck attribute, marks the offset form. Otherwise the location is a
      // deck with a slot range.
      if (deck != -1)
      {
        int startSlot = node.GetAttributeValue<int>("StartSlot", -1);
        // A missing StartSlot or EndSlot becomes -1 inside the range.
        int endSlot = node.GetAttributeValue<int>("EndSlot", -1);
        return new SpecialLocation(name, deck, new Range(startSlot, endSlot));
      }

      // A missing YOffset becomes 0, so the Value call here always has a value.
      int? yOffset = node.GetAttributeValue<int?>("YOffset", 0);
      return new SpecialLocation(name, yOffset.Value);
    }

    /// <summary>
    /// Creates an XML element for the special location.
    /// </summary>
    public void ToXmlWriter(XmlWriter writer)
    {
      writer.WriteStartElement("SpecialLocation");
      writer.WriteAttributeString("Name", Name);
      // The constructor used decides the form that is written. The deck constructor gives Deck and
      // slots, and the offset constructor gives YOffset.
      if (Deck != null)
      {
        writer.WriteAttributeString("Deck", XmlConvert.ToString(Deck.Value));
        writer.WriteAttributeString("StartSlot", XmlConvert.ToString(Slots.Start));
        writer.WriteAttributeString("EndSlot", XmlConvert.ToString(Slots.End));
      }
      else
        writer.WriteAttributeString("YOffset", XmlConvert.ToString(Offset.Value));
      writer.WriteEndElement();
    }

    private SpecialLocation()
    {
      // The public constructors leave IsSecureLocation false. Only this constructor sets it to
      // true.
      this.IsSecureLocation = true;
    }
  }
}
