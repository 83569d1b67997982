using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brarito.Rental.Model.KioskClientService.Promotion;
using Newtonsoft.Json;

namespace Brarito.Rental.Model.KioskClientService.Campaign
{
    /// <summary>
    /// The start screen of the running campaign: the controls it shows while the kiosk is idle.
    /// </summary>
    public class KioskStartScreenDetails
    {
        public long CampaignId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int Rank { get; set; }

        public ControlList Controls { get; set; }
    }

    /// <summary>
    /// Read by ControlListConverter, which builds each control as the type its ControlType names.
    /// </summary>
    [JsonConverter(typeof(ControlListConverter))]
    public class ControlList : List<IControl>
    {
    }

    public interface IControl
    {
        long? ControlId { get; }

        ControlType ControlType { get; }

        int? DisplayDuration { get; }
    }

    public interface ICarouselControl : IControl
    {
        int? MaxTitles { get; }
    }

    public interface IStartAssetControl : IControl
    {
        Asset Asset { get; }

        AssetTarget? Target { get; }

        string TargetValue { get; }

        short Order { get; }

        bool? ShowPressToStart { get; }

        bool? IncludeIfNoInventory { get; }

        StartScreenPromotionCodeValidationResponse Validation { get; }
    }

    public enum ControlType
    {
        NotSet,
        StartAsset,
        Carousel
    }

    /// <summary>
    /// What touching a start-screen image leads to; the service names a title target ProductGroupId
    /// and a promotion target PromoCode.
    /// </summary>
    public enum AssetTarget
    {
        [EnumMember(Value = "ProductGroupId")]
        Title,
        [EnumMember(Value = "PromoCode")]
        Promotion,
        None,
        BrowseFilter
    }

    /// <summary>
    /// The browse list a start-screen image opens, named by the control's TargetValue.
    /// </summary>
    public enum BrowseFilter
    {
        MostPopular,
        InStock,
        New,
        Value
    }

    public class Asset
    {
        public long Id { get; set; }

        public string Url { get; set; }

        public string FullPath { get; set; }
    }

    public class StartScreenPromotionCodeValidationResponse : PromotionCodeValidationResponse
    {
        public string Code { get; set; }
    }
}
