/*
 * Wraps a byte stream, a SerialPort's by default, in a write-then-read exchange. Open gets the
 * stream from OpenChannel. WriteCommand drains leftover input, writes the ASCII command plus
 * WriteTerminator, and then ReadResponse gathers bytes until the configured Test accepts them or
 * the timeout passes. The outcome is recorded as a ChannelError on the ChannelResponse. One lock
 * guards the stream, so open, close, drain and each write-and-read do not interleave across
 * threads. Failures are logged and returned as values rather than thrown.
 */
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
        /// <summary>
        /// Called after every read with everything received so far; returning true ends the read.
        /// </summary>
        public delegate bool ResponseComplete(ChannelResponse response);

        public static readonly byte[] WriteCharsCRNull = { 13, 0 };

        private readonly BraritoSerialPortConfiguration m_config;
        /// <summary>
        /// Held around every use of m_channel.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Null means closed; IsOpen and every operation check this field.
        /// </summary>
        private Stream m_channel;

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
            get { return m_channel != null; }
        }

        public bool Open()
        {
            lock (m_lock)
            {
                // Repeated calls are harmless: the existing stream is kept and true is returned.
                if (IsOpen)
                    return true;
                try
                {
                    m_channel = OpenChannel();
                    return true;
                }
                catch (Exception ex)
                {
                    // A failed open is logged, and m_channel stays null, so the port remains
                    // closed.
                    LogHelper.Instance.Log(string.Format("BraritoSerialPort: unable to open {0}.", Name), ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// The byte stream of the port; it must honour ReadTimeout.
        /// </summary>
        protected virtual Stream OpenChannel()
        {
            // Framing is fixed at 8 data bits, no parity and one stop bit; only the name and baud
            // come from the configuration.
            SerialPort port = new SerialPort(m_config.PortName, m_config.Baud, Parity.None, 8, StopBits.One);
            port.Open();
            // Drops bytes that arrived before the port opened, so they are not mixed into the
            // first reply.
            port.DiscardInBuffer();
            // Only the base stream is kept, and all later reads and writes go through it.
            return port.BaseStream;
        }

        /// <summary>
        /// Returns false when nothing was open or when closing threw.
        /// </summary>
        public bool ClosePort()
        {
            lock (m_lock)
            {
                if (m_channel == null)
                    return false;
                try
                {
                    m_channel.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log(string.Format("BraritoSerialPort: unable to close {0}.", Name), ex);
                    return false;
                }
                finally
                {
                    // Cleared in finally, so the port counts as closed even when Close threw, and
                    // a later Open starts afresh.
                    m_channel = null;
                }
            }
        }

        /// <summary>
        /// Drops whatever the device sent that nobody read.
        /// </summary>
        public bool ResetBuffers()
        {
            lock (m_lock)
            {
                if (!IsOpen)
                    return false;
                byte[] buffer = new byte[256];
                try
                {
                    // A one-millisecond timeout makes each Read return whatever is buffered or
                    // quickly throw TimeoutException, and that exception ends the drain loop.
                    m_channel.ReadTimeout = 1;
                    while (m_channel.Read(buffer, 0, buffer.Length) > 0)
                    {
                    }
                }
                catch (TimeoutException)
                {
                }
                // Any open port yields true here; only a closed port makes WriteCommand report
                // PortNotOpen.
                return true;
            }
        }

        /// <summary>
        /// The timeout is in milliseconds and covers the whole read, not each chunk.
        /// </summary>
        public ChannelResponse WriteCommand(string command, int timeout)
        {
            ChannelResponse response = new ChannelResponse();
            // Draining takes and releases the lock on its own, before the lock below is taken for
            // the write and read.
            if (!ResetBuffers())
            {
                response.CommError = ChannelError.PortNotOpen;
                return response;
            }
            lock (m_lock)
            {
                try
                {
                    // Encoding.ASCII turns any non-ASCII character into '?'.
                    byte[] bytes = Encoding.ASCII.GetBytes(command);
                    m_channel.Write(bytes, 0, bytes.Length);
                    // The terminator follows the command; the default empty array adds nothing.
                    m_channel.Write(m_config.WriteTerminator, 0, m_config.WriteTerminator.Length);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log(string.Format("BraritoSerialPort: write to {0} failed.", Name), ex);
                    response.CommError = ChannelError.WriteFailed;
                    return response;
                }
                // The read runs inside the same lock as the write, so no other command's bytes
                // land between this command and its reply.
                response.CommError = ReadResponse(response, timeout);
            }
            // Logging runs after the lock is released; the raw reply is decoded as ASCII and may
            // be partial when the read timed out.
            if (EnableDebugging)
                LogHelper.Instance.Log(string.Format("{0}: {1} -> {2} ({3})", Name, command, Encoding.ASCII.GetString(response.RawResponse), response.CommError), LogEntryType.Debug);
            return response;
        }

        /// <summary>
        /// Accumulates every byte read and republishes the total as RawResponse after each Read, so
        /// the test always sees the whole reply so far.
        /// </summary>
        private ChannelError ReadResponse(ChannelResponse response, int timeout)
        {
            MemoryStream received = new MemoryStream();
            byte[] buffer = new byte[256];
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                do
                {
                    // Each read gets only the time left: with a timeout of 5000 and 1200 ms
                    // already gone, ReadTimeout is 3800, and it never drops below 1 ms.
                    m_channel.ReadTimeout = Math.Max(1, timeout - (int)watch.ElapsedMilliseconds);
                    int count = m_channel.Read(buffer, 0, buffer.Length);
                    received.Write(buffer, 0, count);
                    response.RawResponse = received.ToArray();
                    // With no Test configured, the first read ends the exchange successfully,
                    // whatever it holds.
                    if (m_config.Test == null || m_config.Test(response))
                        return ChannelError.None;
                }
                while (watch.ElapsedMilliseconds < timeout);
                // Reached when time ran out between reads without the test being satisfied.
                return ChannelError.Timeout;
            }
            catch (TimeoutException)
            {
                // A read blocked past the remaining time; RawResponse keeps whatever arrived
                // before.
                return ChannelError.Timeout;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(string.Format("BraritoSerialPort: read from {0} failed.", Name), ex);
                return ChannelError.ReadFailed;
            }
        }

        /// <summary>
        /// Only closes the port; Open can be called again afterwards because m_channel is back to
        /// null.
        /// </summary>
        public void Dispose()
        {
            ClosePort();
        }
    }
}
