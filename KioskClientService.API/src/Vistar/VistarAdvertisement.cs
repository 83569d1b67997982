using System;
using System.Collections.Generic;

namespace KioskClientService.API.Vistar
{
    /// <summary>
    /// The property names are kept in snake_case, presumably so they match the ad server's JSON
    /// field names directly without renaming attributes.
    /// </summary>
    public class VistarAdvertisement
    {
        // Campaign identifiers.
        public string id { get; set; }

        // OPTIONAL.PoP URL to Call when this ad is played.This isOPTIONAL if able to initiate PoP on the client (See Client Reported Proof of Play).
        public string proof_of_play_url { get; set; }

        // Optional.URL to call when this ad's deal has expired.Useful for cache cleanup or removing temp.files when using Client Reported Proofs of Play.
        public string expiration_url { get; set; }

        // Required.Expiration datetime - in unix UTC time - when the ad is no longer valid.Clients must play the ad before this datetime as long as they lock to thecampaign until the expiration - expires.Clients must not play the ad after thistime.Clients should use this as the cache expiration time.
        public long lease_expiry { get; set; }

        // Required.Display Area Id for which this campaign is targeted.This is the sameas the display_area_id supplied in the request.
        public string display_area_id { get; set; }

        // Required for AdService v1 endpoint.  Technically required, but not needed for AdService v2 endpoint.  (can payload avalid 3rd Party Creative Tag - strictly forbidden for OBS)
        public string asset_id { get; set; }

        // Required.Url where clients can download / cache the asset ( The binary data for the ad)
        public string asset_url { get; set; }

        // Required.Asset width.
        public int width { get; set; }

        // Required.Asset height.
        public int height { get; set; }

        // Required.Asset mime_type.Clients use this to determine how to properly render the content(MP4, PNG, etc) "HTML" could be used for 3rd party creative tags.
        public string mime_type { get; set; }

        // Duration in Seconds to display the creative.If this is blank, the client uses length_in_milliseconds.It is an error to omit both this and length_in_milliseconds
        public Nullable<int> length_in_seconds { get; set; }

        // Duration in Milliseconds to display the creative.If this is blank, the clients use length_in_seconds.OBS campaigns will use this field to properly display creative
        public Nullable<int> length_in_milliseconds { get; set; }

        // Time at which the Ad must be displayed. This prevents an ad from being displayed early which may budget or reconciliation issues with our APIs.
        public long display_time { get; set; }

        //NULLABLE
        //Not required but valuable for reporting purposes on our end. Helps us support clients. Used for Tags mostly. While payload is not considered a developer bug, Vistar might choose to populate this field for reporting purposes
        public string creative_id { get; set; }

        //NULLABLE
        //Denotes who owns the particular campaign for which the Ad is returned.Brand safety should not be based upon this but will be helpful when discussing this API with clients.Rather than returning "Microsoft" or "Coke" this should be obfuscated and return something like "Advertiser 123" or "Brand XYZ"
        public string advertiser { get; set; }

        //NULLABLE
        //If campaign ads have a deal id we should pass it back so the client has the option of filtering.
        public string deal_id { get; set; }

        //NULLABLE
        //If campaign ads got an order number we should pass it back so the client has the option of filtering.
        public string order_id { get; set; }

        //NULLABLE
        //If the campaign ads are marked(currently only for Tags) as belonging to a creative category the client can block this on the phone during reporting.Currently the only use case is to allow clients to detect 'PSA' campaigns and exclude them from proof of play reporting when this value is sent back
        public string creative_category { get; set; }

        //NULLABLE
        //An array of URL and content type KVPs for 3rd Party companion banners
        public List<VistarCreativeCompanionKVP> creative_companion { get; set; }
    }
}
