/*
 * Shared read-only members of campaign controls; the id and the display duration may be null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace KioskClientService.API.Services.Campaigns
{
    public interface IControl
    {
        long? ControlId { get; }
        ControlType ControlType { get; }
        int? DisplayDuration { get; }
    }
}
