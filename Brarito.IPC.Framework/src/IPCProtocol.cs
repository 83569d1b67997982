using System;

namespace Brarito.IPC.Framework
{
    /// <summary>
    /// The address of a service: scheme, host and port of a URL such as "rcp://localhost:8004".
    /// </summary>
    public class IPCProtocol
    {
        public string Scheme { get; private set; }
        public string Host { get; private set; }
        public int Port { get; private set; }

        public static IPCProtocol Parse(string url)
        {
            var uri = new Uri(url);
            return new IPCProtocol { Scheme = uri.Scheme, Host = uri.Host, Port = uri.Port };
        }

        public override string ToString()
        {
            return string.Format("{0}://{1}:{2}", Scheme, Host, Port);
        }
    }
}
