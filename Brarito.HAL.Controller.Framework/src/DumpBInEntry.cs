using System;
using System.Xml;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents an item that was placed in the dump bin.
  /// </summary>
  public sealed class DumpBinEntry
  {
    /// <summary>
    /// Gets the date and time the item was put into the dump bin.
    /// </summary>
    public DateTime PutTime { get; private set; }
    /// <summary>
    /// Gets the inventory ID of the item.
    /// </summary>
    public string ID { get; private set; }

    /// <summary>
    /// Gets a <see cref="DumpBinEntry"/> instance based on an <see cref="XmlNode"/> object.
    /// </summary>
    public static DumpBinEntry FromXml(XmlNode node)
    {
      var id = node.GetAttributeValue<string>("id", null);
      // Only a missing id rejects the entry. An empty id is still accepted.
      if (id == null)
        return null;

      string putTime = node.GetAttributeValue<string>("PutTime", null);
      // A missing or unparseable PutTime becomes the load time, so the entry is kept rather than
      // dropped.
      DateTime pt = DateTime.Now;
      if (!string.IsNullOrEmpty(putTime))
      {
        try
        {
          pt = DateTime.Parse(putTime);
        }
        catch (Exception)
        {
          LogHelper.Instance.Log(
            string.Format("Unable to parse date time {0}", putTime), LogEntryType.Error);
          pt = DateTime.Now;
        }
      }

      return new DumpBinEntry(id, pt);
    }

    /// <summary>
    /// Writes an object to an <see cref="XmlWriter"/> instance.
    /// </summary>
    internal void WriteElement(XmlWriter writer)
    {
      writer.WriteStartElement("bin-item");
      // The time is written in the default string form so that DateTime.Parse on load can read it
      // back.
      writer.WriteAttributeString("PutTime", PutTime.ToString());
      writer.WriteAttributeString("id", ID);
      writer.WriteEndElement();
    }

    internal DumpBinEntry(string id, DateTime putTime)
    {
      PutTime = putTime;
      ID = id;
    }
  }
}
