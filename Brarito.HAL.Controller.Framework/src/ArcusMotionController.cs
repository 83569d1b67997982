#region Namespace and Using Directives
using System;
using System.Collections.Generic;
using System.Threading;
using Diag = System.Diagnostics;
using Brarito.HAL.Core;
#endregion

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// Class implemetung the custom motion controller interface for the older Arcus connectivity.
    /// </summary>
    public sealed class ArcusMotionController : MotionController
    {
        /// <summary>
        /// The expected count of strings in the response to a query for all of the limit, motion and motor error functions.
        ///  </summary>
        private const int ExpectedArcusAllQueryLength = 1;

        /// <summary>
        /// The ARCUS command to halt a motor that is in motion.
        /// </summary>
        private const string HaltMotorCommand = "RSTOP";

        #region Private data members
        /// <summary>
        /// List of all the commands in the 'preamble' for the move function.
        /// </summary>
        private List<string> m_movePreamble;

        /// <summary>
        /// Arcus 'wait for X complete' command.  This takes an argument defining
        /// the duration in milliseconds for the wait.
        /// </summary>
        private string m_waitXCommand;

        /// <summary>
        /// Arcus 'wait for Y complete' command.  This takes an argument defining
        /// the duration in milliseconds for the wait.
        /// </summary>
        private string m_waitYCommand;

        /// <summary>
        /// Arcus 'wait for XY complete' command.  This takes an argument defining
        /// the duration in milliseconds for the wait.
        /// </summary>
        private string m_waitXYCommand;

        /// <summary>
        /// Arcus 'LSPD (low speed)' command.  Arcus provides a defined set of LSPD
        /// values - the command includes the step number.
        /// </summary>
        private string m_lspdCommand;

        /// <summary>
        /// Complete list of Arcus commands required to initialize (configure) the
        /// communication channel.  Computed in the constructor.
        /// </summary>
        private string[] m_initCommand;

        /// <summary>
        /// Complete command to change the correct position distance on the fly.
        /// </summary>
        private string m_correctiveToleranceCommand;

        private DeviceDescriptor m_arcusDescriptor = null;
        static ArcusMotionController m_instance;
        #endregion

        #region MotionController interface
        /// <summary>
        /// Utilizes the low-level ARCUS communication channel to check for Lower Limits switch signal
        /// and then correct the problem, if any occurs.
        /// </summary>
        /// <param name="log">The calling context's asynchronous logger.</param>
        /// <returns>true if everything checks out, false otherwise.</returns>
        public override bool CheckAndCorrect( IFormattedLog log )
        {
            bool upper;
            bool lower;
            if( !ReadLimitsRaw( out upper, out lower ) )
            {
                return false;
            }
            if( !lower )
            {
                return true;
            }
            // A blocked lower limit triggers a full re-initialisation and homing. A failed limit
            // read returns false without trying to recover.
            log.WriteFormatted( "Lower limit shows blocked; execute init." );
            InitializeCommunication();
            using( HomeAxesResult result = InitAxes( log ) )
            {
                return result.Succeded;
            }
        }

        /// <summary>
        /// Reset method for the MotionControl object.
        /// 
        /// Provides the restart functionality require when a communication timeout occurs or
        ///  is detected.  This method logs the event and performs the following steps:
        /// 
        /// * Cause the thread in which the command is run to sleep for three seconds.  This
        ///   is necessary for the ARCUS device to get itself (re)stabilized.
        /// * Close and reopen the communication channel.
        /// * Re-initialize the motion control.
        /// * Home the X & Y axes.
        /// </summary>
        /// <param name="appLog">The log instance in which all messages are written.</param>
        /// <returns>Returns true if the motion control object was restarted successfully, 
        ///  false otherwise.
        ///  
        /// If the boolean returned is false, the caller should log the aspect (i.e. whether or not it
        ///  allows continued process execution.</returns>
        public override bool Restart( IFormattedLog appLog )
        {
            // The three-second pause lets the device settle before it is initialised again and
            // homed.
            int sleepTime = 3000;
            Thread.Sleep( sleepTime );

            InitializeCommunication();

            using( HomeAxesResult result = InitAxes( appLog ) )
            {
                if( result.Succeded )
                {
                    appLog.WriteFormatted( "RestartMotionControl: SUCCESS" );
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Provides a wrapper to a call to the HALUtilities object.  This utility accesses the Proteus driver
        ///  using the Windows 'cfgmgr32.dll' module to reset the driver.
        /// </summary>
        /// <returns>Returns true if the driver is reset with no errors; false otherwise.</returns>
        public override bool ResetDeviceDriver()
        {
            // The port is closed first and then a three-second pause follows, before the driver
            // reset through DeviceHelper is tried.
            ClosePortInner();
            Thread.Sleep( 3000 );
            using( DeviceHelper deviceHelper = new DeviceHelper() )
            {
                if( deviceHelper.ResetDriver( m_arcusDescriptor ) )
                {
                    return true;
                }
            }
            // This runs only when DeviceHelper did not reset the driver. The external utility's
            // exit code of 0 is taken as success.
            Diag.Process process = null;
            bool success = false;
            try
            {
                process = Diag.Process.Start( @"c:\Program Files\Brarito\hal-tools\halutilities.exe", @"-resetProteus" );
                process.WaitForExit();
                success = ( process.ExitCode == 0 );
                string message = string.Format( "{0} corrected an Arcus communication error.",
                    ( success ? "Successfully" : "Unsuccessfully" ) );
                this.WriteToLog( message );
                if( !success )
                {
                    LogHelper.Instance.Log( message, LogEntryType.Error );
                }
                else if( ControllerConfiguration.Instance.CountHardwareErrors == true )
                {
                    // A corrected-error counter is only kept when CountHardwareErrors is on. A
                    // launch exception counts as an uncorrected error.
                    CounterManager.Instance.Increment( "MCCorrectedCommErrors" );
                }
            }
            catch( System.Exception ex )
            {
                LogHelper.Instance.Log( "Unable to reset Proteus driver.", ex );
                if( ControllerConfiguration.Instance.CountHardwareErrors == true )
                {
                    CounterManager.Instance.Increment( "MCUnCorrectedCommErrors" );
                }
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Utilizes the low-level ARCUS communication channel to check for a functioning communications channel
        /// and ARCUS device.
        /// </summary>
        /// <returns>true if everything checks out, false otherwise.</returns>
        public override bool CommunicationOk()
        {
            string[] CommOkResponse;
            // The "$" query goes through OnSendCommands, so a port that cannot open yields
            // CommunicationErrorResponse here.
            CommOkResponse = OnSendCommands( new string[] { "$" } );
            string response = CommOkResponse[0];
            if( LogHelper.Instance.IsLevelEnabled( LogEntryType.Debug ) )
            {
                LogHelper.Instance.Log( string.Format( "Arcus comm ok: command returns {0}", response ), LogEntryType.Info );
            }
            if( IsResponseAnError( response ) == true )
            {
                return false;
            }
            // The device is healthy only if the response starts with SuccessResponse and is not a
            // recognised error string.
            return response.StartsWith( SuccessResponse );
        }

        /// <summary>
        /// Provides the implementation of the 'InitializeCommand' from the
        ///  MotionController.
        /// </summary>
        protected override void InitializeCommandInner()
        {
            OnSendCommands( m_initCommand );
        }

        /// <summary>
        /// Provides the implementation of the 'InitAxes' from the
        ///  MotionController.
        /// </summary>
        protected override HomeAxesResult InitAxesInner( IFormattedLog appLog )
        {
            HomeAxesResult result = new HomeAxesResult();
            appLog.WriteFormatted( "Home the X motor." );
            // The gripper front is cleared before any homing motion starts.
            Gripper.Instance.ClearFront();
            // Home X
            for( int i = 0; i < 2; ++i )
            {
                MotionResult status = HomeAxis( Axis.X );
                if( status != MotionResult.Success )
                {
                    string message = string.Format( "The HOMEX operation failed: {0}.", status.ToString().ToUpper() );
                    result.ErrorList.Add( Error.NewError( "E999", "Init axes error.", message ) );
                    result.FailedAxis = Axis.X;
                    appLog.WriteFormatted( message, LogEntryType.Error );
                    return result;
                }
                if( i == 0 )
                {
                    // After the first X home, X is moved to -200 and then homed a second time. A
                    // failure on either pass stops with X as the failed axis.
                    MoveTarget target = new MoveTarget() { Axis = Axis.X, XCoordinate = -200 };
                    this.MoveToTargetInner( target );
                }
            }
            // Home Y                
            appLog.WriteFormatted( "Home the Y Motor." );
            MotionResult yStatus = HomeAxis( Axis.Y );
            if( yStatus != MotionResult.Success )
            {
                string message = string.Format( "The HOMEY operation failed: {0}.", yStatus.ToString().ToUpper() );
                result.ErrorList.Add( Error.NewError( "E999", "Init axes error.", message ) );
                result.FailedAxis = Axis.Y;
                appLog.WriteFormatted( message, LogEntryType.Error );
                return result;
            }
            result.Succeded = true;
            return result;
        }

        /// <summary>
        /// Provides the implementation of the 'ClosePort' from the MotionController.
        /// </summary>
        protected override bool ClosePortInner()
        {
            // Closing the port clears both homed flags, so the axes must be homed again before
            // IsInitialized is true.
            XAxisHomed = YAxisHomed = false;
            return this.Channel.ClosePort();
        }

        /// <summary>
        /// Provides the implementation of the 'IsInitialized' property from the
        ///  MotionController.
        /// </summary>
        protected override bool IsInitializedInner()
        {
            // Emulated mode, or a configuration that skips home validation, always reports
            // initialized.
            if( ControllerMode.Emulated == ControllerConfiguration.Instance.Mode ||
                 ControllerConfiguration.Instance.ValidateControllerHomeStatus == false )
            {
                return true;
            }
            int errorCount = 0;
            if( XAxisHomed == false )
            {
                ++errorCount;
                LogHelper.Instance.Log( "The X axis did not init." );
            }
            if( YAxisHomed == false )
            {
                ++errorCount;
                LogHelper.Instance.Log( "The Y axis did not init." );
            }
            return 0 == errorCount;
        }

        /// <summary>
        /// Provides the axis movement capability as part of the implementation of
        ///  Move from the MotionController.
        /// </summary>
        protected override MotionResult MoveToTargetInner( MoveTarget target )
		{
			// Don't allow the move further down the ladder, risking motor damage and untestable
			// performance, if the Y motor is errored.
			if( !ClearYMotorError() )
				return MotionResult.Error;

			if( target.Axis == Axis.X )
			{
				return this.MoveAbsoluteInternal( target.Axis, target.XCoordinate.Value );
			}
			else if( target.Axis == Axis.Y )
			{
				return this.MoveAbsoluteInternal( target.Axis, target.YCoordinate.Value );
			}
			else
			{
				return this.MoveAbsoluteInternal( target.Axis, target.XCoordinate.Value, target.YCoordinate.Value );
			}
		}

        /// <summary>
        /// Provides the axis homing implementation as part of the implementation of
        ///  HomeAxis from the MotionController.
        /// </summary>
        protected override MotionResult HomeAxisInner( Axis axis )
        {
            LogHelper.Instance.Log( string.Format( "Home axis {0}", axis.ToString() ), LogEntryType.Info );

            if( axis == Axis.X )
            {
                return HomeXAxis();
            }
            else
            {
                return HomeYAxis();
            }
        }

        /// <summary>
        /// Provides the implementation of the current location query as part of the implementation of
        ///  GetCurrentLocation from the MotionController.
        /// </summary>
        protected override bool GetCurrentLocationInner( Axis axis, ref MoveTarget target )
        {
            int axisPosition = 0;
            // X is read from the encoder (EX) and Y from the position register (PY).
            string instruction = ( axis == Axis.X ? "EX" : "PY" );
            if( !GetArcusPosition( instruction, out axisPosition ) )
            {
                return false;
            }
            if( axis == Axis.X )
            {
                target.XCoordinate = axisPosition;
            }
            else if( Axis.Y == axis )
            {
                target.YCoordinate = axisPosition;
            }
            return true;
        }

        /// <summary>
        /// Provides the implementation of the move to vend functionality and
        ///  status determination for the MotionController.
        /// </summary>
        protected override MotionResult MoveToVendInner( MoveMode mode )
        {
            int target = ControllerConfiguration.Instance.VendYPosition;
            // The offset applies only in Get and Put modes. Any other mode goes to VendYPosition
            // unchanged. For example, with VendYPosition 5000 and offset 30, Get moves to 4970 and
            // Put to 5030.
            if( ControllerConfiguration.Instance.VendPositionReceiveOffset.HasValue )
            {
                if( mode == MoveMode.Get )
                {
                    // The 'get' (vend) mode, only operative when VendPositionReceiveOffset includes a value, move to a value 
                    //  lower than the actual receipt point because the arm drops under its own weight.  This is enough to 
                    //  wear the dee onto the receipt gates.
                    target -= ControllerConfiguration.Instance.VendPositionReceiveOffset.Value;
                }
                else if( mode == MoveMode.Put )
                {
                    // The 'put' (receive) mode, only operative when VendPositionReceiveOffset includes a value, moves us higher than the 
                    //  actual receipt point because I hope it it less disturbed by downly-directed force on the vend door.
                    target += ControllerConfiguration.Instance.VendPositionReceiveOffset.Value;
                }
            }
            // If Y already reads exactly the target, no move is sent and the kiosk is marked as at
            // the vend location.
            if( ControllerConfiguration.Instance.QueryPositionForVendMove == true )
            {
                MoveTarget query = new MoveTarget();
                if( this.GetCurrentLocationInner( Axis.Y, ref query ) )
                {
                    if( query.YCoordinate.Value == target )
                    {
                        if( LogHelper.Instance.IsLevelEnabled( LogEntryType.Debug ) )
                        {
                            LogHelper.Instance.Log(
                               String.Format( @"Picker currently at position Y = {0}", query.YCoordinate.Value ), LogEntryType.Info );
                        }
                        ControllerService.Instance.IsAtVendLocation = true;
                        return MotionResult.Success;
                    }
                }
            }

			// Ensure we make this vend move from an unerrored motor state.
			if( !ClearYMotorError() )
				return MotionResult.Error;

            MotionResult status = this.MoveAbsoluteInternal( Axis.Y, target );
            // The vend-location flag follows the move's success, so a failed move clears it.
            ControllerService.Instance.IsAtVendLocation = ( status == MotionResult.Success );
            return status;
        }

        /// <summary>
        /// Utilizes query ??? to verify the current state of the
        ///  ARCUS ??? and if necessary produces the 
        ///  actions required to make the state normal.
        /// </summary>
        protected override MotionResult ControllerErrorStatusInner( Axis axis )
        {
            // With door sensors disabled, the status query is skipped and success is always
            // reported.
            if( !DoorSensors.Instance.SensorsEnabled )
            {
                return MotionResult.Success;
            }
            const int expectedArcusStatusQueryLength = 1;
            const int statusOffset = 28;
            string[] instructions = new string[] { "???" };
            string[] response;
            MotionResult result = MotionResult.InvalidResponse;

            response = OnSendCommands( instructions );
            if( LogHelper.Instance.IsLevelEnabled( LogEntryType.Debug ) )
            {
                WriteToLog( string.Format( "Query response: {0}", response ) );
            }
            result = DecodeMotionResponse( response, expectedArcusStatusQueryLength );
            if( MotionResult.Success != result )
            {
                return result;
            }
            if( response.Length != expectedArcusStatusQueryLength )
            {
                return MotionResult.InvalidResponse;
            }
            // The response is one comma-separated line, and the status is the 28th field, at
            // zero-based index 27.
            string[] entries = response[0].Trim().Split( new char[] { ',' } );
            if( entries.Length < statusOffset )
            {
                LogHelper.Instance.Log( "the length of the ??? query is less than 19.", LogEntryType.Error );
                return MotionResult.InvalidResponse;
            }
            string value = entries[statusOffset - 1].TrimEnd( new char[] { '.' } );
            int statusInt;
            if( !int.TryParse( value, out statusInt ) )
            {
                LogHelper.Instance.Log( string.Format( "The enable output status entry returned an unexpected value {0}", entries[18] ), LogEntryType.Error );
                return MotionResult.InvalidResponse;
            }
            // Values above 3 are rejected. Among the accepted values 0–3, only 2 (front door) and
            // 3 (success) are mapped, so 0 and 1 fall through as InvalidResponse.
            if( statusInt > 3 )
            {
                LogHelper.Instance.Log( string.Format( "Enable output status returned {0} (unexpected value)", statusInt ), LogEntryType.Error );
                return MotionResult.InvalidResponse;
            }
            MotionResult status = MotionResult.InvalidResponse;
            switch( statusInt )
            {
                case 2:
                    status = MotionResult.FrontDoor;
                    break;
                case 3:
                    status = MotionResult.Success;
                    break;
            }
            if( MotionResult.Success != status )
            {
                LogHelper.Instance.Log( string.Format( "ControllerErrorStatus returned an error status {0}", status.ToString() ), LogEntryType.Info );
            }
            return status;
        }

        /// <summary>
        /// Provides the implementation of the Limits query from the MotionController.
        /// </summary>
        protected override string[] ReadLimitsInner()
        {
            string[] response;
            if( ControllerConfiguration.Instance.Mode == ControllerMode.Emulated )
            {
                response = new string[] { "UPPER LIMIT: CLEAR", "LOWER LIMIT: BLOCKED" };
                return response;
            }
            bool upper, lower;
            bool success = ReadLimitsRaw( out upper, out lower );
            if( false == success )
            {
                return new string[] { "INVALID QUERY RESPONSE" };
            }
            LogHelper.Instance.Log( String.Format( "Upper = {0}, lower = {1}", upper, lower ), LogEntryType.Info );
            response = new string[]{
                string.Format("UPPER LIMIT: {0}",
                (upper ? "BLOCKED" : "CLEAR")),
                string.Format("LOWER LIMIT: {0}",
                (lower ? "BLOCKED" : "CLEAR"))
            };
            return response;
        }

        /// <summary>
        /// Determines the current state of motor for an axis and takes 
        /// appropriate action to clear any error that is determined to be present.
        /// get motor errors
        /// </summary>
        /// <returns>true if no error exists, false otherwise</returns>
        protected override bool IsMotorErroredInner( Axis axis, out MotionResult status )
        {
            status = MotionResult.Success;
            if( Axis.XY == axis || Axis.Y == axis )
            {
                int y;
                // MECLEARY is sent after the MIOY query, but only the first response, the MIOY
                // value, is used. If MIOY fails with an error response, the array holds only that
                // error, which does not parse as an integer and so is treated as not errored.
                string motorErrorQueryResult = this.OnSendCommands( new string[] { "MIOY", "MECLEARY" } )[0].Trim();
                if( int.TryParse( motorErrorQueryResult, out y ) )
                {
                    // The status is set to Error whenever the query parses, even when the value is
                    // outside 1–7 and the method reports no error.
                    status = MotionResult.Error;
                    // Only values 1 through 7 count as an errored Y motor. The X axis on its own
                    // is never checked and always reports false.
                    return ( y > 0 && y < 8 );
                }
                return false;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Provides the hook to create an Arcus instance as a member of the MotionController class.
        /// </summary>
        /// <returns>The only instance of the ArcusMotionController.</returns>
        internal static ArcusMotionController MakeInstance()
        {
            // Lazy creation without a lock. Two threads calling this at the same time could each
            // construct an instance and subscribe twice.
            if( null == m_instance )
            {
                m_instance = new ArcusMotionController();
            }
            return m_instance;
        }

        /// <summary>
        /// Creates the pieces that make up the high speed and low speed move 
        /// commands that enable the master board to move the motor.
        /// </summary>
        internal void ComputeMoveCommands()
        {
            LogHelper.Instance.Log( "Re-computing move commands." );
            m_initCommand = new string[]{
                "$",
                "$",  // bug fix, CS 2.1.6
                "$", // bug fix, CS 2.1.6
                HaltMotorCommand,
                "MECLEARX", "MECLEARY", "MECLEARZ",
                "MECLEARU",  // Clear powur up error
                          // Initialize I-vars
                "I1=4204544",
                "I2=3136",
                "I3=" + ControllerConfiguration.Instance.GearX.GetEncoderRatio(),
                "I4=0",
                "I5=0",
                "I6=0", // to decrease the Arcus correction moves at the machine
                "I7=10",
                "I8=0",
                "I9=2000",
                "I10=0",
                "I11=2" // bug fix, some of our gear assys don't have enough friction to only drop back by just 2 encoder pulses               
            };
            // The tolerance used for the corrective pass is 5 when widening is configured and 2
            // otherwise.
            m_correctiveToleranceCommand = string.Format( "I7={0}", ControllerConfiguration.Instance.WidenArcusTolerance ? 5 : 2 );

            m_movePreamble = null;

            m_movePreamble = new List<string>{
                              "$",
                              HaltMotorCommand, // to fix clearing motor fault issue
                              "MECLEARY", "MECLEARX",// added  resolves some but not all of the "MECLEARY but is still 3" error messages we get leterakly (strangely) after a MST != 0
                              ControllerConfiguration.Instance.MoveAxisXYSpeed.GetHighSpeedCommand(),
                              ControllerConfiguration.Instance.MoveAxisXYSpeed.GetLowSpeedCommand(),
                              ControllerConfiguration.Instance.MoveAxisXYSpeed.GetAccelerationCommand(),
                              "ABS",
                              "I7=15",
                              "I2=3136"
                              };
            m_waitXCommand = string.Format( "WAITX {0}", ControllerConfiguration.Instance.MoveTimeout );
            m_waitYCommand = string.Format( "WAITY {0}", ControllerConfiguration.Instance.MoveTimeout );
            m_waitXYCommand = string.Format( "WAITXY {0}", ControllerConfiguration.Instance.MoveTimeout );
            // The step ratio is cast to an integer before multiplying, so its fractional part is
            // dropped first. For example, 2.7 gives "LSPD 200".
            m_lspdCommand = string.Format( "LSPD {0}", (Int32)ControllerConfiguration.Instance.GearX.GetStepRatio() * 100 );
        }

        /// <summary>
        /// Continuously verify the general motion moves are stopped and the controller independent error states
        ///  for door and motor conditions.  Return when the general motion is complete and there are no errors to
        ///  be reported.
        /// </summary>
        internal string WaitMotor( Axis axis, int? timeOut, MotorStopped motorRunning )
        {
            TimeSpan waitInterval = new TimeSpan( 0, 0, 0, 0, ControllerConfiguration.Instance.ArcusReadWait );
            using( ExecutionTimer timer = new ExecutionTimer() )
            {
                string command = "MST" + axis.ToString().ToUpper();
                int status;
                for( ; ; )
                {
                    // Door sensors are checked on every poll, before the motor status, so an
                    // opened door halts motion even in the middle of a wait.
                    MotionResult sensorsReport = CheckDoorSensors();
                    if( sensorsReport != MotionResult.Success )
                    {
                        this.WriteToLog( string.Format( "Door sensor query returned {0}: halting motion.", sensorsReport.ToString() ) );
                        this.SendCommandInner( HaltMotorCommand ); // bug fix, CS 2.1.6 - this was "RESET" (you know doing a "RESET" to stop a move might just be okay if we could do it an INIT right there too!)
                        return MotionController.DoorSensorTrippedResponse;
                    }
                    // Check the motor controller's status to allow motion to complete if
                    //  presently in progress.
                    string response = this.SendCommandInner( command );
                    // A communication error is returned at once, without the halt command, since
                    // the channel is already failing.
                    if( response == CommunicationErrorResponse )
                    {
                        return response;
                    }
                    if( !int.TryParse( response, out status ) )
                    {
                        return MotionController.InvalidMotorStateResponse;
                    }
                    // The motorRunning delegate decides whether this status means "still moving".
                    // Each kind of wait passes a different rule.
                    if( false == motorRunning( status ) )
                    {
                        return MotionController.SuccessResponse;
                    }
                    else
                    {
                        PerfFunctions.SpinWait( waitInterval );
                    }
                    // The timeout is tested only after a sleep. A null timeout loops until the
                    // motor stops or a door or communication error occurs.
                    if( timeOut.HasValue && timer.ElapsedMilliseconds >= timeOut )
                    {
                        break;
                    }
                }
                // this next statement logs the mST code
                string message = String.Format(
                   @"Unable to reach target on axis {0}; reported error: {1}", axis.ToString().ToUpper(), ConvertMSTCodeToText( status ) );
                LogHelper.Instance.Log( message, LogEntryType.Error );
                WriteToLog( message ); //This can help us figure out problems in the phase 2 (HAL and ControllerService spread throughout the field) log.csv

                // these next statements are for engineering analysis and follow up support of a machine when the problem cannot be replicated on the bench
                if( status > 7 )
                {
                    string message2 = string.Format(
                           "The {0} axis motor returned an error code: {1} - {2}",
                           axis.ToString(), status, ConvertMSTCodeToText( status ) );
                    LogHelper.Instance.Log( message2, LogEntryType.Info ); // but MST code() sometimes overwrites the message parameter and effectively erases relevant info		
                    WriteToLog( message2 ); //This can help us figure out problems in the phase 2 (HAL and ControllerService spread throughout the field) log.csv
                }

                // The motor is halted on timeout so a move that never reached its target does not
                // keep running.
                this.SendCommandInner( HaltMotorCommand ); // bug fix, CS 2.1.6 - this was "RESET" (you know doing a "RESET" to stop a move might just be okay if we could do it an INIT right there too!)
                return MotionController.TimeoutResponse;
            }
        }

        /// <summary>
        /// Member to determine if the X axis is homed
        /// </summary>
        internal bool XAxisHomed { get; private set; }

        /// <summary>
        /// Member to determine if the Y axis is homed
        /// </summary>
        internal bool YAxisHomed { get; private set; }

        #region Private methods
        /// <summary>
        /// This method sends one or more commands to the controller and returns the
        ///  response.  It also wraps those calls in all the "safety island" 
        ///  functions: verification of door sensors, verification of errors, and
        ///  correction of errors.
        /// 
        /// This is a wrapper for the SendCommandSynchronously method.
        /// </summary>
        /// <param name="commands">A string array of one or more commands.</param>
        /// <returns>The array of strings that the controller returns for theSendCommands call.</returns>
        string[] OnSendCommands( string[] commands )
        {
            List<string> responses;
            // One lock serialises every batch, so sequences from different threads never
            // interleave on the port.
            lock( m_lock )
            {
                responses = new List<string>();
                if( false == this.Channel.Open() )
                {
                    LogHelper.Instance.Log( string.Format( "MotionControl: unable to open port {0}.", this.Channel.Name ), LogEntryType.Error );
                    // A failed open closes the port so the next call makes a fresh attempt.
                    this.Channel.ClosePort();
                    return new string[] { CommunicationErrorResponse };
                }
                for( int i = 0; i < commands.Length; ++i )
                {
                    string command = commands[i];
                    // Null, empty and NOP entries are answered with SuccessResponse without
                    // reaching the device, so response indexes stay aligned with command indexes.
                    if( string.IsNullOrEmpty( command ) || string.Compare( command, NopCommand, true ) == 0 )
                    {
                        LogHelper.Instance.Log( "ArcusMotionController: Instruction=NOP", LogEntryType.Debug );
                        responses.Add( SuccessResponse );
                        continue;
                    }
                    string response = SendCommand( command );
                    responses.Add( response );
                    // On the first error response, the earlier responses are discarded, leaving
                    // only the error, and the remaining commands are not sent. Callers detect this
                    // by the shortened length.
                    if( IsResponseAnError( response ) == true )
                    {
                        responses.Clear();
                        responses.Add( response );
                        break;
                    }
                }
                // Buffers are reset after every batch, including error batches, so stray bytes do
                // not leak into the next exchange.
                this.Channel.ResetBuffers();
                return responses.ToArray();
            }
        }

        /// <summary>
        /// This member translates a non-zero integer response from one of the Arcus motor status (MST) query
        ///  calls into a human text string.
        /// An Arcus MST query returns a non-zero integer for an error condition on an axis or on the controller. Specifically,
        /// 1 Excessive Position Error mean that the axis moved more than what is programmed for error tolerance. The program
        ///  decrements the EX count.  If there isnt enough EX counts (in our case we set it to 2 - so it has to be two bad in 
        ///  a row), then the move fails.  When we increment the EX (encoder) counter before we send it back up, if the move fails
        ///  for exceeding tolerance, we will need to decrement EX count. 
        /// 4 Arcus motor Controller Command Buffer Full Error  happens when we not only send a command to the Arcus board (that was
        /// previously accepted) but are now trying to send a second command to the board while its busy running the first. Buffering means
        /// placing a message on a queue to be... um... buffered. 
        /// 8 Arcus motor Controller Upper Limit Error. this is a problem.
        /// 16 Arcus motor Controller Lower Limit Error It means its hitting the limit for the axis usually caused by sending huge numbers (maxint in our 
        /// case) for the axis move. This could probably be prevented by resetting it before any long axis moves. Otherwise its not good. 
        /// </summary>
        /// <param name="num">one of the above mST codes</param>
        /// <returns>A human text version of the query</returns>
        string ConvertMSTCodeToText( int num )
        {
            string retVal = "";
            switch( num )
            {
                case 8:
                    retVal = "Upper Limit Error";
                    break;
                case 16:
                    retVal = "Lower Limit Error";
                    break;
                default:
                    retVal = num.ToString();
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// This method contains the implementation of the X axis homing command set.
        /// </summary>
        /// <returns>The status of the move, Success if the axis was homed successfully.</returns>
        MotionResult HomeXAxis()
        {
            XAxisHomed = false;
            string zhomexCommand = "HOMEX-";
            if( ControllerConfiguration.Instance.XHomeMethod == XHomeMethod.X2 )
            {
                zhomexCommand = "ZHOMEX-";
            }

            string[] cmds;

            cmds = new string[] { "$", HaltMotorCommand, "MECLEARX",
               "I1=4204544",
               ControllerConfiguration.Instance.InitAxisXSpeed.GetHighSpeedCommand(),
               ControllerConfiguration.Instance.InitAxisXSpeed.GetLowSpeedCommand(),
               ControllerConfiguration.Instance.InitAxisXSpeed.GetAccelerationCommand(),
               "INC",
               "EX=0",
               "PX=0",
               "I2=3072",
               "WAITX 5000",
               zhomexCommand,
               "WAITHX 64000",
               "I2=3136", // "I2=2080", // originally in the Startup procedure in CS 2.1.6
               "I7=15",// needed for ARDEX to bring the EX up too, bug fix, CS 2.1.6 - this resolves PX and ERR 2's after Home X		
               "WAITX 5000",
               "MECLEARX" // last resort for an error (do we track these stats)?               
            };
            // Index 13 is the "WAITX 5000" that follows the home wait, not "WAITHX 64000" at index
            // 11. If the command array gains or loses entries before it, this index must move with
            // them.
            int waitIndex = 13;
            string[] responses = OnSendCommands( cmds );
            // The expected count is the full command count. OnSendCommands collapses the responses
            // to a single entry on the first error response, so any aborted sequence fails this
            // check or is caught as a communication or door error.
            MotionResult status = DecodeMotionResponse( responses, cmds.Length );
            if( MotionResult.Success != status )
            {
                return status;
            }
            // This lookup is only reached when every command produced a response, so the index is
            // always in range.
            if( responses[waitIndex] == MotionController.TimeoutResponse )
            {
                return MotionResult.Timeout;
            }

            XAxisHomed = true;
            return MotionResult.Success;
        }

        /// <summary>
        /// This method implements the Y axis homing command set.
        /// </summary>
        /// <returns>The homing move result, Success if the arm was homed successfully.</returns>
        MotionResult HomeYAxis()
        {
            YAxisHomed = false;

            List<string> cmds = new List<string>();
            cmds.AddRange( new string[] {
               "$",
               HaltMotorCommand,
               "MECLEARY",
               ControllerConfiguration.Instance.InitAxisYSpeed.GetHighSpeedCommand(),
               ControllerConfiguration.Instance.InitAxisYSpeed.GetLowSpeedCommand(),
               ControllerConfiguration.Instance.InitAxisYSpeed.GetAccelerationCommand(),
               "INC",
               "EY=0",
               "PY=0"
            } );

            int dropBackCommandIndex;
            if( ControllerConfiguration.Instance.HomeYDropBack.HasValue )
            {
                int dropBackMove = ControllerConfiguration.Instance.HomeYDropBack.Value;
                // A positive drop-back is negated so the move always goes in the negative
                // direction. For example 40 becomes "Y-40", while -40 stays "Y-40" and 0 stays
                // "Y0".
                if( Math.Sign( dropBackMove ) == 1 )
                {
                    dropBackMove = -dropBackMove;
                }
                cmds.Add( "MIOY" );
                cmds.Add( string.Format( "Y{0}", dropBackMove ) );
                // This wait is decoded through WaitYDropBackCommand, which uses motorCheck rather
                // than the hall checks, so the drop-back move is judged by motor status alone.
                cmds.Add( string.Format( "{0} 6000", WaitYDropBackCommand ) );
                cmds.Add( "MECLEARY" );
            }
            // With a drop back configured this points at the "MECLEARY" after the drop-back wait,
            // not at the wait itself. Without one it points at "PY=0", and the timeout test below
            // is then skipped by the HasValue guard.
            dropBackCommandIndex = cmds.Count - 1;
            cmds.AddRange( new string[] {
               "HOMEY+",
               "WAITHY 60000"
            } );
            // The last entry is the "WAITHY 60000" after "HOMEY+", and its response decides a
            // homing timeout.
            int waitIndex = cmds.Count - 1;

            string[] responses = OnSendCommands( cmds.ToArray() );
            MotionResult status = DecodeMotionResponse( responses, cmds.Count );
            if( MotionResult.Success != status )
            {
                return status;
            }
            if( ControllerConfiguration.Instance.HomeYDropBack.HasValue &&
                 responses[dropBackCommandIndex] == MotionController.TimeoutResponse )
            {
                return MotionResult.Timeout;
            }
            if( responses[waitIndex] == MotionController.TimeoutResponse )
            {
                return MotionResult.Timeout;
            }
			YAxisHomed = true;
			return MotionResult.Success;
		}

		/// <summary>
		/// Splits a @WAIT command into its subcomponents for evaluation in decode motion response.
		/// </summary>
		/// <param name="waitCommand">The source wait command.</param>
		/// <param name="isHome">True if the source command took the prefix @WAITH; false otherwise.</param>
		/// <param name="axis">An axis array (at present only one and two-element arrays are supported) and null otherwise.</param>
		/// <param name="check">The method that checks the axis status (related to determining true if the axis has reached its target.</param>
		void DecodeWait( string waitCommand, out bool isHome, out Axis[] axis, out MotorStopped check )
		{
			// Default wait checks used when door sensors are disabled. A home wait keeps waiting
			// while status is non-zero, and a plain wait keeps waiting while it is positive.
			MotorStopped hallQueryCheck = new MotorStopped( ( int status ) => { return ( status != 0 ); } );
			MotorStopped hallStatusCheck = new MotorStopped( ( int status ) => { return status > 0; } );
			// The drop-back check treats only statuses 1–14 as running, so error-range codes stop
			// the wait instead of running it out to the timeout.
			MotorStopped motorCheck = new MotorStopped( ( int status ) => { return status > 0 && status < 15; } );
			// With door sensors enabled, both hall-based checks are replaced by a plain "non-zero
			// means running" test.
			if( DoorSensors.Instance.SensorsEnabled == true )
			{
				hallQueryCheck = new MotorStopped( this.DefaultMotorRunningCheck );
				hallStatusCheck = new MotorStopped( this.DefaultMotorRunningCheck );
			}
			isHome = false;
            check = hallStatusCheck;
			string axisSpec = null;
            // The drop-back wait is matched before the prefix checks so it always gets motorCheck
            // and the Y axis, whatever its text.
            if( waitCommand.Equals( WaitYDropBackCommand, StringComparison.CurrentCultureIgnoreCase ) )
            {
                check = motorCheck;
                axis = new Axis[] { Axis.Y };
                return;
            }
            if( waitCommand.StartsWith( MotionController.WaitAfterHomeCommand ) )
			{
				isHome = true;
				check = hallQueryCheck;
				axisSpec = waitCommand.Substring( MotionController.WaitAfterHomeCommand.Length );
			}
			else
			{
				axisSpec = waitCommand.Substring( MotionController.WaitCommand.Length );
			}
			if( "X".Equals( axisSpec.ToUpper() ) )
			{
				axis = new Axis[] { Axis.X };
			}
			else if( "Y".Equals( axisSpec.ToUpper() ) )
			{
				axis = new Axis[] { Axis.Y };
			}
			else if( "XY".Equals( axisSpec.ToUpper() ) )
			{
				// An XY wait waits on Y first, then on X. Each wait gets the full timeout, so the
				// total can reach twice the timeout.
				axis = new Axis[] { Axis.Y, Axis.X };
			}
			else
			{
				axis = null;
			}
		}

        /// <summary>
        /// This method substitutes the appropriate implementation of command processing
        ///  for WAIT family commands.
        /// </summary>
        /// <param name="command">The command string for an ARCUS WAIT family command.</param>
        /// <returns>MotionController.SuccessResponse if the command executes normally; an appropriate
        ///  MotionController response string otherwise.
        /// 
        /// See the MotionConstants.cs file in the HAL project for the definition of supported response strings.</returns>
        string SendCommand( string command )
        {
			// Any command containing the wait keyword, in any case, is handled locally by polling
			// MST. Other commands pass straight to the channel.
			if( command.IndexOf( WaitCommand, StringComparison.InvariantCultureIgnoreCase ) == -1 )
			{
				return this.SendCommandInner( command );
			}
            // A timeout argument that is missing or fails to parse leaves the timeout null, and
            // WaitMotor then polls with no time limit.
            string[] split = command.Split( new char[] { ' ' } );
            int? timeOut = null;
            if( split.Length > 1 )
            {
                int to = 0;
                if( int.TryParse( split[1], out to ) )
                {
                    timeOut = to;
                }
            }
            bool isHomeCommand;
            Axis[] axis;
			MotorStopped runningCheck = null;
            DecodeWait( split[0], out isHomeCommand, out axis, out runningCheck );
            if( null == axis )
            {
                LogHelper.Instance.Log( string.Format( "DecodeWait {0} didn't decode an axis", split[0] ), LogEntryType.Error );
                return MotionController.InvalidMotorStateResponse;
            }
            // Starts as TimeoutResponse, but the axis array is never empty here, so a WaitMotor
            // result always replaces it.
            string result = MotionController.TimeoutResponse;
            for( int i = 0; i < axis.Length; ++i )
            {
                result = WaitMotor( axis[i], timeOut, runningCheck );
                if( IsResponseAnError( result ) )
                {
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// this member provides the actual support for the implementation of SendCommand, handing it off to the intrinsic communication functions.
        /// </summary>
        /// <param name="command">The Arcus command to send.</param>
        /// <returns>The device's response to the above command.</returns>
        string SendCommandInner( string command )
        {
            return this.Channel.SendCommand( command );
        }

        /// <summary>
        /// This method consolidates the standard sequence required to read encoder positions.  It also
        ///  handles the special problem of the Y axis position where the statement 'QPY' returns a
        ///  position which is 1/64 of a millimeter higher than the current position because this axis
        ///  retracts itself down to approximately 18mm below the home position.  In this case, the read
        ///  command is changed to 'PY'.
        /// </summary>
        /// <param name="instruction">The ARCUS instruction name.</param>
        /// <param name="position">The ARDUS axis instruction.</param>
        /// <returns>true if successful, false otherwise.</returns>
        bool GetArcusPosition( string instruction, out int position )
        {
            // A request for EY is always rewritten to PY, so Y positions always come from the
            // position register.
            if( "EY".Equals( instruction, StringComparison.CurrentCultureIgnoreCase ) )
            {
                instruction = "PY";
            }
            position = 0;
            string response = this.OnSendCommands( new string[] { instruction } )[0];
            if( IsResponseAnError( response ) )
            {
                return false;
            }
            // The value after '=' is parsed. If there is no '=', IndexOf returns -1, so the whole
            // response is parsed.
            string positionStr = response.Substring( response.IndexOf( '=' ) + 1 );
            if( int.TryParse( positionStr, out position ) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// this method is used to sets the encoder position of an axis.
        /// </summary>
        /// <param name="instruction">X in terms of EX or Y in terms of PY</param>
        /// <param name="position">encoder position of an axis</param>
        /// <returns>true if successful, false otherwise.</returns>
		bool SetArcusPosition( string instruction, int position )
		{
			string command = instruction + "=" + position;
			OnSendCommands( new string[] { command } );
			int test;
			// The position only counts as set when reading it back gives exactly the written
			// value.
			if( this.GetArcusPosition( instruction, out test ) && test == position )
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// This member decodes both motion-related messages from MotionController: SuccessResponse and
        ///  TimeoutResponse.  It checks the result set in the array against the input expected count of
        ///  results to be returned.
        /// 
        /// See the MotionConstants.cs file in the HAL project for the definition of supported response strings.
        /// </summary>
        /// <returns>The MotionResult container for the array of message responses.</returns>
        MotionResult DecodeMotionResponse( string[] motionResult, int expectedCount )
        {
            // Communication and door errors are recognised only when the array was collapsed to a
            // single entry. Any other count mismatch is reported as Timeout.
            if( motionResult.Length == 1 )
            {
                if( motionResult[0].StartsWith( CommunicationErrorResponse ) )
                {
                    return MotionResult.ArcusNotResponsive;
                }
                else if( motionResult[0].StartsWith( DoorSensorTrippedResponse ) )
                {
                    return MotionResult.DoorOpen;
                }
            }
            if( motionResult.Length != expectedCount )
            {
                return MotionResult.Timeout;
            }
            return MotionResult.Success;
        }

        /// <summary>
        /// Implements the default operation a result of a motor status check (MST-axis) to true if the motor is
        ///  running and false otherwise.  If DoorSensors.Instance.SensorsEnabled is true, this method replaces
        ///  the HALL effect sensor-based checks.
        /// </summary>
        bool DefaultMotorRunningCheck( int status )
        {
            return ( status != 0 );
        }

        /// <summary>
        /// this method is used to querry the setting of Arcus board for diagnostic usage only
        /// </summary>
        string[] ArcusGetIvars()
        {
            List<string> cmds = new List<string>();
            // Reads I48 down to I1, so the results come back in descending order. An error stops
            // the batch early with a single entry.
            for( int i = 48; i >= 1; --i )
            {
                cmds.Add( string.Format( "I{0}", i ) );
            }
            string[] iVars = this.OnSendCommands( cmds.ToArray() );
            return iVars;
        }

        /// <summary>
        /// Move the the axis to the input encoder value.
        /// The input integer is encoder value.
        /// To move XY axis, you need to pass Y's encoder value in the second variable.
        /// </summary>
        /// <param name="axis">which axis to move</param>
        /// <param name="encoderUnits">encoder units</param>
        /// <returns>true if successful, false otherwise.</returns>
        MotionResult MoveAbsoluteInternal( Axis axis, int encoderUnits, int? secondEncoderUnits = null )
        {
            List<string> commandsToSend    = new List<string>();
            string       axisSpecificValue = string.Empty;
            string       waitCommand       = string.Empty;
			List<string> correctiveMove    = null;
			string       command           = string.Empty;
			switch (axis) {
                case Axis.X:
                    command = string.Format( "X{0}", encoderUnits );
                    commandsToSend.Add( command );
                    waitCommand = m_waitXCommand;
                    // The X and XY moves are followed by a low-speed corrective pass of the same
                    // target with a temporary tolerance (I7). I7 is set back to 10 afterwards. The
                    // Y-only move has no corrective pass.
                    correctiveMove = new List<string>{
                               m_lspdCommand,
                               m_correctiveToleranceCommand,
                               command,
                               waitCommand,
                               "I7=10"
                    };
                    break;
                case Axis.Y:
                    command = string.Format( "Y{0}", encoderUnits );
                    commandsToSend.Add( command );
                    waitCommand = m_waitYCommand;
                    break;
                case Axis.XY:
                    commandsToSend.Add( string.Format( "X{0}", encoderUnits ) );
                    commandsToSend.Add( string.Format( "Y{0}", secondEncoderUnits.Value ) );
                    waitCommand = m_waitXYCommand;
                    correctiveMove = new List<string>{
                               m_lspdCommand,
                               m_correctiveToleranceCommand,
                               string.Format( "Y{0}X{1}", secondEncoderUnits.Value, encoderUnits),
                               waitCommand,
                               "I7=10"
                    };
                    break;
            }

            List<string> command2send = new List<string>();
            // The preamble stops any motor, clears motor errors and sets speeds and absolute mode
            // before every move, so each move starts from a known state.
            command2send.AddRange(m_movePreamble);

            foreach (string c in commandsToSend)
            {
              command2send.Add(c);
            }
            command2send.Add(waitCommand);
            // Remember where the main wait sits before the corrective commands are appended, so
            // its timeout can be told apart from the corrective move's timeout.
            int waitApplicationIndex = command2send.Count - 1;

            if (correctiveMove != null)
            {
              command2send.AddRange(correctiveMove);
            }

            string[] moveResult = OnSendCommands(command2send.ToArray());

			// Force the results to include axis motor motion-relevant errors.
			MotionResult errorResult = MotionResult.Success;
			// The motor error query runs before the responses are decoded, so a motor error takes
			// precedence over a timeout or a communication result. IsMotorErrored is given
			// Axis.XY, which checks the Y motor.
			if( IsMotorErrored( Axis.XY, out errorResult ) )
			{
				return errorResult;
			}

            MotionResult clientResult = DecodeMotionResponse(moveResult, command2send.Count);
            if (MotionResult.Success != clientResult)
            {
                return clientResult;
            }

            // The corrective move ends with its wait command and then "I7=10", so the wait's
            // response sits at Count - 2. It is only read when every response came back; otherwise
            // SuccessResponse stands in and the other checks decide the result.
            string moveCorrection = (correctiveMove != null && moveResult.Length == command2send.Count ?
                        moveResult[command2send.Count - 2] : SuccessResponse);

			

            if (ControllerConfiguration.Instance.PrintEncoderPositionAfterMove2 == true)
            { // CS 3.5 / 2.12 print the encoder position.
              int xPos;
              int yPos;

              if (GetArcusPosition("EX", out xPos) == true
                     && GetArcusPosition("PY", out yPos) == true)
                {
                    LogHelper.Instance.Log(string.Format("MoveAbsoluteInternal: encoder positions (x,y) = {0}, {1}.", xPos, yPos), LogEntryType.Info);
                }
                else
                {
                    LogHelper.Instance.Log("Unable to determine encoder position from ARCUS.", LogEntryType.Info);
                }
            }

            if( moveResult[waitApplicationIndex] == MotionController.TimeoutResponse || moveCorrection == MotionController.TimeoutResponse )
            {
                return MotionResult.Timeout;
            }

            return MotionResult.Success;
        }

		/// <summary>
		/// Determines if the motor of the Y axis has an errored state and, if so, homes the axis to clear it.
		/// </summary>
		/// <returns>true if no error exists, false if an error is present</returns>
		bool ClearYMotorError()
		{
			MotionResult status;
			if( !IsMotorErrored( Axis.Y, out status ) )
				return true;
			// This call honors the ControllerConfiguration.Mode and returns 'true' if the mode is Emulate.
			HomeAxis( Axis.Y );
			// After homing Y, the motor error is checked again. An error that persists blocks the
			// caller's move.
			return !IsMotorErrored( Axis.Y, out status );
		}

        /// <summary>
        /// Determines if the response string from hardware is one of a set of error messages recognized by the
        ///  controller dependent methods..
        /// </summary>
        /// <param name="response">The response being examined.</param>
        /// <returns>true if the input string is an error response; false otherwise.</returns>
        bool IsResponseAnError( string response )
        {
            if( MotionController.TimeoutResponse == response ||
                 MotionController.CommunicationErrorResponse == response ||
                 MotionController.DoorSensorTrippedResponse == response )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method expands the basic query limits functionality to include its return value as a computed value
        ///  derived from the inpsts.
        /// </summary>
        /// <param name="upper">The state of the ARCUS upper limit switch where true = BLOCKED.</param>
        /// <param name="lower">The state of the ARCUS lower limit switch where true = BLOCKED.</param>
        /// <returns>true if all limit checks succeeded; false otherwise.</returns>
        bool ReadLimitsRaw( out bool upper, out bool lower )
        {
            const int expectedArcusStatusQueryLength = 1;
            const int expectedEntryCount = 28;
            const int statusOffset = 14;
            string[] instructions = new string[] { "???" };
            MotionResult result = MotionResult.InvalidResponse;
            // Both limits start as blocked, so any early false return leaves them reported as
            // blocked.
            upper = lower = true;

            string[] response = OnSendCommands( instructions );
            if( LogHelper.Instance.IsLevelEnabled( LogEntryType.Debug ) )
            {
                WriteToLog( string.Format( "Query response: {0}", response ) );
            }
            result = DecodeMotionResponse( response, expectedArcusStatusQueryLength );
            if( MotionResult.Success != result )
            {
                return false;
            }
            if( response.Length != expectedArcusStatusQueryLength )
            {
                return false;
            }
            string[] entries = response[0].Trim().Split( new char[] { ',' } );
            if( entries.Length < expectedEntryCount )
            {
                WriteToLog( "ERROR: the length of the status query is less than 19." );
                return false;
            }
            // The limit bits are read from the 14th field, at index 13. Any trailing '.' is
            // stripped before parsing.
            string value = entries[statusOffset - 1].TrimEnd( new char[] { '.' } );
            int statusInt;
            if( !int.TryParse( value, out statusInt ) )
            {
                LogHelper.Instance.Log( string.Format( "The enable output status entry returned an unexpected value {0}", value ), LogEntryType.Error );
                return false;
            }

            // Bit 16 of the status field is the upper limit and bit 32 is the lower limit. For
            // example, a value of 48 means both are blocked and 16 means only the upper one is.
            upper = ( ( statusInt & 16 ) != 0 ); // bug fix 19 Nov 2014, 2.8.4
            lower = ( ( statusInt & 32 ) != 0 ); // bug fix 19 Nov 2014, 2.8.4
            return true;
        }

        /// <summary>
        /// The private constructor to prevent uncontrolled interface to the object.
        /// </summary>
        ArcusMotionController()
        {
            // Move commands are rebuilt whenever the configuration changes, because speeds,
            // timeouts and gear ratios are baked into the command strings.
            ControllerConfiguration.Instance.ConfigurationChangeEnd += new XmlConfiguration.ConfigurationChangeHandler( ComputeMoveCommands );
            ComputeMoveCommands();
            Channel = new MotionControlChannel( this, DebugEnabled );
            m_arcusDescriptor = new DeviceDescriptor( "1589", "a001", "Proteus XES" );
        }

        /// <summary>
        /// Member to determine if debug instructions are to be logged.  Caches the state of the DebugArcus member
        /// in the DMI object local registry.
        /// </summary>
        bool DebugEnabled
        {
            get
            {
                // The registry value is read once and cached. A missing value means debug is off.
                if( m_debugEnabled.HasValue )
                {
                    return m_debugEnabled.Value;
                }
                // true if ArcusDebug is in the registry with a true value; false otherwise.
                m_debugEnabled = RegistryOptions.Instance.GetSecretValue<bool?>( "SOFTWARE\\Brarito\\HAL", "ArcusDebug" ) ?? false;
                return m_debugEnabled.Value;
            }
        }
        bool? m_debugEnabled = null;

        object m_lock = new object();
        /// <summary>
        /// The communication channel member.
        /// </summary>
        MotionControlChannel Channel
        {
            get;
            set;
        }

        #endregion

        #region Private delegates
        /// <summary>
        /// Delegate type and member to support the testing of a target return from a Wait-type command.
        /// 
        /// This type allows a mechanism for the code to apply different tests for the standard
        ///  2 < code < 15 Wait comand and the two alternatives introduced after the HALL effect
        ///  sensors were initially deployed, exactly:
        /// 
        /// 0 = hall query result CLEAR and motor target status = success;
        /// 1 = hall query result BLOCKED and motor target status = success;
        /// 2 = hall query result CLEAR and motor possible target failure.
        /// </summary>
        /// <param name="status">The result from querying a controller axis hall sensor.</param>
        /// <returns>Whether the hall sensor mentioned above returned either of the success states.</returns>
		internal delegate bool MotorStopped( int status );
		#endregion
	}
}
