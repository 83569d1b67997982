/*
 * Tests HAL serial commands against BoardStandIn, a BraritoSerialPort whose channel is an
 * in-memory stream. Written bytes are split into commands at each CR; every command is recorded
 * and answered by a supplied function, and the answer's bytes are queued for reading. An empty
 * queue makes Read throw TimeoutException, so a board that never sends an accepted reply looks
 * like a silent port. The tests cover sensor bits from an aux read, plain and waitable commands
 * whose reply never completes, and the emulated picker-full sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Brarito.HAL.Controller.Framework;
using Brarito.HAL.Core;
using Xunit;

namespace Brarito.Tests.HAL
{
    /// <summary>
    /// A board on the other end of the port: answers each CR-terminated command it is given.
    /// </summary>
    internal class BoardStandIn : BraritoSerialPort
    {
        private readonly Func<string, string> m_answer;

        public BoardStandIn(BraritoSerialPortConfiguration config, Func<string, string> answer) : base(config) => m_answer = answer;

        public List<string> Received { get; } = new List<string>();

        protected override Stream OpenChannel() => new Channel(this);

        private class Channel : Stream
        {
            private readonly BoardStandIn m_board;
            private readonly StringBuilder m_command = new StringBuilder();
            private readonly Queue<byte> m_reply = new Queue<byte>();

            public Channel(BoardStandIn board) => m_board = board;

            /// <summary>
            /// Returns up to count queued bytes; with none queued it throws at once.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (m_reply.Count == 0)
                    throw new TimeoutException();
                int n = 0;
                while (n < count && m_reply.Count > 0)
                    buffer[offset + n++] = m_reply.Dequeue();
                return n;
            }

            /// <summary>
            /// The partial command persists between calls, so one command may arrive across several
            /// writes; the CR itself is not kept.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count)
            {
                foreach (char c in Encoding.ASCII.GetString(buffer, offset, count))
                {
                    if (c != '\r')
                    {
                        m_command.Append(c);
                        continue;
                    }
                    m_board.Received.Add(m_command.ToString());
                    foreach (byte b in Encoding.ASCII.GetBytes(m_board.m_answer(m_command.ToString())))
                        m_reply.Enqueue(b);
                    m_command.Clear();
                }
            }

            public override int ReadTimeout { get; set; }
            public override bool CanTimeout => true;
            public override bool CanRead => true;
            public override bool CanWrite => true;
            public override bool CanSeek => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }

    [Collection("HAL")]
    public class SerialTests
    {
        public SerialTests() => HalSetUp.Ensure();

        /// <summary>
        /// WriteTerminator CR matches where Write splits commands, and Test accepts a reply once
        /// its raw bytes contain OK, so EER and BUSY never complete.
        /// </summary>
        private static BoardStandIn Board(Func<string, string> answer) => new BoardStandIn(
            new BraritoSerialPortConfiguration("COM1") { WriteTerminator = new byte[] { 13 }, Test = r => Encoding.ASCII.GetString(r.RawResponse).Contains("OK") },
            answer);

        [Fact]
        public void AuxReadIsSentAndItsBitsParsed()
        {
            var board = Board(command => command == "AuxSensorsRead" ? "0 1 0 1 1 0 0 0 0 0 OK\r" : "EER\r");
            Assert.True(board.Open());
            var response = new CoreCommand(CommandType.AuxSensorsRead, board).Execute();
            Assert.Equal(new[] { "AuxSensorsRead" }, board.Received);
            // Normal mode holds only for these checks; finally returns to Emulated, which the
            // other HAL tests use.
            ControllerConfiguration.Instance.Mode = ControllerMode.Normal;
            try
            {
                Assert.False(AuxBoard.Instance.IsSensorBlocked(AuxSensor.QlmDown, response));
                Assert.True(AuxBoard.Instance.IsSensorBlocked(AuxSensor.QlmUp, response));
                Assert.True(AuxBoard.Instance.IsSensorBlocked(AuxSensor.VendDoorRent, response));
                Assert.False(AuxBoard.Instance.IsSensorBlocked(AuxSensor.LowerExternalVend, response));
            }
            finally
            {
                ControllerConfiguration.Instance.Mode = ControllerMode.Emulated;
            }
        }

        [Fact]
        public void NoCompleteReplyIsATimeoutOnlyForAWaitableCommand()
        {
            var board = Board(command => "BUSY\r");
            board.Open();
            // A plain command gives both CommunicationError and TimedOut, while the waitable form
            // reports only TimedOut; each is sent once, as Received shows.
            var plain = new CoreCommand(CommandType.TrackOpen, board).Execute();
            Assert.True(plain.CommunicationError && plain.TimedOut);
            var waited = new CoreCommand(CommandType.TrackOpen, true, 50, board, null).Execute();
            Assert.False(waited.CommunicationError);
            Assert.True(waited.TimedOut);
            Assert.Equal(new[] { "TrackOpen", "TrackOpen" }, board.Received);
        }
    }

    [Collection("HAL")]
    public class EmulationTests
    {
        public EmulationTests() => HalSetUp.Ensure();

        [Fact]
        public void PickerFullResultsCycleAsSet()
        {
            var state = ControllerEmulationState.Instance;
            // IsFull hands out the three values in turn and then repeats them, so the fourth call
            // gives true again; Reset keeps the sequence from reaching later tests.
            Assert.True(state.SetOption("ExpectedIsPickerFullResult.Set", true, false, false));
            Assert.Equal(new[] { true, false, false, true }, new[] { PickerBoard.Instance.IsFull(), PickerBoard.Instance.IsFull(), PickerBoard.Instance.IsFull(), PickerBoard.Instance.IsFull() });
            // An unknown option name is refused with false.
            Assert.False(state.SetOption("NoSuchOption.Set", 1));
            state.Reset();
        }
    }
}
