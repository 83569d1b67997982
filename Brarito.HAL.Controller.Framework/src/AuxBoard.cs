using System.Collections.Generic;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// A singleton class that is the access to messages to the AUX
    /// board.
    /// </summary>
    public sealed class AuxBoard
    {
        /// <summary>
        /// Return the singleton instance of AuxBoard.
        /// </summary>
        public static AuxBoard Instance
        {
            get
            {
                return Singleton<AuxBoard>.Instance;
            }
        }

        /// <summary>
        /// Get the state of the sensor supplied. The method parses the response
        /// for the provided AuxSensor.
        /// </summary>
        /// <param name="sensor">The sensor you want to interrogagte</param>
        /// <returns>True if the sensor is blocked; False otherwise.</returns>
        public bool IsSensorBlocked(AuxSensor sensor)
        {
            // In emulated mode the answer comes from the emulation state and no serial command is
            // sent.
            if ( ControllerConfiguration.Instance.Mode == ControllerMode.Emulated )
            {
                return ControllerEmulationState.Instance.ExpectedIsAuxSensorBlocked[ ( int )sensor ];
            }
            CoreResponse response = CoreController.ExecuteSingleControllerCommand(CommandType.AuxSensorsRead);
            // A communication failure reads as not blocked, so callers cannot tell a dead board
            // from a clear sensor.
            return response.CommunicationError ? false : response.IsBitSet((int)sensor);
        }

        /// <summary>
        /// A convenience method for IsSensorBlocked
        /// </summary>
        /// <param name="sensor">the sensor in question</param>
        /// <param name="response">a response from the aux board</param>
        /// <returns>true if blocked; otherwise false</returns>
        public bool IsSensorBlocked( AuxSensor sensor, CoreResponse response )
        {
            // The supplied response is ignored in emulated mode, so tests set the expected array
            // instead.
            if ( ControllerConfiguration.Instance.Mode == ControllerMode.Emulated )
            {
                return ControllerEmulationState.Instance.ExpectedIsAuxSensorBlocked[ ( int )sensor ];
            }
            // The sensor enum value is used as the bit index into the response.
            return response.IsBitSet( ( int )sensor );
        }

        /// <summary>
        /// Immediately queries the AuxBoard for all statuses and returns an
        /// array of scrubbed data.
        /// </summary>
        /// <returns>An array of numerical digits that indicate the state of the
        /// inputs on the AUX board.</returns>
        public string[] ImmediateReadInputs()
        {
            // Unlike IsSensorBlocked, this method has no emulated path and always talks to the
            // board.
            CoreResponse response = CoreController.ExecuteSingleControllerCommand(CommandType.AuxSensorsRead);
            if (response.CommunicationError)
            {
                // An empty array, not null, signals that the board did not answer.
                return new string[0];
            }
            var raws = new List<string>();
            // Only digit characters are kept, so separators and other text in the raw response are
            // dropped and each digit becomes one element.
            for (var loop = 0; loop < response.OpCodeResponse.Length; loop++)
            {
                if (char.IsDigit(response.OpCodeResponse[loop]))
                {
                    raws.Add(response.OpCodeResponse[loop].ToString());
                }
            }
            return raws.ToArray();
        }

        /// <summary>
        /// Logs the current state of the AUX inputs directly from the board
        /// with no butffering or logic. For diagnostic use only.
        /// </summary>
        public void LogInputs(LogEntryType type)
        {
            string name = "AUX Inputs";
            CoreResponse response = CoreController.ExecuteSingleControllerCommand(CommandType.AuxSensorsRead);
            var output = string.Format("{0} - no response from board.", name);
            // On a failed read the message is logged at the default entry type rather than the
            // caller's type.
            var logType = default(LogEntryType);
            if (!response.CommunicationError)
            {
                output = string.Format("{0} {1}", name, response.OpCodeResponse);
                logType = type;
            }
            LogHelper.Instance.Log(output, logType);
        }

        /// <summary>
        /// Reads the AUX inputs from the board.
        /// </summary>
        internal CoreResponse ReadInputs()
        {
            return CoreController.ExecuteSingleControllerCommand(CommandType.AuxSensorsRead);
        }

        /// <summary>
        /// Private so that instances come only through Singleton&lt;AuxBoard&gt;.
        /// </summary>
        private AuxBoard()
        {
        }
    }
}
