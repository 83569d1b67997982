/*
 * An HttpContent wrapper that compresses another content while it is written out. The constructor
 * copies the inner content type and adds the encoding to Content-Encoding. Serialization then
 * picks the compressing stream from that same encoding.
 */
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.App
{
    /// <summary>
    /// Sends the wrapped content compressed with gzip or deflate, naming the encoding in
    /// Content-Encoding.
    /// </summary>
    public class CompressedContent : HttpContent
    {
        private readonly HttpContent _content;
        private readonly string _encoding;

        public CompressedContent(HttpContent content, string encoding)
        {
            _content = content;
            _encoding = encoding;

            Headers.ContentType = content.Headers.ContentType;
            Headers.ContentEncoding.Add(encoding);
        }

        /// <summary>
        /// The compressed size is unknown until the body is written, so no length is reported and
        /// no precomputed Content-Length is sent.
        /// </summary>
        protected override bool TryComputeLength(out long length)
        {
            length = -1;
            return false;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            // Any encoding other than the GZip constant falls back to deflate. Passing leaveOpen
            // true keeps the transport stream open when the compressor is disposed.
            Stream compressed = _encoding == HttpConstants.Headers.ContentEncodingValues.GZip
                ? new GZipStream(stream, CompressionMode.Compress, true)
                : (Stream)new DeflateStream(stream, CompressionMode.Compress, true);

            // Disposing the compressor flushes its final block, so the dispose has to finish
            // before the method returns.
            using (compressed)
            {
                await _content.CopyToAsync(compressed);
            }
        }
    }
}
