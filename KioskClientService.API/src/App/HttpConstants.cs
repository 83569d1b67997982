/*
 * Header names and values used when sending HTTP requests, grouped by header.
 */
namespace KioskClientService.API.App
{
    public static class HttpConstants
    {
        public static class Headers
        {
            public const string ContentEncoding = "Content-Encoding";
            
            public static class ContentEncodingValues
            {
                public const string GZip = "gzip";

                public const string Deflate = "deflate";

                /// <summary>
                /// Exact, case-sensitive match against the two encodings, so "GZip" or "gzip,
                /// deflate" returns false, and null returns false too.
                /// </summary>
                public static bool Contains(string value)
                {
                    return value == GZip || value == Deflate;
                }
            }
        }
    }
}
