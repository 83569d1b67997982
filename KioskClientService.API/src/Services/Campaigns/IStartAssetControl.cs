/*
 * Start asset control: the asset, an optional target and target value, an order, and nullable
 * display flags.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace KioskClientService.API.Services.Campaigns
{
    public interface IStartAssetControl : IControl
    {
		Asset Asset { get; }
		AssetTarget? Target { get; }
		string TargetValue { get; }
		short? Order { get; }
		bool? ShowPressToStart { get; }
        bool? IncludeIfNoInventory { get; }
    }
}
