using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// A serial channel that writes a command with the configured terminator and reads until the
    /// configured test says the reply is complete or the timeout passes.
    /// </summary>
    public class BraritoSerialPort : IDisposable
    {
        public delegate bool ResponseComplete(ChannelResponse response);

        public static readonly byte[] WriteCharsCRNull = { 13, 0 };

        private readonly BraritoSerialPortConfiguration m_config;
        private readonly object m_lock = new object();
        private SerialPort m_port;

        public BraritoSerialPort(BraritoSerialPortConfiguration config)
        {
            m_config = config;
        }

        public string Name
        {
            get { return m_config.PortName; }
        }

        public bool EnableDebugging { get; set; }

        public bool IsOpen
        {
            get { return m_port != null && m_port.IsOpen; }
        }

        public bool Open()
        {
            lock (m_lock)
            {
                if (IsOpen)
                    return true;
                try
                {
                    m_port = new SerialPort(m_config.PortName, m_config.Baud, Parity.None, 8, StopBits.One);
                    m_port.Open();
                    m_port.DiscardInBuffer();
                    return true;
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log(string.Format("BraritoSerialPort: unable to open {0}.", Name), ex);
                    m_port = null;
                    return false;
                }
            }
        }

        public bool ClosePort()
        {
            lock (m_lock)
            {
                if (m_port == null)
                    return false;
                try
                {
                    m_port.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log(string.Format("BraritoSerialPort: unable to close {0}.", Name), ex);
                    return false;
                }
                finally
                {
                    m_port = null;
                }
            }
        }

        public bool ResetBuffers()
        {
            lock (m_lock)
            {
                if (!IsOpen)
                    return false;
                m_port.DiscardInBuffer();
                m_port.DiscardOutBuffer();
                return true;
            }
        }

        public ChannelResponse WriteCommand(string command, int timeout)
        {
            ChannelResponse response = new ChannelResponse();
            lock (m_lock)
            {
                if (!IsOpen)
                {
                    response.CommError = ChannelError.PortNotOpen;
                    return response;
                }
                try
                {
                    m_port.DiscardInBuffer();
                    byte[] bytes = Encoding.ASCII.GetBytes(command);
                    m_port.Write(bytes, 0, bytes.Length);
                    m_port.Write(m_config.WriteTerminator, 0, m_config.WriteTerminator.Length);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log(string.Format("BraritoSerialPort: write to {0} failed.", Name), ex);
                    response.CommError = ChannelError.WriteFailed;
                    return response;
                }
                response.CommError = ReadResponse(response, timeout);
            }
            if (EnableDebugging)
                LogHelper.Instance.Log(string.Format("{0}: {1} -> {2} ({3})", Name, command, Encoding.ASCII.GetString(response.RawResponse), response.CommError), LogEntryType.Debug);
            return response;
        }

        private ChannelError ReadResponse(ChannelResponse response, int timeout)
        {
            MemoryStream received = new MemoryStream();
            byte[] buffer = new byte[256];
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                do
                {
                    m_port.ReadTimeout = Math.Max(1, timeout - (int)watch.ElapsedMilliseconds);
                    int count = m_port.Read(buffer, 0, buffer.Length);
                    received.Write(buffer, 0, count);
                    response.RawResponse = received.ToArray();
                    if (m_config.Test == null || m_config.Test(response))
                        return ChannelError.None;
                }
                while (watch.ElapsedMilliseconds < timeout);
                return ChannelError.Timeout;
            }
            catch (TimeoutException)
            {
                return ChannelError.Timeout;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(string.Format("BraritoSerialPort: read from {0} failed.", Name), ex);
                return ChannelError.ReadFailed;
            }
        }

        public void Dispose()
        {
            ClosePort();
        }
    }
}
