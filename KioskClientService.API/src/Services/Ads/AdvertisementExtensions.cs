/*
 * Converts Vistar advertisement records into Advertisement objects, and converts Advertisement
 * objects into Asset objects for caching. Every mapping is a direct field-by-field copy, apart
 * from defaults where a value is missing.
 */
using KioskClientService.API.Ads;
using KioskClientService.API.Vistar;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Ads
{
    public static class AdvertisementExtensions
    {
        public static Advertisement ToAdvertisement(this VistarAdvertisement va)
        {
            var a = new Advertisement
            {
                Id = va.id,
                ProofOfPlayUrl = va.proof_of_play_url,
                ExpirationUrl = va.expiration_url,
                LeaseExpiry = va.lease_expiry,
                DisplayAreaId = va.display_area_id,
                AssetId = va.asset_id,
                AssetUrl = va.asset_url,
                Width = va.width,
                Height = va.height,
                MimeType = va.mime_type,
                LengthInSeconds = va.length_in_seconds,
                LengthInMilliseconds = va.length_in_milliseconds,
                DisplayTime = va.display_time,
                CreativeId = va.creative_id,
                Advertiser = va.advertiser,
                DealId = va.deal_id,
                OrderId = va.order_id,
                CreativeCategory = va.creative_category
            };

            // The companion list is converted only when Vistar sent one; otherwise
            // CreativeCompanion keeps its default value.
            if (va.creative_companion != null)
            {
                a.CreativeCompanion = ToCreativeCompanion(va.creative_companion);
            }

            return a;
        }

        public static List<Advertisement> ToAdvertisements(this List<VistarAdvertisement> valist)
        {
            var list = new List<Advertisement>();
            valist.ForEach(x => list.Add(x.ToAdvertisement()));

            return list;
        }

        /// <summary>
        /// Missing lengths fall back to 2 seconds and 2000 milliseconds, each on its own. An ad
        /// with LengthInSeconds null and LengthInMilliseconds 15000 therefore becomes 2 and 15000.
        /// An Advertisement has no campaign or creative name to copy, so CampaignId and
        /// CreativeName are set to empty strings instead.
        /// </summary>
        public static Asset ToAsset(this Advertisement ad)
        {
            var asset = new Asset
            {
                AssetId = ad.AssetId,
                AssetUrl = ad.AssetUrl,
                Width = ad.Width,
                Height = ad.Height,
                MimeType = ad.MimeType,
                LengthInSeconds = ad.LengthInSeconds ?? 2,
                LengthInMilliseconds = ad.LengthInMilliseconds ?? 2000,
                CreativeId = ad.CreativeId,
                Advertiser = ad.Advertiser,
                OrderId = ad.OrderId,
                CreativeCategory = ad.CreativeCategory,
                CampaignId = string.Empty,
                CreativeName = string.Empty
            };

            return asset;
        }

        /// <summary>
        /// Copies each name/value pair in order into a new list; it does not merge duplicate names.
        /// </summary>
        public static List<CreativeCompanionKVP> ToCreativeCompanion(this List<VistarCreativeCompanionKVP> vistarCreativeCompanion)
        {
            var creativeCompanion = new List<CreativeCompanionKVP>();

            vistarCreativeCompanion.ForEach(c =>
            {
                creativeCompanion.Add(
                    new CreativeCompanionKVP
                    {
                        Name = c.name,
                        Value = c.value
                    });
            });

            return creativeCompanion;
        }
    }
}
