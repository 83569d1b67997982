/*
 * Serves CommandRepository over TCP. Start binds the listener and starts ListenerThreads
 * background threads, which accept connections and hand each one to the thread pool. The m_workers
 * semaphore, sized by WorkerThreads, is shared by all listener threads. A slot is taken before
 * each accept and released when that connection ends, so at most WorkerThreads connections are
 * served at once.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Brarito.Core;

namespace Brarito.IPC.Framework
{
    /// <summary>
    /// A TCP listener on the protocol's host and port. Each connection sends command lines and gets one line of
    /// JSON (a CommandResult) back for each, until it closes or stays idle for the idle timeout.
    /// </summary>
    public class IPCServiceHost
    {
        private TcpListener m_listener;
        /// <summary>
        /// Counts free connection slots. Listen takes a slot; Serve gives it back, or Listen does
        /// when the accept fails.
        /// </summary>
        private Semaphore m_workers;

        public IPCProtocol Protocol { get; private set; }
        public string ProductName { get; private set; }
        public string Version { get; private set; }
        public string Copyright { get; private set; }
        public int ListenerThreads { get; private set; }
        public int WorkerThreads { get; private set; }
        public int BufferSize { get; private set; }
        public int Backlog { get; private set; }
        public int IdleTimeoutSeconds { get; private set; }

        /// <summary>
        /// Only stores the settings; nothing listens until Start is called.
        /// </summary>
        public static IPCServiceHost Create(IPCProtocol protocol, string productName, string version, string copyright,
            int listenerThreads, int workerThreads, int bufferSize, int backlog, int idleTimeoutSeconds)
        {
            return new IPCServiceHost
            {
                Protocol = protocol,
                ProductName = productName,
                Version = version,
                Copyright = copyright,
                ListenerThreads = listenerThreads,
                WorkerThreads = workerThreads,
                BufferSize = bufferSize,
                Backlog = backlog,
                IdleTimeoutSeconds = idleTimeoutSeconds
            };
        }

        /// <summary>
        /// Starts listening and returns; the listener threads run in the background.
        /// </summary>
        public void Start()
        {
            // Uses the first address the host name resolves to; "localhost" maps to the IPv4
            // loopback.
            IPAddress address = Protocol.Host == "localhost" ? IPAddress.Loopback : Dns.GetHostAddresses(Protocol.Host)[0];
            m_listener = new TcpListener(address, Protocol.Port);
            m_listener.Start(Backlog);
            // The initial and maximum counts are both WorkerThreads, so every slot starts free.
            m_workers = new Semaphore(WorkerThreads, WorkerThreads);
            for (int i = 0; i < ListenerThreads; i++)
                new Thread(Listen) { IsBackground = true, Name = "IPC listener " + Protocol }.Start();
        }

        private void Listen()
        {
            while (true)
            {
                // Because the slot is taken before accepting, a listener stops accepting while all
                // slots are busy, and new connections wait in the backlog.
                m_workers.WaitOne();
                TcpClient client;
                try
                {
                    client = m_listener.AcceptTcpClient();
                }
                catch (SocketException ex)
                {
                    // The slot taken above must go back here, because no Serve call will run to
                    // release it.
                    m_workers.Release();
                    LogHelper.Instance.Log("Error accepting an IPC connection on " + Protocol, ex);
                    continue;
                }
                // client is declared inside the loop, so each queued work item captures its own
                // connection.
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                using (var reader = new StreamReader(stream, Encoding.UTF8, false, BufferSize))
                using (var writer = new StreamWriter(stream, new UTF8Encoding(false), BufferSize) { AutoFlush = true })
                {
                    // For example, 30 seconds gives 30000 ms. A read that waits longer than this
                    // fails with an IOException, which ends the connection without logging. Zero
                    // means no limit.
                    client.ReceiveTimeout = IdleTimeoutSeconds * 1000;
                    string line;
                    // Lines are answered one at a time, in order. ReadLine returns null once the
                    // client closes its side.
                    while ((line = reader.ReadLine()) != null)
                        writer.WriteLine(CommandRepository.Execute(line).ToJson());
                }
            }
            catch (IOException)
            {
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Error serving an IPC connection on " + Protocol, ex);
            }
            finally
            {
                // Runs on every exit path, so each served connection gives back the one slot
                // Listen took for it.
                m_workers.Release();
            }
        }
    }
}
