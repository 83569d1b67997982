/*
 * A Newtonsoft.Json converter for ControlList. Reading loads the JSON array and reads each item's
 * ControlType to build the matching control class. It fills that class's own fields, then the id
 * and display duration common to all controls. Writing emits a JSON array and passes each control
 * to the serializer, so each is written with the properties of its runtime type.
 */
using System;
using KioskClientService.API.Services.Promotion;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace KioskClientService.API.Services.Campaigns
{
    /// <summary>
    /// Reads a control list into the concrete control named by each item's ControlType (the
    /// setters are internal, so they are filled here), and writes each control as its own type.
    /// </summary>
    public class ControlListConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ControlList);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields a null list, not an empty one.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var list = new ControlList();
            // JArray.Load expects the reader to be on the start of an array and throws on any
            // other token.
            foreach (var item in JArray.Load(reader))
            {
                // When the lookup finds no ControlType key, the type becomes NotSet and the item
                // falls to the plain Control branch.
                var controlType = item.GetCaseInsensitveKeyValue(nameof(IControl.ControlType))?.ToObject<ControlType>(serializer) ?? ControlType.NotSet;
                Control control;
                switch (controlType)
                {
                    case ControlType.Carousel:
                        control = new CarouselControl
                        {
                            MaxTitles = Value<int?>(item, nameof(CarouselControl.MaxTitles), serializer)
                        };
                        break;
                    case ControlType.StartAsset:
                        control = new StartAssetControl
                        {
                            Asset = Value<Asset>(item, nameof(StartAssetControl.Asset), serializer),
                            Target = Value<AssetTarget?>(item, nameof(StartAssetControl.Target), serializer),
                            TargetValue = Value<string>(item, nameof(StartAssetControl.TargetValue), serializer),
                            Order = Value<short?>(item, nameof(StartAssetControl.Order), serializer),
                            ShowPressToStart = Value<bool?>(item, nameof(StartAssetControl.ShowPressToStart), serializer),
                            IncludeIfNoInventory = Value<bool?>(item, nameof(StartAssetControl.IncludeIfNoInventory), serializer),
                            Validation = Value<StartScreenPromotionCodeValidationResponse>(item, nameof(StartAssetControl.Validation), serializer)
                        };
                        break;
                    // Unrecognised types still produce a base Control. The item is kept with only
                    // its id and duration, and any type-specific fields are dropped.
                    default:
                        control = new Control();
                        break;
                }

                // The common fields are set after the switch so that every branch gets them;
                // missing or null keys leave them null.
                control.ControlId = Value<long?>(item, nameof(IControl.ControlId), serializer);
                control.DisplayDuration = Value<int?>(item, nameof(IControl.DisplayDuration), serializer);
                list.Add(control);
            }

            return list;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            // Each control goes through the serializer, so the properties of its runtime type and
            // any converters registered for them apply.
            foreach (var control in (ControlList)value)
            {
                serializer.Serialize(writer, control);
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Returns default(T) for a missing key or an explicit JSON null. For example, "MaxTitles":
        /// null and an absent MaxTitles both give null. Any other token is converted with the same
        /// serializer and its settings.
        /// </summary>
        private static T Value<T>(JToken item, string key, JsonSerializer serializer)
        {
            var token = item.GetCaseInsensitveKeyValue(key);
            return token == null || token.Type == JTokenType.Null ? default(T) : token.ToObject<T>(serializer);
        }
    }
}
