/*
 * Carries the result of one serial exchange: the raw bytes, plus a ChannelError saying how the
 * exchange ended, with CommOk and TimedOut as shortcuts.
 */
using System;

namespace Brarito.HAL.Core
{
    public enum ChannelError
    {
        None,
        PortNotOpen,
        WriteFailed,
        ReadFailed,
        Timeout
    }

    public sealed class ChannelResponse : IDisposable
    {
        /// <summary>
        /// The ASCII end-of-transmission control code.
        /// </summary>
        private const byte EOT = 4;

        public byte[] RawResponse { get; internal set; } = new byte[0];

        public ChannelError CommError { get; internal set; }

        public bool CommOk
        {
            get { return CommError == ChannelError.None; }
        }

        public bool TimedOut
        {
            get { return CommError == ChannelError.Timeout; }
        }

        /// <summary>
        /// Matches BraritoSerialPort.ResponseComplete, so a configuration can use it as Test; an
        /// empty reply never counts as complete.
        /// </summary>
        public static bool EndsWithEOT(ChannelResponse response)
        {
            byte[] raw = response.RawResponse;
            return raw.Length > 0 && raw[raw.Length - 1] == EOT;
        }

        public void Dispose()
        {
            // Only empties the byte array; CommError stays readable after disposal.
            RawResponse = new byte[0];
        }
    }
}
