/*
 * One merchandizing order line: a kiosk, a title, a unit count and an order type. The converter
 * reads and writes the type as its name string, not a number, and the validation attributes
 * require a defined enum value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace KioskClientService.API.Services.Inventory
{
    public class MerchandizingOrder
    {
        public int KioskId { get; set; }

        [Required]
        [EnumDataType(typeof(MerchandizingOrderType))]
        [JsonConverter(typeof(StringEnumConverter))]
        public MerchandizingOrderType MerchandizingOrderType { get; set; }

        public long TitleId { get; set; }

        public int UnitCount { get; set; }
    }
}
