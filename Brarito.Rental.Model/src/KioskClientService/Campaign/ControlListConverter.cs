/*
 * Converts ControlList to and from JSON for Newtonsoft.Json, which picks it up through the
 * attribute on ControlList. ReadJson loads the array and reads each entry's ControlType. It builds
 * the matching private class and sets that class's own fields, then sets the ControlId and
 * DisplayDuration that all kinds share. WriteJson serializes each control in turn. Every field is
 * read through Value, so a missing or null property yields the type's default.
 */
using System;
using System.Linq;
using Brarito.Rental.Model.KioskClientService.Promotion;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brarito.Rental.Model.KioskClientService.Campaign
{
    /// <summary>
    /// Reads a start screen's controls: each entry becomes a carousel or a start asset by its
    /// ControlType (property names in any case); any other type stays a plain control.
    /// </summary>
    public class ControlListConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Only the exact ControlList type matches, so a subclass would not be claimed through
            // CanConvert.
            return objectType == typeof(ControlList);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // A JSON null gives a null list, not an empty one.
                return null;
            }
            var list = new ControlList();
            // Any token other than the start of an array makes JArray.Load throw.
            foreach (var item in JArray.Load(reader))
            {
                Control control;
                // A missing or null ControlType becomes NotSet. For example, an entry with
                // controlType 2 and maxTitles 5 becomes a CarouselControl with MaxTitles 5.
                switch (Value<ControlType?>(item, nameof(IControl.ControlType), serializer) ?? ControlType.NotSet)
                {
                    case ControlType.Carousel:
                        control = new CarouselControl { MaxTitles = Value<int?>(item, nameof(ICarouselControl.MaxTitles), serializer) };
                        break;
                    case ControlType.StartAsset:
                        // Order is the only field given a fallback: a missing Order becomes 0,
                        // while the other fields stay null.
                        control = new StartAssetControl
                        {
                            Asset = Value<Asset>(item, nameof(IStartAssetControl.Asset), serializer),
                            Target = Value<AssetTarget?>(item, nameof(IStartAssetControl.Target), serializer),
                            TargetValue = Value<string>(item, nameof(IStartAssetControl.TargetValue), serializer),
                            Order = Value<short?>(item, nameof(IStartAssetControl.Order), serializer) ?? 0,
                            ShowPressToStart = Value<bool?>(item, nameof(IStartAssetControl.ShowPressToStart), serializer),
                            IncludeIfNoInventory = Value<bool?>(item, nameof(IStartAssetControl.IncludeIfNoInventory), serializer),
                            Validation = Value<StartScreenPromotionCodeValidationResponse>(item, nameof(IStartAssetControl.Validation), serializer)
                        };
                        break;
                    default:
                        control = new Control();
                        break;
                }
                // These are set after the switch so every control kind gets them, including the
                // plain fallback.
                control.ControlId = Value<long?>(item, nameof(IControl.ControlId), serializer);
                control.DisplayDuration = Value<int?>(item, nameof(IControl.DisplayDuration), serializer);
                list.Add(control);
            }
            return list;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            foreach (var control in (ControlList)value)
            {
                // Each control is written as its runtime class, including its public ControlType
                // getter, so the output reads back into the same kinds.
                serializer.Serialize(writer, control);
            }
            writer.WriteEndArray();
        }

        private static T Value<T>(JToken item, string key, JsonSerializer serializer)
        {
            // Names are compared without regard to case and the first match wins. An entry that is
            // not a JSON object yields null for every field and so becomes a plain Control.
            var token = (item as JObject)?.Properties().FirstOrDefault(p => string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase))?.Value;
            return token == null || token.Type == JTokenType.Null ? default(T) : token.ToObject<T>(serializer);
        }

        private class Control : IControl
        {
            public long? ControlId { get; set; }

            /// <summary>
            /// ControlType comes from the class, not from the JSON, so each subclass overrides it
            /// to report its own kind.
            /// </summary>
            public virtual ControlType ControlType => ControlType.NotSet;

            public int? DisplayDuration { get; set; }
        }

        private class CarouselControl : Control, ICarouselControl
        {
            public override ControlType ControlType => ControlType.Carousel;

            public int? MaxTitles { get; set; }
        }

        private class StartAssetControl : Control, IStartAssetControl
        {
            public override ControlType ControlType => ControlType.StartAsset;

            public Asset Asset { get; set; }

            public AssetTarget? Target { get; set; }

            public string TargetValue { get; set; }

            public short Order { get; set; }

            public bool? ShowPressToStart { get; set; }

            public bool? IncludeIfNoInventory { get; set; }

            public StartScreenPromotionCodeValidationResponse Validation { get; set; }
        }
    }
}
