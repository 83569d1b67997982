/*
 * Carries text commands to the motion controller over one of two transports chosen once at
 * construction: a BraritoSerialPort channel, or a raw System.IO.Ports.SerialPort used by the
 * legacy path. The mode is read from the "ArcusCommMode" option, and Channel is used if that read
 * fails. ResetBuffers, Open, ClosePort, SendCommand and Name each branch on Mode and touch only
 * the transport built for it. Transport failures are turned into false or into the string
 * "COMMUNICATION ERROR" rather than thrown.
 */
using System;
using System.Text;
using Brarito.HAL.Core;
using System.IO.Ports;
using System.Threading;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// Provides the BraritoChannel for MotionController communication.
    /// </summary>
    internal sealed class MotionControlChannel
    {
        /// <summary>
        /// Provides the master port baudrate for the ARCUS control boards.
        /// </summary>
        private const int ArcusBaudRate = 115200;

        internal bool ResetBuffers()
        {
            // In legacy mode only the inbound buffer is discarded. An exception, such as one from
            // a port that is not open, is logged and reported as false.
            if (CommMode.Channel == Mode) return SerialPort.ResetBuffers();

            try
            {
                Port.DiscardInBuffer();
                return true;
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log(@"MotionControlChannel.ResetBuffers: caught an exception.", e);
                return false;
            }
        }

        internal bool Open()
        {
            // The legacy path goes through OpenSerialPort, which retries up to three times.
            return CommMode.Channel == Mode ? SerialPort.Open() : OpenSerialPort();
        }

        internal bool ClosePort()
        {
            if (CommMode.Channel == Mode) return SerialPort.ClosePort();

            try
            {
                // RTS is raised and DTR dropped before closing. Buffers are discarded only while
                // the port is open, because discarding on a closed SerialPort throws. A failure
                // here is logged but does not stop the close below.
                Port.RtsEnable = true;
                Port.DtrEnable = false;
                if (Port.IsOpen)
                {
                    Port.DiscardInBuffer();
                    Port.DiscardOutBuffer();
                }
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log("SafeClosePort: discarding in/out buffers caught an exception.", e);
            }

            try
            {
                Port.Close();
                // The port is checked again after Close, and a port that still reports open is
                // treated as a failed close.
                if (Port.IsOpen)
                {
                    LogHelper.Instance.Log("PortManager.SafeClosePort {0}: port is still open.",
                        Port.PortName);
                    return false;
                }
                LogHelper.Instance.Log("PortManager.SafeClosePort {0}: success.", Port.PortName);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("SafeClosePort caught an exception.", ex);
                return false;
            }
        }

        internal string SendCommand(string command)
        {
            // Neither path throws on transport failure; both return the literal "COMMUNICATION
            // ERROR", so callers must compare the returned text.
            return Mode != CommMode.Channel ? LegacyCommunication(command) : Communicate(command);
        }
        internal MotionControlChannel(MotionController controller, bool debugMode)
        {
            try
            {
                // Any exception while reading the option falls back to Channel, the same value
                // used as the default.
                Mode = SecretOptions.Instance.GetValue("ArcusCommMode", CommMode.Channel);
            }
            catch
            {
                LogHelper.Instance.Log("MotionControlChannel: unable to parse comm mode.");
                Mode = CommMode.Channel;
            }
            LogHelper.Instance.Log("MotionControlChannel: type specified is {0}", Mode.ToString());

            // This must be set before ConfigurePort runs, because ConfigurePort copies it into the
            // channel's debugging flag.
            DebugEnabled = debugMode;
            // ArcusReadWait is taken as milliseconds; a value of 50 gives a 50 ms span, which the
            // legacy path waits between writing a command and reading the reply.
            WaitSpan = new TimeSpan(0, 0, 0, 0, ControllerConfiguration.Instance.ArcusReadWait);
            Controller = controller;

            // Only the transport for the chosen mode is created. The other property stays null,
            // which is why every member checks Mode before using Port or SerialPort.
            if (CommMode.Channel == Mode)
            {
                var conf = new BraritoSerialPortConfiguration(ControllerConfiguration.Instance.MotionControllerPortName);
                conf.WriteTerminator = BraritoSerialPort.WriteCharsCRNull;
                conf.Test = ChannelResponse.EndsWithEOT;
                ConfigurePort(conf);
            }
            else
            {
                // The port is built at 115200 baud, 8 data bits, no parity and one stop bit, but
                // it is not opened until Open is called.
                Port = new SerialPort(
                    ControllerConfiguration.Instance.MotionControllerPortName,
                    ArcusBaudRate,
                    Parity.None,
                    8,
                    StopBits.One);
            }
        }

        internal string Name => CommMode.Channel == Mode ? SerialPort.Name : Port.PortName;

        #region Private Methods

        private string Communicate(string command)
        {
            var showDebug = LogHelper.Instance.IsLevelEnabled(LogEntryType.Debug) || DebugEnabled;
            var builder = showDebug ? new StringBuilder() : null;
            if (showDebug) builder.AppendFormat("ArcusMotionController: Instruction={0}", command);

            // The response object is disposed when this block exits, so its raw bytes are copied
            // into a string before returning.
            using (var response = SerialPort.WriteCommand(command, ControllerConfiguration.Instance.MotionControllerTimeout))
            {
                if (!response.CommOk)
                {
                    LogHelper.Instance.Log(@"ArcusMotionControl.SendCommand(): channel error returned {0}", response.CommError);
                    return @"COMMUNICATION ERROR";
                }
                var index = ByteHelper.IndexOf(response.RawResponse, 13);
                // The text is cut at the first CR (byte 13): for raw bytes "OK", CR, 4, the index
                // is 2 and the result is "OK". With no CR, every byte but the last is kept.
                var valid = index == -1 ? (response.RawResponse.Length - 1) : index;
                var validResponse = Encoding.ASCII.GetString(response.RawResponse, 0, valid);
                if (showDebug)
                {
                    builder.AppendFormat(", ChannelError = {0}, Response={1}", response.CommError, validResponse);
                    Controller.WriteToLog(builder.ToString());
                }
                return validResponse;
            }
        }

        private string LegacyCommunication(string command)
        {
            var showDebug = LogHelper.Instance.IsLevelEnabled(LogEntryType.Debug) || DebugEnabled;
            var builder = showDebug ? new StringBuilder() : null;
            if (showDebug) builder.AppendFormat("ArcusMotionController: Instruction={0}", command);
            try
            {
                Port.Write(command);
                // The command is followed by the bytes 13 and 0 from TransEndChars.
                Port.Write(TransEndChars, 0, TransEndChars.Length);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(@"ArcusMotionController.SendCommand: Port.Write caught an unhandled exception", ex);
                return @"COMMUNICATION ERROR";
            }
            // This fixed wait comes before reading because the read loop below stops as soon as
            // the inbound buffer is empty, so a reply that has not yet arrived would be cut short.
            PerfFunctions.SpinWait(WaitSpan);
            string text = string.Empty;
            try
            {
                StringBuilder builder2 = new StringBuilder();
                while (true)
                {
                    // ReadChar blocks up to ReadTimeout, and a timeout lands in the catch as
                    // "COMMUNICATION ERROR". The character that empties the buffer is read but not
                    // appended: buffered "OK" plus CR yields "OK".
                    int num = Port.ReadChar();
                    if (Port.BytesToRead == 0)
                    {
                        break;
                    }
                    builder2.Append((char) num);
                }
                text = builder2.ToString();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("ArcusMotionController.SendCommand: ReadResponse caught an exception.", ex);
                text = @"COMMUNICATION ERROR";
            }
            if (showDebug)
            {
                builder.AppendFormat(", Response={0}", text);
                Controller.WriteToLog(builder.ToString());
            }
            return text;
        }
       
        #endregion
        #region Properties

        private MotionController Controller { get; set; }
        private SerialPort Port { get; set; }
        private BraritoSerialPort SerialPort { get; set; }
        private bool DebugEnabled { get; set; }
        private CommMode Mode { get; set; }
        private TimeSpan WaitSpan { get; set; }

        #endregion
        #region Implementation

        private bool OpenSerialPort()
        {
            // Special case where port is still open
            try
            {
                // A port that is already open returns true without touching its settings or
                // buffers. An exception from IsOpen is ignored and an open is attempted.
                if (Port.IsOpen) return true;
            }
            catch (Exception)
            {
                // Something bad happened
            }
            const int triesRemaining = 3;
            // Each attempt opens the port, sets RTS, DTR and the read and write timeouts, and
            // waits three seconds. It then confirms the port is open and clears both buffers
            // before reporting success.
            for (int i = 0; i < triesRemaining; i++)
            {
                try
                {
                    Port.Open();
                    Port.RtsEnable = true;
                    Port.DtrEnable = true;
                    Port.ReadTimeout = ControllerConfiguration.Instance.MotionControllerTimeout;
                    Port.WriteTimeout = ControllerConfiguration.Instance.MotionControllerTimeout;
                    Thread.Sleep(3000);
                    var opened = Port.IsOpen; // grab this to limit exposure
                    LogHelper.Instance.Log($"PortManager.Open port {Port.PortName}: {(opened ? "success" : "EPIC failure.")}.");
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("PortManager.Open() caught an exception.", ex);
                    continue;
                }
                try
                {
                    if (!Port.IsOpen)
                    {
                        LogHelper.Instance.Log("OnSendCommands: the port isn't open; retry.", LogEntryType.Info);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log(@"ArcusMotionController.SendCommands: port is not open - will retry operation.",
                        ex);
                    // The loop waits two seconds extra before the next attempt when even querying
                    // IsOpen fails.
                    Thread.Sleep(2000);
                    continue;
                }
                try
                {
                    Port.DiscardInBuffer();
                    Port.DiscardOutBuffer();
                    return true;
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("Unable to clear port buffers.", ex);
                    // The port is closed when its buffers cannot be cleared, so the next attempt
                    // reopens it from scratch instead of taking the already-open branch.
                    ClosePort();
                }
            }
            // This false is reached only after all three attempts fail.
            return false;
        }

        private void ConfigurePort(BraritoSerialPortConfiguration conf)
        {
            SerialPort = new BraritoSerialPort(conf);
            SerialPort.EnableDebugging = DebugEnabled;
        }

        // Terminator
        private static readonly byte[] TransEndChars = { 13, 0 };

        #endregion

    }
}
