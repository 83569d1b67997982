/*
 * Nullable counterpart of the DateTime converter. JSON null reads as null, and a date token or an
 * UpdateServiceDate-shaped object reads as a DateTime whose ticks come from theDate. Non-null
 * values are written in the sortable "s" pattern.
 */
using Newtonsoft.Json;
using System;

namespace KioskClientService.API.Services.Configuration
{
    public class DateTimeNullableJsonConverter : JsonConverter<DateTime?>
    {
        public override void WriteJson(JsonWriter writer, DateTime? value, JsonSerializer serializer)
        {
            if (value == null)
            {
                // A null value writes no token at all.
                return;
            }
            writer.WriteValue(value?.ToString("s"));
        }

        public override DateTime? ReadJson(JsonReader reader, Type objectType, DateTime? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            if (reader.TokenType == JsonToken.StartObject)
            {
                var updateServiceData = new UpdateServiceDate();
                serializer.Populate(reader, updateServiceData);
                return new DateTime(updateServiceData.theDate);
            }
            else if (reader.TokenType == JsonToken.Date)
            {
                return (DateTime)reader.Value;

            }
            // Unlike the non-nullable converter, any other token yields null rather than
            // existingValue.
            return null;
        }

     
    }
}
