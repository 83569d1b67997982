/*
 * Checks the status client against a one-request HttpListener on a loopback port. The first test
 * records the path, Authorization header and body of the post and answers a success JSON. The
 * second aims the client at a port where nothing listens and expects an error response instead of
 * an exception.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DeviceService.ComponentModel.Requests;
using HttpHelper;
using Serilog.Core;
using Xunit;

namespace Brarito.Tests.StatusClient
{
    public class StatusClientTests
    {
        /// <summary>
        /// Binding to port 0 makes the OS assign a free loopback port. The method reads that port,
        /// then stops the listener so the test can bind or target it.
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
        public async Task PostDeviceStatus_PostsWithBearerKeyAndReturnsServerResponse()
        {
            var url = $"http://127.0.0.1:{FreePort()}";
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(url + "/");
                server.Start();
                string path = null, auth = null, body = null;
                // This background task handles exactly one request. The captured path, auth and
                // body are read only after `serve` is awaited, so the asserts see the values it
                // wrote.
                var serve = Task.Run(async () =>
                {
                    var context = await server.GetContextAsync();
                    path = context.Request.Url.AbsolutePath;
                    auth = context.Request.Headers["Authorization"];
                    using (var reader = new StreamReader(context.Request.InputStream))
                        body = reader.ReadToEnd();
                    // Disposing the writer closes the response output stream, which completes the
                    // response so the client's pending post can return.
                    using (var writer = new StreamWriter(context.Response.OutputStream))
                        writer.Write("{\"Success\":true}");
                });

                var client = new Status.Client.StatusClient(new HttpService(), Logger.None);
                var response = await client.PostDeviceStatus(new DeviceStatusRequest { ApiUrl = url, ApiKey = "key1", Status = new { Online = true } });
                await serve;

                Assert.True(response.Success);
                Assert.Equal("/api/KioskData/DeviceStatus", path);
                Assert.Equal("Bearer key1", auth);
                // Only the anonymous Status object is in the body, serialized as {"Online":true};
                // ApiUrl and ApiKey travel in the URL and the Bearer header.
                Assert.Equal("{\"Online\":true}", body);
            }
        }

        [Fact]
        public async Task PostDeviceStatus_ServerUnreachable_ReturnsErrorResponse()
        {
            var client = new Status.Client.StatusClient(new HttpService(), Logger.None);

            // FreePort released this port and nothing binds it, so the connection fails. The
            // client must report that as Success false with a non-empty Error.
            var response = await client.PostDeviceStatus(new DeviceStatusRequest { ApiUrl = $"http://127.0.0.1:{FreePort()}", ApiKey = "key1", Status = new { Online = true } });

            Assert.False(response.Success);
            Assert.False(string.IsNullOrEmpty(response.Error));
        }
    }
}
