/*
 * Describes the kiosk's ad slots and the media types they accept, and turns them into Vistar
 * display-area payloads. The static GetAllDisplayAreas list is the fixed table of slots.
 * GetDisplayArea looks a slot up in it, and ToVistar maps a whole list through
 * ToVistarDisplayArea. MediaTypeNames holds the MIME strings that slots accept and maps each one
 * to a file extension.
 */
using KioskClientService.API.Vistar;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace KioskClientService.API.Ads 
{
    public class DisplayArea
    {
        public static readonly Size AdSize728x90 = new Size(728, 90);
        public static readonly Size AdSize1024x576 = new Size(1024,576);

        public DisplayArea (AdLocation adLocation, Size size)
        {
            AdLocation = adLocation;
            Size = size;
        }

        /// <summary>
        /// Only JPEG and PNG are accepted unless a slot replaces SupportedMedia.
        /// </summary>
        public static readonly List<string> StandardSupportedMedia = new List<string>() { MediaTypeNames.Jpeg, MediaTypeNames.Png };
        /// <summary>
        /// Every DisplayArea starts with a reference to this same static list, so adding to one
        /// slot's SupportedMedia changes it for all slots that kept the default.
        /// </summary>
        public List<string> SupportedMedia { get; set; } = StandardSupportedMedia;

        public AdLocation AdLocation { get; set; }

        public Size Size { get; set; }

        public VistarDisplayArea ToVistarDisplayArea()
        {
            // The slot id sent to Vistar is the enum member name. Audio is always refused, and the
            // optional duration and size limits stay null. SupportedMedia is passed by reference,
            // not copied.
            return new VistarDisplayArea
            {
                id = this.AdLocation.ToString(),
                supported_media = SupportedMedia,
                allow_audio = false,
                width = Size.Width,
                height = Size.Height
            };
        }

        // The display areas supported by this service
        public static List<DisplayArea> GetAllDisplayAreas { get; } = new List<DisplayArea>() {
            new DisplayArea(AdLocation.Welcome, AdSize728x90),
            new DisplayArea(AdLocation.TitleDetail, AdSize728x90),
            new DisplayArea(AdLocation.TALRONOR, AdSize1024x576),
            new DisplayArea(AdLocation.ZipCode, AdSize728x90),
            new DisplayArea(AdLocation.Pickup, AdSize728x90),
            new DisplayArea(AdLocation.Return, AdSize728x90),
            new DisplayArea(AdLocation.EmailNotification, AdSize728x90),
            new DisplayArea(AdLocation.Vending, AdSize728x90),
            new DisplayArea(AdLocation.PleaseWait, AdSize728x90)
        };

        /// <summary>
        /// Returns null when the location has no entry in GetAllDisplayAreas.
        /// </summary>
        public static DisplayArea GetDisplayArea(AdLocation location)
        {
            return GetAllDisplayAreas.Where(da => da.AdLocation == location).FirstOrDefault();
        }

        // Ad locations
        public static List<AdLocation> AdLocations = ((AdLocation[])Enum.GetValues(typeof(AdLocation))).Cast<AdLocation>()
            .Where(l => l != AdLocation.Unknown && l != AdLocation.Multiple).ToList();
    }

    public static class MediaTypeNames
    {
        public const string Jpeg = "image/jpeg";
        public const string Png = "image/png";

        /// <summary>
        /// Any type other than the two known ones, including null, falls back to "jpg".
        /// </summary>
        public static string GetExt(string mt)
        {
            if (mt == Jpeg) return "jpg";
            if (mt == Png) return "png";
            return "jpg"; // default
        }
    }

    public static class DisplayAreaExtensions
    {
        /// <summary>
        /// Keeps the input order, giving one VistarDisplayArea per slot. A null list throws.
        /// </summary>
        public static List<VistarDisplayArea> ToVistar(this List<DisplayArea> list)
        {
            List<VistarDisplayArea> result = new List<VistarDisplayArea>();
            list.ForEach(da => { result.Add(da.ToVistarDisplayArea()); });
            return result;
        }

    }

}
