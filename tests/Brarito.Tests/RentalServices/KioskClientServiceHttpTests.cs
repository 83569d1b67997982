/*
 * Runs HttpService.SendRequestAsync against a local HttpListener that serves one request, and
 * against a port where nothing listens. Each case checks the request that was sent and the
 * response wrapper that comes back.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.Rental.Services.App;
using Brarito.Rental.Services.KioskClientService.TestData;
using Xunit;

namespace Brarito.Tests.RentalServices
{
    public class KioskClientServiceHttpTests
    {
        /// <summary>
        /// Binding port 0 lets the OS pick a free loopback port; the listener is then released so
        /// the test can reuse that number.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task SendRequestAsync_PostsJsonToTheEndpointAndParsesTheReply()
        {
            var url = $"http://127.0.0.1:{FreePort()}";
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(url + "/");
                server.Start();
                string path = null, body = null;
                // Serves exactly one request, recording its path and body, and replies with a
                // fixed JSON body.
                var serve = Task.Run(async () =>
                {
                    var context = await server.GetContextAsync();
                    path = context.Request.Url.AbsolutePath;
                    using (var reader = new StreamReader(context.Request.InputStream))
                        body = reader.ReadToEnd();
                    using (var writer = new StreamWriter(context.Response.OutputStream))
                        writer.Write("{\"Success\":true,\"IsTestDataEnabled\":true}");
                });

                var service = new HttpService(LogHelper.Instance, new HttpClient());
                // The base URL ends with a slash and the endpoint is relative, so the request path
                // is expected to be /api/testdata/enabled, and the anonymous payload must arrive
                // as compact JSON.
                var response = await service.SendRequestAsync<IsTestDataEnabledResponse>(url + "/", "api/testdata/enabled", new { KioskId = 7 }, HttpMethod.Post);
                await serve;

                Assert.Equal("/api/testdata/enabled", path);
                Assert.Equal("{\"KioskId\":7}", body);
                Assert.True(response.IsSuccessStatusCode);
                Assert.True(response.Response.IsTestDataEnabled);
            }
        }

        [Fact]
        public async Task SendRequestAsync_ServerUnreachable_Reports500WithAnError()
        {
            var service = new HttpService(LogHelper.Instance, new HttpClient());

            // With nothing listening, the connection fails, and the wrapper is expected to report
            // status 500 with one error and no parsed response instead of throwing.
            var response = await service.SendRequestAsync<IsTestDataEnabledResponse>($"http://127.0.0.1:{FreePort()}", "api/testdata/enabled", null, HttpMethod.Get);

            Assert.False(response.IsSuccessStatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Single(response.Errors);
            Assert.Null(response.Response);
        }
    }
}
