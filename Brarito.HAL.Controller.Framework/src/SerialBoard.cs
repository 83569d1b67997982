/*
 * Owns the serial port to the controller board as a singleton and issues reset and version
 * commands through CoreController. The port is created when the instance is first built, at 9600
 * baud with a single-byte write terminator. ResponseValid decides which raw replies count as
 * valid. Version queries map boards to the Version001, Version002 and Version101 commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// Represents the logic device on the Serial board.
    /// </summary>
    public sealed class SerialBoard
    {
        /// <summary>
        /// Caches the registry debug flag; it stays null until Debug first reads it outside
        /// emulated mode.
        /// </summary>
        private bool? m_debug = null;

        public static SerialBoard Instance { get { return Brarito.HAL.Core.Singleton<SerialBoard>.Instance; } }

        public CoreResponse Reset()
        {
            CoreResponse response = CoreController.ExecuteSingleControllerCommand(CommandType.Reset);

            if (response.CommunicationError == true)
            {
                LogHelper.Instance.Log("Communication error during Serial board RESET.");
            }

            // The two-second pause follows every reset, even after a communication error.
            PerfFunctions.Wait(2000);
            return response;
        }

        public bool ClosePort(int? waitAfter)
        {
            bool success = Port.ClosePort();
            // waitAfter is in milliseconds. Null skips the pause, and the log line is written
            // after it.
            if (waitAfter.HasValue)
            {
                Thread.Sleep(waitAfter.Value);
            }

            LogHelper.Instance.Log("SerialBoard.ClosePort() returned {0}", success);
            return success;
        }

        public string GetBoardVersion(KnownBoards board)
        {
            CommandType opCode = CommandType.Version101;

            switch (board)
            {
                // None returns null without sending a command; a board value outside the listed
                // cases keeps the Version101 default. Only a communication error is reported as
                // TIMEOUT here.
                case KnownBoards.None: return null;
                case KnownBoards.Aux:
                    {
                        opCode = CommandType.Version002;
                        break;
                    }
                case KnownBoards.Picker:
                    {
                        opCode = CommandType.Version001;
                        break;
                    }
                case KnownBoards.Serial:
                    {
                        opCode = CommandType.Version101;
                        break;
                    }
            }

            var response = CoreController.ExecuteSingleControllerCommand(opCode);

            if (response.CommunicationError)
                return "TIMEOUT";

            return response.OpCodeResponse;
        }

        public BraritoSerialPort Port { get; private set; }

        private SerialBoard()
        {
            BraritoSerialPortConfiguration portConfig = new BraritoSerialPortConfiguration(ControllerConfiguration.Instance.ControllerPortName);
            portConfig.Baud = 9600;
            portConfig.Test = ResponseValid;
            portConfig.WriteTerminator = new byte[] { 13 };

            Port = new BraritoSerialPort(portConfig);
            // Debug is read once here, so later registry changes do not reach the port.
            Port.EnableDebugging = Debug;
        }

        internal string[] GetVersionInformation()
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                return ControllerEmulationState.Instance.ExpectedVersions;

            List<string> versions = new List<string>();

            // Results follow this order: picker, aux, then serial board, by the mapping in
            // GetBoardVersion. A null, response-less or timed-out reply becomes TIMEOUT.
            CommandType[] opCodes = new CommandType[] 
            {
                CommandType.Version001,
                CommandType.Version002,
                CommandType.Version101
            };

            foreach (var opCode in opCodes)
            {
                var response = CoreController.ExecuteSingleControllerCommand(opCode);
                string version = (response == null || response.OpCodeResponse == null || response.TimedOut == true) ?
                    "TIMEOUT" : response.OpCodeResponse;

                versions.Add(version);
            }

            return versions.ToArray();
        }

        private bool ResponseValid(ChannelResponse response)
        {
            // The raw bytes are decoded as ASCII and accepted if OK or EER appears anywhere, so a
            // reply such as 12OK passes and an empty one fails.
            string value = Encoding.ASCII.GetString(response.RawResponse);

            if (string.IsNullOrEmpty(value))
                return false;

            if (value.IndexOf("OK") != -1 || value.IndexOf("EER") != -1)
                return true;

            return false;
        }

        private bool Debug
        {
            get
            {
                // Emulated mode returns false without filling the cache.
                if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                    return false;

                if (m_debug != null)
                    return m_debug.Value;

                m_debug = RegistryOptions.Instance.GetSecretValue<bool>("SOFTWARE\\Brarito\\HAL", "LeiweDebug", false);
                return m_debug.Value;
            }
        }
    }
}
