/*
 * Wraps the picker board as a singleton: sensor reads go through PickerSensorBar, while roller,
 * version and raw input commands go straight to CoreController. In emulated mode most calls return
 * preset values from ControllerEmulationState instead of talking to hardware. ReadSensors, IsFull
 * and the sensor-state logging first call Track.CloseIfOpen. Track in turn calls LogInputs here
 * when a track command times out, so the two classes depend on each other. The roller methods
 * return true on timeout, not on success.
 */
using Brarito.HAL.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// Represents rungs of the ladder on the Picker board. 
    /// </summary>
    public class PickerBoard
    {
        /// <summary>
        /// Resolved from PickerSensorBar.Instance on each access rather than held in a field.
        /// </summary>
        private PickerSensorBar SensorBar { get { return PickerSensorBar.Instance; } }

        /// <summary>
        /// The constructor is private, so this property is the only way to reach the board.
        /// </summary>
        public static PickerBoard Instance { get { return Brarito.HAL.Core.Singleton<PickerBoard>.Instance; } }


        /// <summary>
        /// Returns the sensor state data for the inputs on the picker board. 
        /// Data must be requested immediately before the picker is moved, else 
        /// the sensor data may be outdated.
        /// </summary>
        public PickerSensorReadResult ImmediateReadSensors()
        {
            // Unlike ReadSensors, this does not close the track first; it only reads and logs a
            // read error.
            return ReadSensorsInner();
        }

        /// <summary>
        /// Sends the Version001 query. Any reply that is non-null, carries an opcode response and
        /// did not time out counts as success, whatever its text.
        /// </summary>
        public bool TestCommunication()
        {
            CoreResponse response = CoreController.ExecuteSingleControllerCommand(CommandType.Version001);
            if (response == null || response.OpCodeResponse == null || response.TimedOut == true)
                return false;
            return true;
        }

        public bool IsFull()
        {
            // In emulated mode the answer comes from ExpectedIsPickerFullResult.Next() and no
            // hardware is touched.
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                return ControllerEmulationState.Instance.ExpectedIsPickerFullResult.Next();

            // CloseIfOpen returns true only when a close command was sent and timed out; that case
            // reports full without reading the sensors.
            if (true == Track.Instance.CloseIfOpen())
                return true;
          
            // Reads through SensorBar directly, so a read error is not logged here as it is in
            // ReadSensorsInner.
            PickerSensorReadResult result = SensorBar.ReadSensors();
            return result.IsFull;
        }

        public string[] ReadInputs()
        {
            // An empty array stands for no data. Emulated mode, a communication error, or a reply
            // that does not yield exactly 20 digits all give it.
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                return new string[] { };

            return ReadInputsInner();
        }

        public void LogInputs(LogEntryType type)
        {
            const string logLeader = "Picker Inputs";

            // The raw reply text is logged as is. On a communication error the message always goes
            // out at Normal level, whatever type was asked for.
            var response = CoreController.ExecuteSingleControllerCommand(CommandType.ReadPickerControllerSensors);

            if (true == response.CommunicationError)
            {
                string msg = string.Format("{0} - communication error.", logLeader);
                LogHelper.Instance.Log(msg, LogEntryType.Normal);
            }
            else
            {
                string msg = string.Format("{0} {1}", logLeader, response.OpCodeResponse);
                LogHelper.Instance.Log(msg, type);
            }
        }

        public string SetSensors(bool on)
        {
            if (true == on)
            {
                // Only CommunicationError is checked to choose between the two returned strings.
                return (SensorBar.TurnOn().CommunicationError == false) ? "OK" : "PCB Not responsive.";
            }
            else 
            {
                CoreResponse result = SensorBar.TurnOff();
                return (result.CommunicationError == false) ? "OK" : "PCB Not responsive.";
            }
        }

        public bool WaitToClear(PickerSensor start, PickerSensor end, int timeout)
        {
            return SensorBar.WaitToClear(start,end,timeout);
        }

        /// <summary>
        /// Both single-sensor waits call SensorBar.WaitSensor and differ only in the flag: false
        /// here, true in WaitToBlockSensor.
        /// </summary>
        public bool WaitToClearSensor(PickerSensor sensor, int timeout)
        {
            return SensorBar.WaitSensor(sensor, false, timeout);
        }

        public bool WaitToBlockSensor(PickerSensor sensor, int timeout)
        {
            return SensorBar.WaitSensor(sensor, true, timeout);
        }

        public PickerSensorReadResult ReadSensors()
        {
            // The close result is ignored, so the sensors are read even if the close timed out.
            Track.Instance.CloseIfOpen();

            return ReadSensorsInner();
        }

        public bool[] ReadPickerSensors()
        {
            return ReadAsFlags();
        }

        public void LogPickerSensorState()
        {
            // Unlike the internal overload that takes only a type, this has no emulated-mode
            // check.
            LogPickerSensorState(ReadSensors(), LogEntryType.Normal);
        }

        /// <summary>
        /// Sends the Stop motion command to the picker belt roller.
        /// </summary>
        /// <returns>Boolean value indicating whether or not the command timed out.</returns>
        public bool StopRoller()
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                return ControllerEmulationState.Instance.ExpectedStopRollerResult;

            CoreResponse response = CoreController.ExecuteSingleControllerCommand(CommandType.RollerStop);
            return response.TimedOut;
        }

        /// <summary>
        /// Sends the Roller In command to the picker belt roller.
        /// </summary>
        /// <returns>Boolean value indicating whether or not the command timed out.</returns>
        public bool StartRollerIn()
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                return ControllerEmulationState.Instance.ExpectedRollerInResult;

            CoreResponse response = CoreController.ExecuteSingleControllerCommand(CommandType.RollerIn);
            return response.TimedOut;
        }

        /// <summary>
        /// Sends the Roller Out command to the picker belt roller.
        /// </summary>
        /// <returns>Boolean value indicating whether or not the command timed out.</returns>
        public bool StartRollerOut()
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                return ControllerEmulationState.Instance.ExpectedRollerOutResult;

            CoreResponse response = CoreController.ExecuteSingleControllerCommand(CommandType.RollerOut);
            return response.TimedOut;
        }

        /// <summary>
        /// Moves the picker belt roller to the position given by the RollerPosition enumeration.
        /// </summary>
        /// <param name="position">The position to move to.</param>
        /// <param name="opTimeout">The timeout period to wait for a response from the controller.</param>
        /// <returns>Boolean value indicating whether or not the operation timed out.</returns>
        public bool RollerToPosition(RollerPosition position, int opTimeout)
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                return ControllerEmulationState.Instance.ExpectedRollerToPositionResult;

            // Starts at position 1, so a RollerPosition value outside the six cases sends
            // RollerToPos1.
            CommandType opcode = CommandType.RollerToPos1;

            switch (position)
            {
                case RollerPosition.Position1:
                    {
                        opcode = CommandType.RollerToPos1;
                        break;
                    }
                case RollerPosition.Position2:
                    {
                        opcode = CommandType.RollerToPos2;
                        break;
                    }
                case RollerPosition.Position3:
                    {
                        opcode = CommandType.RollerToPos3;
                        break;
                    }
                case RollerPosition.Position4:
                    {
                        opcode = CommandType.RollerToPos4;
                        break;
                    }
                case RollerPosition.Position5:
                    {
                        opcode = CommandType.RollerToPos5;
                        break;
                    }
                case RollerPosition.Position6:
                    {
                        opcode = CommandType.RollerToPos6;
                        break;
                    }
            }

            // Waits up to opTimeout for completion. On timeout the sensor state is logged, which
            // goes through ReadSensors and so also closes the track if it is believed open.
            CoreResponse response = CoreController.ExecuteSingleWaitableCommand(opcode, opTimeout);
            if (response.TimedOut)
            {
                LogHelper.Instance.Log(LogEntryType.Error, "Roller to position {0} timed out.", position.ToString());
                LogPickerSensorState(LogEntryType.Error);
            }
            return response.TimedOut;
        }

        #region Helpers

        internal bool IsInputBlocked(int bit)
        {
            // Sends a fresh sensor read for every call. The bit is passed to CoreResponse.IsBitSet
            // as given, and Track uses this with its OpenBit.
            CoreResponse response = CoreController.ExecuteSingleControllerCommand(CommandType.ReadPickerControllerSensors);
            return response.IsBitSet(bit);
        }

        internal bool[] ReadAsFlags()
        {
            return SensorBar.ReadAsFlags();
        }

        internal void LogPickerSensorState(LogEntryType type)
        {
            if (ControllerMode.Emulated == ControllerConfiguration.Instance.Mode) return;

            LogPickerSensorState(ReadSensors(), type);
        }

        internal void LogPickerSensorState(PickerSensorReadResult result, LogEntryType type)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("PickerSensors: ");

            // Sensors are numbered from 1; for states false, true the text is "PickerSensors: 1 =
            // CLEAR;2 = BLOCKED;".
            for (int i = 0; i < result.Sensors.Length; i++)
            {
                builder.Append(String.Format("{0} = {1};", (i + 1), SensorStateInner(result.Sensors[i])));
            }

            LogHelper.Instance.Log(builder.ToString(), type);
        }

        private PickerSensorReadResult ReadSensorsInner()
        {
            PickerSensorReadResult result = PickerSensorBar.Instance.ReadSensors();
            // The error is only logged; the result is still returned, so callers must check
            // ReadError themselves.
            if (result.ReadError)
            {
                LogHelper.Instance.Log("Unable to read picker sensors.", LogEntryType.Error);
            }
            return result;        
        }

        private string[] ReadInputsInner()
        {
            CoreResponse result = CoreController.ExecuteSingleControllerCommand(CommandType.ReadPickerControllerSensors);

            if (result.CommunicationError == true)
                return new string[] { };

            // Only digits are kept, so the length test counts the digit characters in the reply,
            // not its raw length.
            string[] inputs = ConvertResponseToStringArray(result.OpCodeResponse);

            if (inputs.Length != 20)
                return new string[] { };

            return inputs;
        }

        private String[] ConvertResponseToStringArray(string response)
        {
			var bits = new List<string> ();

            // Each digit character becomes its own entry and everything else is dropped; a reply
            // of "1 0,1" gives the three strings 1, 0 and 1.
            for (int i = 0; i < response.Length; i++)
            {
				if (Char.IsDigit (response [i])) {
					bits.Add (response [i].ToString ());
				}
            }

			return bits.ToArray ();
        }

        private string SensorStateInner(bool state)
        {
            if (!state)
                return "CLEAR";

            return "BLOCKED";
        }

        private PickerBoard()
        {
        }

        #endregion
    }
}
