// Stand-in for ASP.NET Web API 2's self-host (System.Web.Http.SelfHost): the configuration and server that 028's
// APIService makes and opens, serving the configuration's routes through HttpListener on the base address, at most
// MaxConcurrentRequests requests at a time.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace System.Web.Http.SelfHost
{
    /// <summary>
    /// Serves the configuration's routes through an HttpListener on the base address. OpenAsync
    /// starts a pool-thread loop that takes at most MaxConcurrentRequests contexts at a time. Each
    /// context is turned into an HttpRequestMessage, sent through the HttpServer pipeline, and the
    /// response is copied back.
    /// </summary>
    public class HttpSelfHostConfiguration : HttpConfiguration
    {
        public HttpSelfHostConfiguration(string baseAddress) : this(new Uri(baseAddress))
        {
        }

        public HttpSelfHostConfiguration(Uri baseAddress) : base(new HttpRouteCollection(baseAddress.AbsolutePath))
        {
            BaseAddress = baseAddress;
        }

        public Uri BaseAddress { get; }

        public int MaxConcurrentRequests { get; set; } = 100;
    }

    public class HttpSelfHostServer : HttpServer
    {
        private readonly HttpSelfHostConfiguration m_configuration;
        private readonly HttpListener m_listener = new HttpListener();

        public HttpSelfHostServer(HttpSelfHostConfiguration configuration) : base(configuration)
        {
            m_configuration = configuration;
        }

        /// <summary>Starts listening; the requests are served on pool threads until CloseAsync.</summary>
        public Task OpenAsync()
        {
            m_listener.Prefixes.Add(m_configuration.BaseAddress.GetLeftPart(UriPartial.Path).TrimEnd('/') + "/");
            m_listener.Start();
            var slots = new SemaphoreSlim(Math.Max(1, m_configuration.MaxConcurrentRequests));
            Task.Run(async () =>
            {
                while (m_listener.IsListening)
                {
                    await slots.WaitAsync();
                    HttpListenerContext context;
                    try
                    {
                        context = await m_listener.GetContextAsync();
                    }
                    catch (Exception) when (!m_listener.IsListening)
                    {
                        return;
                    }
                    Serve(context).ContinueWith(served => slots.Release());
                }
            });
            return Task.FromResult(0);
        }

        public Task CloseAsync()
        {
            m_listener.Close();
            return Task.FromResult(0);
        }

        private async Task Serve(HttpListenerContext context)
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url) { Content = new StreamContent(context.Request.InputStream) };
                foreach (string name in context.Request.Headers.AllKeys)
                    if (!request.Headers.TryAddWithoutValidation(name, context.Request.Headers.GetValues(name)))
                        request.Content.Headers.TryAddWithoutValidation(name, context.Request.Headers.GetValues(name));
                using (HttpResponseMessage response = await SendAsync(request, CancellationToken.None))
                {
                    context.Response.StatusCode = (int)response.StatusCode;
                    foreach (var header in response.Headers)
                        context.Response.Headers[header.Key] = string.Join(", ", header.Value);
                    byte[] body = response.Content == null ? new byte[0] : await response.Content.ReadAsByteArrayAsync();
                    // Of the content headers, only Content-Type reaches the listener response; the
                    // others, such as Content-Disposition, are dropped, unlike the Web API
                    // self-host, which copies them.
                    context.Response.ContentType = response.Content?.Headers.ContentType?.ToString();
                    context.Response.ContentLength64 = body.Length;
                    await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                }
            }
            catch (Exception)
            {
                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            finally
            {
                context.Response.Close();
            }
        }
    }
}
