using System.Runtime.Serialization;

namespace Brarito.Rental.Model.Planogram
{
    /// <summary>
    /// The kiosk client service names a planogram's type by its file extension ("xps" or "rtf").
    /// </summary>
    public enum FileType
    {
        XPS,
        [EnumMember(Value = "rtf")]
        TEXT,
        [EnumMember(Value = "xps")]
        Xps_V1
    }
}
