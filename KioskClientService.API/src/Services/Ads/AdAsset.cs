/*
 * Models for ad assets cached on disk. Each asset id becomes two file names: a JSON metadata file,
 * and a creative file whose extension comes from the MIME type. Path.ChangeExtension replaces any
 * extension the id already has, so an id "abc" gives "abc.json", and an id "abc.mp4" also gives
 * "abc.json". The extension methods at the end copy Vistar and ad-server records into these models
 * field by field.
 */
using KioskClientService.API.Ads;
using KioskClientService.API.Vistar;
using System.Collections.Generic;
using System.IO;

namespace KioskClientService.API.Services.Ads
{
    public abstract class BaseAsset
    {
        public string AssetId { get; set; }
        public string AssetUrl { get; set; }
        public string MimeType { get; set; }

        public string GetAssetFileName()
        {
            return Path.ChangeExtension(AssetId, "json");
        }

        /// <summary>
        /// Only the extension differs from the metadata file, so both files share the id as their
        /// stem, which is what lets purging find them together.
        /// </summary>
        public string GetAssetCreativeFileName()
        {
            // The extension is whatever MediaTypeNames.GetExt returns for MimeType.
            string ext = MediaTypeNames.GetExt(MimeType);
            return Path.ChangeExtension(AssetId, ext);
        }
    }

    public class AdServerAsset : BaseAsset { }

    public class Asset : BaseAsset
    {
        public string CreativeId { get; set; }
        public string OrderId { get; set; }
        public string CampaignId { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int LengthInSeconds { get; set; }
        public int LengthInMilliseconds { get; set; }
        public string CreativeCategory { get; set; }
        public string Advertiser { get; set; }
        public string CreativeName { get; set; }

        public static string GetAssetFileName(string assetId)
        {
            return Path.ChangeExtension(assetId, "json");
        }

        /// <summary>
        /// Strips the directory and the last extension, so "abc.json" gives "abc". This returns the
        /// original id only when the id had no extension of its own.
        /// </summary>
        public static string GetAssetIdFromFileName(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName);
        }
    }

    public static class AssetExtensions
    {
        public static Asset ToAsset(this VistarAsset va)
        {
            return new Asset
            {
                AssetId = va.asset_id,
                CreativeId = va.creative_id,
                OrderId = va.order_id,
                CampaignId = va.campaign_id,
                AssetUrl = va.asset_url,
                Width = va.width,
                Height = va.height,
                MimeType = va.mime_type,
                LengthInSeconds = va.length_in_seconds,
                LengthInMilliseconds = va.length_in_milliseconds,
                CreativeCategory = va.creative_category,
                Advertiser = va.advertiser,
                CreativeName = va.creative_name
            };
        }

        public static AdServerAsset ToAdServerAsset(this AdServer.Ad ad)
        {
            return new AdServerAsset
            {
                AssetId = ad.AssetId,
                AssetUrl = ad.AssetUrl,
                MimeType = ad.MimeType
            };
        }

        /// <summary>
        /// Keeps the source order; each element is converted with ToAsset.
        /// </summary>
        public static List<Asset> ToAssets(this List<VistarAsset> valist)
        {
            var list = new List<Asset>();
            valist.ForEach(x => list.Add(x.ToAsset()));

            return list;
        }
    }
}
