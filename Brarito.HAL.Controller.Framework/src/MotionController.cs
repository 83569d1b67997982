using System;
using System.IO;
using Brarito.HAL.Core;
using Brarito.HAL.DataStorage;
 
 namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// Abstract base class object controller.
    /// </summary>
    public abstract class MotionController : IDisposable
    {
        #region Command Constants
        /// <summary>
        /// The NOP command string.
        /// </summary>
        public const string NopCommand = "NOP";
        /// <summary>
        /// The WAIT command string.
        /// </summary>
        public const string WaitCommand = "WAIT";
        /// <summary>
        /// The WAITH command string.
        /// </summary>
        public const string WaitAfterHomeCommand = "WAITH";
        /// <summary>
        /// The WAITHY command string.
        /// </summary>
        public const string WaitAfterHomeYCommand = "WAITHY";
        /// <summary>
        /// The WAITHX command string.
        /// </summary>
        public const string WaitAfterHomeXCommand = "WAITHX";
        /// <summary>
        /// The HOMEX command string.
        /// </summary>
        public const string HomeXCommand = "HOMEX";
        /// <summary>
        /// The WAITX command string.
        /// </summary>
        public const string WaitXCommand = "WAITX";
        /// <summary>
        /// The WAITY command string.
        /// </summary>
        public const string WaitYCommand = "WAITY";
        /// <summary>
        /// The WAITYDB command string.
        /// </summary>
        public const string WaitYDropBackCommand = "WAITYDB";
        /// <summary>
        /// The WAITXY command string.
        /// </summary>
        public const string WaitXYCommand = "WAITXY";
        #endregion Command Constants
        #region Response Constants
        /// <summary>
        /// A constant "OK" response.
        /// </summary>
        internal const string SuccessResponse = "OK";
        /// <summary>
        /// A constant "TIMEOUT" response. 
        /// </summary>
        internal const string TimeoutResponse = "TIMEOUT";
        /// <summary>
        /// A constant "INVALID MOTOR STATE" response.
        /// </summary>
        internal const string InvalidMotorStateResponse = "INVALID MOTOR STATE";
        /// <summary>
        /// A constant "COMMUNICATION ERROR" response.
        /// </summary>
        internal const string CommunicationErrorResponse = "COMMUNICATION ERROR";
        /// <summary>
        /// A constant "DOOR OPEN" response.
        /// </summary>
        internal const string DoorSensorTrippedResponse = "DOOR OPEN";
        #endregion
        #region Properties
        /// <summary>
        /// The <see cref="System.IO.TextWriter"/> object used for logging.
        /// </summary>
        private TextWriter m_logFile = null;

        private TextWriter LogFile
        {
            get
            {
                // The writer is opened once on first use and reused for the life of the instance.
                // It opens in Append mode so earlier entries are kept, and FileShare.Read allows
                // others to read the log while it is held open.
                if (m_logFile == null)
                {
                    // The Service folder is not created here, so File.Open throws if it is missing
                    // under KioskLogsPath.
                    string path = Path.Combine(ControllerConfiguration.Instance.KioskLogsPath, "Service");
                    string file = Path.Combine(path, "MotionControlErrorLog.log");
                    // AutoFlush writes each line straight to the file, so entries survive a crash
                    // without an explicit Flush.
                    m_logFile = new StreamWriter(File.Open(file, FileMode.Append, FileAccess.Write, FileShare.Read)) { AutoFlush = true };
                }

                return m_logFile;
            }
        }
        #endregion Properties
        /// <summary>
        /// Protected constructor, prevents orphaning.
        /// </summary>
        protected MotionController()
        {
            
        }

        /// <summary>
        /// Increments the value of the communication status counter by 1,
        /// but only if configured to do so.
        /// </summary>
        private void IncrementCommunicationErrorCtr()
        {
            // When CountHardwareErrors is off, communication failures are not counted at all.
            if (ControllerConfiguration.Instance.CountHardwareErrors)
            {
                // NOTE -- this is not as precisely correct as one might like, but it serves
                // as a fairly good guess for now.
                CounterManager.Instance.Increment("MCCommFailures");
            }
        }

        #region Class Methods

        /// <summary>
        /// Resets the device driver.
        /// </summary>
        public abstract bool ResetDeviceDriver();

        /// <summary>
        /// Checks communication ok.
        /// </summary>
        /// <returns>true or false</returns>
        public abstract bool CommunicationOk();

        /// <summary>
        /// Checks and corrects the state of the object.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns>true or false</returns>
        public abstract bool CheckAndCorrect(IFormattedLog log);

        /// <summary>
        /// Restarts the specified log.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns>true or false</returns>
        public abstract bool Restart(IFormattedLog log);

        protected abstract bool ClosePortInner();

        protected abstract HomeAxesResult InitAxesInner(IFormattedLog log);

        protected abstract void InitializeCommandInner();

        protected abstract bool IsInitializedInner();

        protected abstract MotionResult MoveToTargetInner(MoveTarget target);
        
        protected abstract MotionResult MoveToVendInner(MoveMode mode);

        protected abstract bool IsMotorErroredInner(Axis axis, out MotionResult status);

        protected abstract MotionResult ControllerErrorStatusInner(Axis axis);

        protected abstract MotionResult HomeAxisInner(Axis axis);

        protected abstract bool GetCurrentLocationInner(Axis axis, ref MoveTarget target);

        protected abstract string[] ReadLimitsInner();

        
        
        /// <summary>
        /// Gets the specified limts.
        /// </summary>
        public string[] ReadLimits()
        {
            return ReadLimitsInner();
        }



        #endregion Class Methods
        #region Singleton

        private static MotionController m_instance;
        /// <summary>
        /// Returns an instance of the active motion controller, ala
        /// a singleton.
        /// </summary>
        /// <returns>The active motion controller instance</returns>
        public static MotionController GetController()
        {
            // The instance is created lazily the first time the Arcus type is configured and kept
            // afterward; for any other controller type null is returned, so callers must check for
            // it. The lazy creation is not locked.
            switch (ControllerConfiguration.Instance.MotionControllerType)
            {
                case MotionControllerType.Arcus:
                    if (m_instance == null)
                    {
                        m_instance = ArcusMotionController.MakeInstance();
                    }

                    return m_instance;
            }

            return null;
        }

        #endregion Singleton
        #region IDisposable Members

        /// <summary>
        /// Disposes this class instance.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
        #region Public Methods
        /// <summary>
        /// Returns true if initialized, false otherwise.
        /// </summary>
        /// <returns>true or false</returns>
        public bool IsInitialized()
        {
            // Both checks must pass: with no communication the device counts as uninitialized,
            // whatever the inner state.
            if (CommunicationOk() == false)
            {
                // Not communicating -- so, not initialized.
                return false;
            }

            return IsInitializedInner();
        }

        /// <summary>
        /// Closes the port (serial, USB, socket) used for
        /// communication with the motion controller hardware.
        /// </summary>
        public bool ClosePort()
        {
            return ClosePortInner();
        }

        /// <summary>
        /// This bypasses the initialization and door checks, the emulation branch, the location
        /// reset and error counting; the caller is responsible for ensuring movement is safe.
        /// </summary>
        public MotionResult MoveToTargetWithoutSensorCheck(MoveTarget target)
        {
            return MoveToTargetInner(target);
        }

        /// <summary>
        /// Moves the target.
        /// </summary>
        /// <param name="target">The target.</param>
        public MotionResult MoveToTarget(MoveTarget target)
        {
            // IsInitializedInner is called directly rather than IsInitialized, so no
            // CommunicationOk query is made before a move; a lost link is caught later as
            // ArcusNotResponsive from the inner move.
            if (IsInitializedInner() == false)
            {
                return MotionResult.MotorNotHomed;
            }

            MotionResult result = this.CanMove();
            if (result != MotionResult.Success)
            {
                return result;
            }
            // The emulated result is returned only after the initialization and CanMove checks
            // pass, so emulation still reports MotorNotHomed or a door or controller fault ahead
            // of the preset result.
            if (ControllerMode.Emulated == ControllerConfiguration.Instance.Mode)
            {
                return ControllerEmulationState.Instance.ExpectedMoveAbsoluteResult;
            }

            // NOTE -- because we cannot guarantee that a completion event
            // will be generated, we must reset current location and wait
            // for firmware/hardware to report a current location.
            ControllerService.Instance.ResetLocation();

            MotionResult retVal = MoveToTargetInner(target);

            // Only ArcusNotResponsive counts as a communication failure; timeouts, door faults and
            // motor errors leave the counter unchanged.
            if (MotionResult.ArcusNotResponsive == retVal)
            {
                this.IncrementCommunicationErrorCtr();
            }

            return retVal;
        }

        /// <summary>
        /// Homes the axis.
        /// </summary>
        /// <param name="axis">The axis.</param>
        public MotionResult HomeAxis(Axis axis)
        {
            // The format string is built only when debug logging is enabled, so the normal path
            // does no string work here.
            if (LogHelper.Instance.IsLevelEnabled(LogEntryType.Debug))
            {
                LogHelper.Instance.Log(String.Format("ControllerService.HomeAxis {0}", axis.ToString()), LogEntryType.Debug);
            }
            MotionResult result = this.CanMove();
            if (result != MotionResult.Success)
            {
                return result;
            }
            // Unlike MoveToTarget and MoveToVend, homing skips the IsInitializedInner check,
            // because homing is what brings the axes into an initialized state; the door and
            // controller checks still apply.
            if (ControllerMode.Emulated == ControllerConfiguration.Instance.Mode)
            {
                // NOTE -- this uses the controller emulator's expected home result.
                // Effectively, this is the stub/emulation.
                return axis == Axis.X ? ControllerEmulationState.Instance.ExpectedHomeXResult : ControllerEmulationState.Instance.ExpectedHomeYResult;
            }

            // NOTE -- because we cannot guarantee that a completion event
            // will be generated, we must reset current location and wait
            // for firmware/hardware to report a current location.
            ControllerService.Instance.ResetLocation();

            MotionResult retVal = HomeAxisInner(axis);

            // Log it.
            if (retVal != MotionResult.Success)
            {
                // The axis and status names are upper-cased, so for example Axis.X logs as HOMEX.
                LogHelper.Instance.Log(LogEntryType.Warning, "The HOME{0} failed with status {1}", axis.ToString().ToUpper(), retVal.ToString().ToUpper());
            }

            if (MotionResult.ArcusNotResponsive == retVal)
            {
                this.IncrementCommunicationErrorCtr();
            }

            return retVal;
        }

        /// <summary>
        /// Moves to vend mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public MotionResult MoveToVend(MoveMode mode)
        {
            // MoveToVend has no emulated branch, so in emulated mode it still resets the location
            // and calls MoveToVendInner.
            if (IsInitializedInner() == false)
            {
                return MotionResult.MotorNotHomed;
            }

            MotionResult result = this.CanMove();
            if (result != MotionResult.Success)
            {
                return result;
            }

            // NOTE -- because we cannot guarantee that a completion event
            // will be generated, we must reset current location and wait
            // for firmware/hardware to report a current location.
            ControllerService.Instance.ResetLocation();

            MotionResult retVal = MoveToVendInner(mode);

            if (MotionResult.ArcusNotResponsive == retVal)
            {
                this.IncrementCommunicationErrorCtr();
            }

            return retVal;
        }

        public bool GetCurrentLocation(Axis axis, ref MoveTarget target)
        {
            return GetCurrentLocationInner(axis, ref target);
        }

        public bool IsMotorErrored(Axis axis, out MotionResult status)
        {
            return IsMotorErroredInner(axis, out status);
        }

        /// <summary>
        /// Initializes the communication put this instance into
        /// a usable state.
        /// </summary>
        public void InitializeCommunication()
        {
            InitializeCommandInner();
        }

        /// <summary>
        /// Initializes the axes.
        /// </summary>
        public HomeAxesResult InitAxes(IFormattedLog log)
        {
            return this.InitAxesInner(log);
        }

        /// <summary>
        /// Returns the axes error status for a given axis.
        /// </summary>
        internal MotionResult ControllerErrorStatus(Axis axis)
        {
            // In emulated mode every axis is reported as error-free without asking the hardware.
            if (ControllerMode.Emulated == ControllerConfiguration.Instance.Mode)
            {
                return MotionResult.Success;
            }

            return ControllerErrorStatusInner(axis);
        }

        /// <summary>
        /// Writes a string to the log.
        /// </summary>
        internal void WriteToLog(string msg)
        {
            DateTime time = DateTime.Now;
            // The short date and time use the current culture and carry no seconds, so several
            // entries can share the same timestamp.
            string s = String.Format("{0} {1} {2}", time.ToShortDateString(), time.ToShortTimeString(), msg);
            LogFile.WriteLine(s);
        }
        #endregion Public Methods
        #region Protected Methods

        /// <summary>
        /// Checks the door sensors.
        /// </summary>
        protected MotionResult CheckDoorSensors()
        {
            DoorSensorResult result2 = DoorSensors.Instance.Query();
            // Any result other than Ok, including a disagreement between sensors, is
            // reported as DoorOpen; the actual sensor state appears only in the warning log.
            if (result2 == DoorSensorResult.Ok) // No problems... all sensors agreed.
            {
                return MotionResult.Success;
            }

            // Otherwise, return the sensor state.
            LogHelper.Instance.Log(String.Format("Door sensor query returned {0}", result2.ToString()), LogEntryType.Warning);
            return MotionResult.DoorOpen;
        }

        /// <summary>
        /// Indicates whether or not we can currently move (i.e. the door is closed).
        /// </summary>
        protected MotionResult CanMove()
        {
            // The door sensors are checked before the controller service, so an open door is
            // reported as DoorOpen even when the service would also refuse the move.
            MotionResult result1 = CheckDoorSensors();
            if (result1 != MotionResult.Success)
            {
                return result1;
            }

            // ControllerService.CanMove sets result1 through its out parameter, and that value is
            // returned whenever the move is refused.
            if (ControllerService.Instance.CanMove(out result1) == false)
            {
                return result1;
            }

            return MotionResult.Success;
        }

        #endregion Protected Methods
    }
}
