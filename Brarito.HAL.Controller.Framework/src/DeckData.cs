/*
 * Represents one piece of media at a deck and slot, and moves it to and from an XML item element.
 * FromXML reads every attribute first. A bad return time or merch-flags value falls back to null
 * or None. Missing or out-of-range identity fails: a missing deck, slot or id, an overlong
 * barcode, an unknown deck or an out-of-range slot each add one error, are logged and return null.
 * WriteToXML writes the same attribute names back, and FromXML reads them. Equals compares
 * position, id, exclusion, stuck count and return date.
 */
using System;
using Brarito.HAL.Core;
using System.Xml;

namespace Brarito.HAL.Controller.Framework
{
  // This represents a piece of media on a deck.
  internal class DeckData
  {
    /// <summary>
    /// Barcodes of up to 100 characters pass; 101 or more are rejected by FromXML.
    /// </summary>
    private const int MaximumBarcodeSize = 100;

    // From DeckData to Location
    public static implicit operator Location(DeckData loc)
    { return new Location(loc.Deck, loc.Slot); }

    // ID is the ID of the note or piece of media on deck.
    internal int Deck { get; set; }
    internal int Slot { get; set; }
    internal string ID { get; set; }
    internal DateTime? ReturnDate { get; set; }
    internal bool Excluded { get; set; }
    internal int EmptyStuckCount { get; set; }
    internal MerchFlags MerchFlags { get; set; }

    // Loads from an item XML element.
    internal static DeckData FromXML(XmlNode node, ErrorList errors)
    {
      // These three default to null so that a missing attribute is caught by the validation check
      // further down.
      int? deck = node.GetAttributeValue<int?>("deck", null);
      int? slot = node.GetAttributeValue<int?>("slot", null);
      string barcode = node.GetAttributeValue<string>("id", null);

      string returnTime = node.GetAttributeValue<string>("ReturnTime", null);
      DateTime? ReturnDate = null;
      // "NONE" is the marker WriteToXML writes when there is no return date, so it maps back to
      // null here.
      if (!string.IsNullOrEmpty(returnTime) && !returnTime.Equals("NONE"))
      {
        try
        {
          // Parsing uses the current culture, the same culture WriteToXML formats with, so dates
          // round-trip only on a machine with matching culture settings.
          ReturnDate = DateTime.Parse(returnTime);
        }
        catch (Exception)
        {
          LogHelper.Instance.Log(
              string.Format("Unable to parse date time {0}", returnTime), LogEntryType.Error);
          ReturnDate = null;
        }
      }
      bool excluded = node.GetAttributeValue<bool>("excluded", false);
      int emptyStuckCount = node.GetAttributeValue<int>("emptyStuckCount", 0);
      // Defaulting to the text of MerchFlags.None means an absent attribute parses successfully to
      // None.
      string merchAttribute = node.GetAttributeValue<string>("merchFlags", MerchFlags.None.ToString());
      MerchFlags merchFlags = MerchFlags.None;
      try
      {
        // Matching ignores case, so "none" and "None" give the same value; text that does not
        // parse falls back to None.
        merchFlags = (MerchFlags)Enum.Parse(typeof(MerchFlags), merchAttribute, true);
      }
      catch
      {
        merchFlags = MerchFlags.None;
      }

      // Checks run in order and the first failure returns null, so a bad item adds exactly one
      // error to the list.
      if (!deck.HasValue || !slot.HasValue || string.IsNullOrEmpty(barcode))
      {
        errors.Add(Error.NewError("P002",
            "A valid deck, slot, and id must be specified for each item element.",
            "Add a valid item element with a deck, slot, and id attributes."));
        LogHelper.Instance.Log(string.Format(
            "Attempt to import invalid item. XmlNode: {0}", node.OuterXml), LogEntryType.Error);
        return null;
      }

      if (barcode.Length > MaximumBarcodeSize)
      {
        errors.Add(Error.NewError("P002",
            string.Format("Barcode {0} exceeds the maximum length of {1} characters.", barcode, MaximumBarcodeSize),
            "Ensure that the length of the barcode is valid."));
        LogHelper.Instance.Log(string.Format(
            "Barcode {0} exceeds the maximum length of {1} characters.", barcode, MaximumBarcodeSize), LogEntryType.Error);
        return null;
      }

      // A deck is matched by its configured Number, not by list position; Find returns null when
      // none matches.
      var d = DecksManager.Instance.Decks.Find(x => x.Number == deck && deck.HasValue);
      if (null == d)
      {
        errors.Add(Error.NewError("P003",
            string.Format("The deck value must be between 1 and {0}.",
            DecksManager.Instance.Decks.Count),
            "Ensure the deck attribute value is within the valid range."));
        LogHelper.Instance.Log(string.Format(
            "Deck {0} doesn't match any decks in the configuration.", deck), LogEntryType.Error);
        return null;
      }

      // For a deck with 90 slots, slot 0 or 91 is rejected and slots 1 through 90 pass.
      if (slot < 1 || d.NumberOfSlots < slot)
      {
        errors.Add(Error.NewError("P003",
            string.Format("The slot must be between 1 and {0}.", d.NumberOfSlots),
            "Ensure the slot number is within the valid range."));
        LogHelper.Instance.Log(string.Format(
            "Deck {0} expects a value between 1 and {1}, received {2}",
            d.Number, d.NumberOfSlots, slot), LogEntryType.Error);
        return null;
      }

      // An instance is built only after every check has passed, so a returned item always names a
      // configured deck and slot.
      return new DeckData()
      {
        Deck = deck.Value, Slot = slot.Value, ReturnDate = ReturnDate,
        Excluded = excluded, EmptyStuckCount = emptyStuckCount,
        MerchFlags = merchFlags, ID = barcode
      };
    }

    /// <summary>
    /// MerchFlags is not compared, so two items that differ only in flags are equal.
    /// </summary>
    public override bool Equals(object o)
    {
      DeckData criteria = o as DeckData;
      if (criteria == null)
        return false;

      // Walk the fields here bub.
      if (ReferenceEquals(this, criteria))
        return true;

      if (Deck != criteria.Deck || Slot != criteria.Slot)
        return false;

      if (ID != criteria.ID)
        return false;

      if (Excluded != criteria.Excluded)
        return false;

      if (EmptyStuckCount != criteria.EmptyStuckCount)
        return false;

      // Nullable equality treats two missing return dates as equal and a missing date as unequal
      // to any set one.
      return ReturnDate == null ?
        criteria.ReturnDate == null : ReturnDate.Equals(criteria.ReturnDate);
    }

    internal void WriteToXML(XmlTextWriter writer)
    {
      writer.WriteAttributeString("deck", XmlConvert.ToString(Deck));
      writer.WriteAttributeString("slot", XmlConvert.ToString(Slot));
      writer.WriteAttributeString("id", ID);

      // "NONE" stands for no return date, and FromXML reads it back as null.
      writer.WriteAttributeString("ReturnTime", (ReturnDate == null) ? "NONE" : ReturnDate.Value.ToString());

      writer.WriteAttributeString("excluded", Excluded.ToString());
      writer.WriteAttributeString("emptyStuckCount", EmptyStuckCount.ToString());
      writer.WriteAttributeString("merchFlags", MerchFlags.ToString());
    }

    /// <summary>
    /// Items built directly start with ID "EMPTY" and no merch flags; FromXML overwrites both.
    /// </summary>
    internal DeckData()
    {
      ID = "EMPTY";
      MerchFlags = MerchFlags.None;
    }
  }
}
