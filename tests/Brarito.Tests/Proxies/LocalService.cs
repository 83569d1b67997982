/*
 * Serves HTTP on a free loopback port in place of a remote REST service. It finds the port by
 * briefly binding a TcpListener to port 0, then starts an HttpListener on that URL and loops on a
 * background thread. Each request is recorded under a lock on Requests and answered with the fixed
 * JSON, and then Received is set. Dispose closes the listener, which makes GetContext throw and
 * ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Brarito.Tests.Proxies
{
    /// <summary>
    /// A local HTTP service on a free loopback port, standing in for a remote REST service: it keeps each request
    /// and answers with the given JSON.
    /// </summary>
    internal sealed class LocalService : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_answer;

        public LocalService(string answer)
        {
            m_answer = answer;
            // Port 0 lets the operating system pick a free port, which is read back and released
            // before the HTTP listener binds it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            // A background thread, so it does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; }
        public List<Request> Requests { get; } = new List<Request>();
        public ManualResetEventSlim Received { get; } = new ManualResetEventSlim();

        public void Dispose()
        {
            m_listener.Close();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    var context = m_listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        // Readers clearing or inspecting the list while the worker may run must
                        // lock it too.
                        lock (Requests)
                            Requests.Add(new Request { Path = context.Request.Url.AbsolutePath, Headers = context.Request.Headers, Body = reader.ReadToEnd() });
                    }
                    byte[] answer = Encoding.UTF8.GetBytes(m_answer);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                    // Set only after the response is closed, so a waiting test sees the request
                    // recorded and its answer sent.
                    Received.Set();
                }
            }
            catch (Exception)
            {
                // the listener was closed
            }
        }

        internal sealed class Request
        {
            public string Path;
            public System.Collections.Specialized.NameValueCollection Headers;
            public string Body;
        }
    }
}
