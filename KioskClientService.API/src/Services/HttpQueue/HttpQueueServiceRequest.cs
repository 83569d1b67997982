/*
 * Registers the queue's services and defines the persisted request shape. That shape is a request
 * Id and retry count wrapped around a snapshot of an incoming HTTP request, which can be rebuilt
 * into an outgoing HttpRequestMessage for replay.
 */
using KioskClientService.API.App;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System.Net.Http;

namespace KioskClientService.API.Services.HttpQueue
{
    public static class HttpQueueServiceExtensions
    {
        public static IServiceCollection AddHttpQueueService(this IServiceCollection services)
        {
            // The interface is scoped per request, while the two hosted services run for the
            // host's lifetime. All of them share the static queue storage.
            return services
                .AddScoped<IHttpQueueService, HttpQueueInterface>()
                .AddHostedService<HttpQueueService>()
                .AddHostedService<HttpQueueDepthService>();
        }
    }

    public class HttpQueueServiceRequest
    {
        public System.Guid Id { get; set; }

        /// <summary>
        /// Derived from Id and excluded from JSON, so it is never stored in the file and always
        /// matches the Id.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Filename => $"{Id}.json";

        public int Retries { get; set; }

        public HttpRequestMetadata Request { get; set; }
    }

    public class HttpRequestMetadata
    {
        private HttpRequestMetadata()
        {
        }

        public static HttpRequestMetadata FromHttpRequest(Microsoft.AspNetCore.Http.HttpRequest source)
        {
            var metadata = new HttpRequestMetadata
            {
                Method = source.Method,
                Scheme = source.Scheme,
                Host = source.Host.Host,
                Port = source.Host.Port.GetValueOrDefault(-1),
                Path = source.Path,
                QueryString = source.QueryString.Value,
            };

            metadata.Headers.AddRange(System.Linq.Enumerable.Select(source.Headers, h => new KioskClientService.API.App.Header(h.Key, h.Value)));

            using (var streamReader = new System.IO.StreamReader(source.Body))
            {
                streamReader.DiscardBufferedData();
                // Rewinding lets the body be captured in full even after earlier pipeline code has
                // read it. This needs a seekable body stream. Disposing the reader afterwards also
                // disposes that stream.
                streamReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                metadata.Body = streamReader.ReadToEnd();
            }

            return metadata;
        }

        public System.Collections.Generic.List<Header> Headers { get; set; } = new System.Collections.Generic.List<Header>();

        public string Scheme { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public string Path { get; set; }

        public string QueryString { get; set; }

        public string Method { get; set; }

        public string Body { get; set; }

        public System.Net.Http.HttpRequestMessage ToHttpRequestMessage()
        {
            var msg = new System.Net.Http.HttpRequestMessage();
            msg.Method = new HttpMethod(Method);
            msg.RequestUri = new System.UriBuilder
            {
                Scheme = Scheme,
                Host = Host,
                Port = Port,
                Path = Path,
                Query = QueryString
            }.Uri;

            // TryAddWithoutValidation returns false for names HttpRequestHeaders rejects, such as
            // content headers, so those are dropped. The content type is instead fixed to UTF-8
            // application/json, and a null Body makes StringContent throw.
            Headers.ForEach(h => { msg.Headers.TryAddWithoutValidation(h.Key, h.Value); });
            msg.Content = new System.Net.Http.StringContent(Body, System.Text.Encoding.UTF8, "application/json");

            return msg;
        }
    }
}
