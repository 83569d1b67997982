using System.Collections.Generic;
using Newtonsoft.Json;
using KioskClientService.API.Services.Promotion;

namespace KioskClientService.API.Services.Campaigns
{
  /// <summary>
  /// This is the concrete base for control types. ControlType is fixed by each subclass
  /// constructor, and the internal setters keep other assemblies from changing it.
  /// </summary>
  public class Control : IControl
  {
    #region JsonProperty Overrides
    // these properties are here to support the generation of swashbuckle docs. since IControl is an interface it 
    // is not self-documenting
    public long? ControlId { get; set; }
    public ControlType ControlType { get; internal set; }
    public int? DisplayDuration { get; internal set; }
    #endregion
  }

  internal class CarouselControl : Control, ICarouselControl
  {
    #region JsonProperty Overrides
    // these properties are here to support the generation of swashbuckle docs. since IControl is an interface it 
    // is not self-documenting
    public CarouselControl()
    {
      ControlType = ControlType.Carousel;
    }
    public int? MaxTitles { get; internal set; }
    #endregion
  }

  internal class StartAssetControl : Control, IStartAssetControl
  {
    #region JsonProperty Overrides
    // these properties are here to support the generation of swashbuckle docs. since IControl is an interface it 
    // is not self-documenting
    public StartAssetControl()
    {
      // CampaignService filters on this value and then casts to StartAssetControl, so the two must
      // stay paired.
      ControlType = ControlType.StartAsset;
    }
    public Asset Asset { get; internal set; }
    public AssetTarget? Target { get; internal set; }
    public string TargetValue { get; internal set; }
    public short? Order { get; internal set; }
    public bool? ShowPressToStart { get; internal set; }
    public bool? IncludeIfNoInventory { get; internal set; }

    /// <summary>
    /// This is filled only for promo-targeted controls whose code validated, when the active start
    /// screen is served.
    /// </summary>
    public StartScreenPromotionCodeValidationResponse Validation { get; internal set; }

    #endregion
  }

    //this workaround allows the swagger doc to show "ControlList" as as list of controls instead of as a list of interfaces.
    //see:https://github.com/domaindrivendev/Swashbuckle.AspNetCore/issues/203
    [JsonConverter(typeof(ControlListConverter))]
    public class ControlList : List<IControl> { }

  }
