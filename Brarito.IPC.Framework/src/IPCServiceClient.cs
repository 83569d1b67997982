using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Brarito.Core;

namespace Brarito.IPC.Framework
{
    /// <summary>
    /// Sends command lines to an IPCServiceHost, one connection per command. A service that can't be reached or
    /// doesn't answer in time gives a result holding error IPC0003 instead of an exception.
    /// </summary>
    public class IPCServiceClient
    {
        public IPCServiceClient(IPCProtocol protocol, int timeout)
        {
            Protocol = protocol;
            Timeout = timeout;
        }

        public IPCProtocol Protocol { get; private set; }

        /// <summary>
        /// Milliseconds for connecting, sending and waiting for the answer.
        /// </summary>
        public int Timeout { get; private set; }

        public CommandResult ExecuteCommand(string commandLine)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    if (!client.ConnectAsync(Protocol.Host, Protocol.Port).Wait(Timeout))
                        throw new TimeoutException("No connection within " + Timeout + " ms.");
                    client.SendTimeout = Timeout;
                    client.ReceiveTimeout = Timeout;
                    using (NetworkStream stream = client.GetStream())
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    using (var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true })
                    {
                        writer.WriteLine(commandLine);
                        string answer = reader.ReadLine();
                        if (answer == null)
                            throw new IOException("The service closed the connection without an answer.");
                        return answer.ToObject<CommandResult>();
                    }
                }
            }
            catch (Exception ex)
            {
                var result = new CommandResult();
                result.Errors.Add(new Error { Code = "IPC0003", Description = "Unable to reach the service at " + Protocol, Details = ex.GetBaseException().Message });
                return result;
            }
        }
    }
}
