/*
 * Models the answer to a promotion code check, and a start-screen variant that pairs that answer
 * with the code checked. The start-screen constructor copies each of the base response's thirteen
 * properties onto the new object, so the FormatIds list is the same list object as the source's.
 * The enum names the outcomes and tags CodeNotValid with its response code.
 */
using System.Collections.Generic;
using KioskClientService.API.Models;

namespace KioskClientService.API.Services.Promotion
{
    /// <summary>
    /// The proxy's answer to a promo code check. Error holds the failure code and is null when the
    /// code is valid.
    /// </summary>
    public class PromotionCodeValidationResponse
    {
        public decimal Amount { get; set; }
        public string PromotionIntentCode { get; set; }
        public string RentFormat { get; set; }
        public int RentQty { get; set; }
        public int GetQty { get; set; }
        public string GetFormat { get; set; }
        public DiscountValidationCampaignTitlesResult CampaignTitles { get; set; }
        public int? ProductTypeId { get; set; }
        public List<int> FormatIds { get; set; }
        public string ActionType { get; set; }
        public bool? AllowFullDiscount { get; set; }
        public DefaultPromo DefaultPromo { get; set; }
        public string Error { get; set; }
    }

    /// <summary>
    /// A start screen's promo code with the answer of its check.
    /// </summary>
    public class StartScreenPromotionCodeValidationResponse : PromotionCodeValidationResponse
    {
        /// <summary>
        /// Leaves every property at its default, Code included.
        /// </summary>
        public StartScreenPromotionCodeValidationResponse() { }

        /// <summary>
        /// response must not be null, since every property is read from it without a check; an
        /// Error of null carries over, so the copy reads as valid exactly when the source did.
        /// </summary>
        public StartScreenPromotionCodeValidationResponse(string code, PromotionCodeValidationResponse response)
        {
            Code = code;
            Amount = response.Amount;
            PromotionIntentCode = response.PromotionIntentCode;
            RentFormat = response.RentFormat;
            RentQty = response.RentQty;
            GetQty = response.GetQty;
            GetFormat = response.GetFormat;
            CampaignTitles = response.CampaignTitles;
            ProductTypeId = response.ProductTypeId;
            FormatIds = response.FormatIds;
            ActionType = response.ActionType;
            AllowFullDiscount = response.AllowFullDiscount;
            DefaultPromo = response.DefaultPromo;
            Error = response.Error;
        }

        public string Code { get; set; }
    }

    public enum PromotionValidationResponse
    {
        Valid,
        /// <summary>
        /// The tag's Name matches the member name; Valid carries no such tag.
        /// </summary>
        [ResponseCode(Name = "CodeNotValid")]
        CodeNotValid
    }
}
