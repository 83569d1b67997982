/*
 * Newtonsoft converter that writes a DateTime as a sortable "s" string with no fractional seconds
 * or offset. It reads either a JSON date token or an object shaped like UpdateServiceDate.
 */
using Newtonsoft.Json;
using System;

namespace KioskClientService.API.Services.Configuration
{
    public class DateTimeJsonConverter : JsonConverter<DateTime>
    {
        public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString("s"));
        }

        public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.StartObject)
            {
                var updateServiceData = new UpdateServiceDate();
                serializer.Populate(reader, updateServiceData);
                // theDate is taken as a tick count, giving Kind Unspecified; dateTimeKind and
                // dateString are ignored.
                return new DateTime(updateServiceData.theDate);
            }
            else if (reader.TokenType == JsonToken.Date)
            {
                return (DateTime)reader.Value;

            }
            // Any other token leaves the existing value unchanged.
            return existingValue;
        }

     
    }
}
