namespace Brarito.HAL.Controller.Framework
{
    using System;
    using System.Diagnostics;
    using Brarito.HAL.Core;
    using System.Globalization;

    /// <summary>
    /// Provides a management object for the gripper deck.
    /// </summary>
    public class Gripper
    {
        /// <summary>
        /// Provides the singleton instance for Gripper.
        /// </summary>
        public static Gripper Instance
        {
            // The instance is created and cached by Singleton<Gripper>, because the constructor is
            // private.
            get
            {
                return Singleton<Gripper>.Instance;
            }
        }
        /// <summary>
        /// Only for tests
        /// </summary>
        public CoreResponse TestFinger(GripperFingerState state)
        {
            return SetFingerInner(state);
        }
        /// <summary>
        /// Only for tests
        /// </summary>
        public CoreResponse TestRetract()
        {
            return RetractInner();
        }
        /// <summary>
        /// Only for tests
        /// </summary>
        public CoreResponse TestExtend()
        {
            // The null timeout means GripperArmExtendRetractTimeout is used, or QlmExtendTime on a
            // QLM deck.
            CoreResponse response = ExtendToSensorInner(null);
            // A timed-out extend is retracted here so a test never leaves the arm out.
            if (response.TimedOut)
            {
                RetractInner();
            }
            return response;
        }
        /// <summary>
        /// Extends the gripper arm for a pre-defined amount of time, or the amount of time
        /// that is specified.
        /// </summary>
        /// <param name="timeout">The timeout in milliseconds.</param>
        public void TimedExtend(int? timeout)
        {
            // A null timeout falls back to the configured PushTime, in milliseconds.
            TimedExtendInner((!timeout.HasValue) ? ControllerConfiguration.Instance.PushTime : timeout.Value);
        }
        /// <summary>
        /// Extends the gripper arm until the extend sensor is tripped.
        /// </summary>
        /// <returns>True if the operation timed out.</returns>
        public bool ExtendArmToSensor()
        {
            // In emulated mode no command is sent and the configured expected result is returned
            // as the timeout flag.
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
            {
                return ControllerEmulationState.Instance.ExpectedSetGripperArmResult;
            }
            return ExtendToSensorInner(null).TimedOut;
        }
        /// <summary>
        /// Extends the gripper arm towards the extend sensor for the specified time period. This is only used during the put flow.
        /// </summary>
        /// <param name="timeout">Millisecond to have the pusher engaged</param>
        /// <returns>True if the operation timed out.</returns>
        public bool PushToSensor(int timeout)
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
            {
                return ControllerEmulationState.Instance.ExpectedSetGripperArmResult;
            }
            // This sends a single extend with no retry and no forward-sensor check, unlike
            // ExtendArmToSensor.
            return PushToSensorInner(timeout).TimedOut;
        }
        /// <summary>
        /// Retracts the gripper arm.
        /// </summary>
        /// <returns>True if the operation timed out.</returns>
        public bool RetractArm()
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
            {
                return ControllerEmulationState.Instance.ExpectedSetGripperArmResult;
            }
            return RetractInner().TimedOut;
        }
        /// <summary>
        /// Sets the finger of the gripper.
        /// </summary>
        /// <param name="state">Finger state to set.</param>
        /// <returns>True if the operation timed out.</returns>
        public bool SetFinger(GripperFingerState state)
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
            {
                // Emulated mode always reports success for finger moves.
                return false;
            }
            return SetFingerInner(state).TimedOut;
        }
        /// <summary>
        /// Performs a sequence of moves to test for obstructions in the storage
        /// slot directly in front of the gripper. The purpose is to check for some type
        /// of obstruction that might prevent a successful get/put. 
        /// </summary>
        /// <returns>True for no obstruction and success.</returns>
        public bool ClearFront()
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
            {
                return true;
            }
            // -------
            // CLOSE --> EXTEND() --> spring back --> RENT
            // -------
            // set fingers open
            if (SetFingerInner(GripperFingerState.Open).TimedOut)
            {
                return false;
            }
            // retract the arm
            if (RetractInner().TimedOut)
            {
                // let's try to bring the fingers back and then see if the retract works
                SetFingerInner(GripperFingerState.Rent);
                if (RetractInner().TimedOut)
                {
                    return false;
                }
            }
            // close fingers, extend, and let it relax
            if (SetFingerInner(GripperFingerState.Closed).TimedOut)
            {
                return false;
            }
            // The first extend uses closed fingers so the gripper can push whatever sits in front
            // of it. Then it relaxes to rent before the second pass.
            if (ControllerConfiguration.Instance.GripperToSensorOnPut)
            {
                PushToSensorInner(ControllerConfiguration.Instance.PushTime);
            }
            else
            {
                TimedExtendInner(ControllerConfiguration.Instance.PushTime);
            }
            // rent
            if (SetFingerInner(GripperFingerState.Rent).TimedOut)
            {
                return false;
            }

            // -------
            // RETRACT --> CLOSE --> extend (we're in the slot now) --> RETRACT --> RENT
            // -------
            // retract
            if (RetractInner().TimedOut)
            {
                return false;
            }
            // close it
            if (SetFingerInner(GripperFingerState.Closed).TimedOut)
            {
                return false;
            }
            // do the second extend
            if (ControllerConfiguration.Instance.GripperToSensorOnPut)
            {
                PushToSensorInner(ControllerConfiguration.Instance.PushTime);
            }
            else
            {
                TimedExtendInner(ControllerConfiguration.Instance.PushTime);
            }
            // retract
            if (RetractInner().TimedOut)
            {
                return false;
            }
            // rent
            if (SetFingerInner(GripperFingerState.Rent).TimedOut)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Provides the main functionality for the gripper peek test.
        /// The function controls the gripper fingers, and the gripper
        /// arm to execute peek processing to be used in the get flow.
        /// </summary>
        /// <returns>An instance of <see cref="LocationTestResult" /> class describing the result.</returns>
        public LocationTestResult Peek()
        {
            LogHelper.Instance.Log(">> ControllerService.GripperPeek", LogEntryType.Info);
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
            {
                var ret = new LocationTestResult()
                {
                    PeekResult = ControllerEmulationState.Instance.ExpectedGripperPeekResult
                };
                return ret;
            }
            // Returns Empty or Full only when Error is Success; on any error PeekResult is left at
            // its default.
            return PeekInner();
        }
        /// <summary>
        /// Wrapper to perform a push when used as a face pusher.
        /// </summary>
        /// <returns></returns>
        public GripperErrorModes PushInDisk()
        {
            return PushIntoSlot();
        }
        /// <summary>
        /// Different configurations of extend/retract.
        /// </summary>
        internal GripperErrorModes PushWithArm(int timeout)
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
            {
                return GripperErrorModes.Success;
            }

            if (SetFingerInner(GripperFingerState.Closed).TimedOut)
            {
                return GripperErrorModes.GripperFingerMovementFailure;
            }
            if (ControllerConfiguration.Instance.GripperToSensorOnPut)
            {
                PushToSensorInner(timeout);
            }
            else
            {
                TimedExtendInner(timeout);
            }
            if (SetFingerInner(GripperFingerState.Rent).TimedOut)
            {
                return GripperErrorModes.GripperFingerMovementFailure;
            }
            if (RetractInner().TimedOut)
            {
                return GripperErrorModes.GripperArmMovementFailure;
            }
            return GripperErrorModes.Success;
        }
        /// <summary>
        /// Pushes the disk into the slot with a roll-in push, a full push and an optional additional push.
        /// </summary>
        /// <returns></returns>
        internal GripperErrorModes PushIntoSlot()
        {
            // The roll-in push runs first and the full push second. Either failure stops the
            // sequence and is returned as is.
            var error = PushWithArm(ControllerConfiguration.Instance.RollInExtendTime);
            if (error != GripperErrorModes.Success)
            {
                return error;
            }
            error = PushWithArm(ControllerConfiguration.Instance.PushTime);
            if (error != GripperErrorModes.Success)
            {
                return error;
            }
            if (ControllerConfiguration.Instance.AdditionalPutPush)
            {
                // The result of the optional third push is ignored, so it can never turn a
                // successful put into a failure.
                PushWithArm(ControllerConfiguration.Instance.PushTime);
            }
            return GripperErrorModes.Success;
        }
        /// <summary>
        /// Repeats grab-and-pull `pulls` times, then always ends with the fingers at rent. With
        /// pulls of zero or less, only the rent move runs.
        /// </summary>
        internal PickerHardwareError PullFromLocation(int pulls)
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
            {
                return PickerHardwareError.Success;
            }
            // Wide slots grip with open fingers and other slots with rent. So a timeout here maps
            // to GripperOpenTimeout or GripperRentTimeout.
            GripperFingerState num = ComputeFingerStateForGet();
            for (int i = 0; i < pulls; i++)
            {
                if (SetFingerInner(num).TimedOut)
                {
                    if (num != GripperFingerState.Open)
                    {
                        return PickerHardwareError.GripperRentTimeout;
                    }
                    return PickerHardwareError.GripperOpenTimeout;
                }
                // On a QLM deck the QLM does the extend, and no timeout from it is checked here.
                if (ControllerService.Instance.Location.IsQlmDeck)
                {
                    var qlm = QLM.Instance;
                    qlm.ExtendForGet();
                }
                else if (ExtendToSensorInner(null).TimedOut)
                {
                    // After one extend timeout the arm is reset and tried once more. A second
                    // timeout retracts the arm before returning, so it is not left extended.
                    ResetForSecondExtend();
                    if (ExtendToSensorInner(null).TimedOut)
                    {
                        RetractInner();
                        return PickerHardwareError.GripperExtendTimeout;
                    }
                }
                if (SetFingerInner(GripperFingerState.Closed).TimedOut)
                {
                    return PickerHardwareError.GripperCloseTimeout;
                }
                if (RetractInner().TimedOut)
                {
                    return PickerHardwareError.GripperRetractTimeout;
                }
            }
            if (SetFingerInner(GripperFingerState.Rent).TimedOut)
            {
                return PickerHardwareError.GripperRentTimeout;
            }
            return PickerHardwareError.Success;
        }
        internal PickerHardwareError SettleDiskInSlot()
        {
            try
            {
                // Sequence: open, extend, close, open, retract. The close and reopen squeeze the
                // disc square in a wide slot before a peek.
                if (SetFingerInner(GripperFingerState.Open).TimedOut)
                {
                    return PickerHardwareError.GripperOpenTimeout;
                }
                if (ExtendToSensorInner(null).TimedOut)
                {
                    ResetForSecondExtend();
                    if (ExtendToSensorInner(null).TimedOut)
                    {
                        RetractInner();
                        return PickerHardwareError.GripperExtendTimeout;
                    }
                }
                if (SetFingerInner(GripperFingerState.Closed).TimedOut)
                {
                    return PickerHardwareError.GripperCloseTimeout;
                }
                if (SetFingerInner(GripperFingerState.Open).TimedOut)
                {
                    return PickerHardwareError.GripperOpenTimeout;
                }
                if (RetractInner().TimedOut)
                {
                    return PickerHardwareError.GripperRetractTimeout;
                }
                return PickerHardwareError.Success;
            }
            finally
            {
                // This always runs, even on success or when an exception is thrown. It leaves the
                // fingers open and the arm retracted, and its own results are ignored, so the
                // returned error is unchanged.
                SetFingerInner(GripperFingerState.Open);
                RetractInner();
            }
        }
        internal GripperFingerState GetFingerState()
        {
            // Bits are tested in priority order: closed (4) wins over rent (6), which wins over
            // open (5). With none set the state is Unknown.
            CoreResponse coreResponse = CoreController.ExecuteSingleControllerCommand(CommandType.SensorBarRead);
            if (coreResponse.IsBitSet(4))
            {
                return GripperFingerState.Closed;
            }
            if (coreResponse.IsBitSet(6))
            {
                return GripperFingerState.Rent;
            }
            if (coreResponse.IsBitSet(5))
            {
                return GripperFingerState.Open;
            }
            return GripperFingerState.Unknown;
        }
        /// <summary>
        /// Returns true when the picker may move. The result stays Success when false comes from an
        /// empty input read.
        /// </summary>
        internal bool CheckForMove(out MotionResult result)
        {
            result = MotionResult.Success;
            // Index 0 is the extend sensor and index 1 is the retract sensor, as read in
            // ExtendToSensorInner and RetractInner.
            string[] array = PickerBoard.Instance.ReadInputs();
            if (array.Length == 0)
            {
                return false;
            }
            // With the retract sensor not tripped, the arm is brought in before a move. SetFinger
            // and RetractArm return true on timeout, so true here means failure.
            if (array[1] == "0")
            {
                if (ControllerConfiguration.Instance.GripperRentOnMove && array[6] == "0" && SetFinger(GripperFingerState.Rent))
                {
                    LogHelper.Instance.Log("MOVE: could not set the gripper fingers to rent.", LogEntryType.Error);
                    result = MotionResult.GripperRentTimeout;
                    return false;
                }
                if (RetractArm())
                {
                    LogHelper.Instance.Log("MOVE: could not retract the gripper arm.", LogEntryType.Error);
                    result = MotionResult.GripperNotRetracted;
                    return false;
                }
            }
            if (!ControllerConfiguration.Instance.CheckGripperArmSensorsOnMove)
            {
                return true;
            }
            // Both arm sensors tripped at once cannot be a real position, so the move is refused
            // as a sensor error.
            if (array[0] == "1" && array[1] == "1")
            {
                LogHelper.Instance.Log("MOVE: can't move because extend/retract both triggered.", LogEntryType.Error);
                PickerBoard.Instance.LogInputs(LogEntryType.Error);
                result = MotionResult.SensorError;
                return false;
            }
            return true;
        }
        internal void TimedExtendInner(int timeout)
        {
            try
            {
                if (LogHelper.Instance.IsLevelEnabled(LogEntryType.Debug))
                {
                    LogHelper.Instance.Log($"ExtendGripperArmForTime {timeout} ms", LogEntryType.Debug);
                }
                // The halt in finally stops the arm even if the wait throws. With timeout 1500 the
                // arm drives forward for about 1.5 s, then stops.
                CoreController.ExecuteSingleControllerCommand(CommandType.ExtendGripperArmForTime);
                PerfFunctions.Wait(timeout);
            }
            finally
            {
                CoreController.ExecuteSingleControllerCommand(CommandType.GripperExtendHalt);
            }
        }
        private LocationTestResult PeekInner()
        {
            LocationTestResult locationTestResult = new LocationTestResult();
            // Wide slots first settle the disc; its error is returned with no peek result.
            if (ControllerService.Instance.Location.IsWideSlot)
            {
                PickerHardwareError pickerHardwareError = SettleDiskInSlot();
                if (pickerHardwareError != 0)
                {
                    locationTestResult.Error = pickerHardwareError;
                    return locationTestResult;
                }
            }
            bool timedOut = SetFingerInner(GripperFingerState.Closed).TimedOut;
            if (timedOut)
            {
                locationTestResult.Error = PickerHardwareError.GripperCloseTimeout;
                return locationTestResult;
            }
            // A QLM deck replaces TestExtendTime with QlmExtendTime. A timed-out extend means
            // nothing stopped the arm, so the slot is Empty. Reaching the sensor counts as Full.
            // The retract below runs whatever the extend returned.
            bool timedOut2 = ExtendToSensorInner(ControllerConfiguration.Instance.TestExtendTime).TimedOut;
            if (RetractInner().TimedOut)
            {
                locationTestResult.Error = PickerHardwareError.GripperRetractTimeout;
                return locationTestResult;
            }
            if (SetFingerInner(GripperFingerState.Rent).TimedOut)
            {
                locationTestResult.Error = PickerHardwareError.GripperRentTimeout;
                return locationTestResult;
            }
            locationTestResult.Error = PickerHardwareError.Success;
            locationTestResult.PeekResult = (timedOut2 ? GripperPeekResult.Empty : GripperPeekResult.Full);
            return locationTestResult;
        }
        private CoreResponse SetFingerInner(GripperFingerState state)
        {
            // Any state other than Closed, Rent or Open sends the close command.
            CommandType c = CommandType.GripperClose;
            switch (state)
            {
                case GripperFingerState.Closed:
                    c = CommandType.GripperClose;
                    break;
                case GripperFingerState.Rent:
                    c = CommandType.GripperRent;
                    break;
                case GripperFingerState.Open:
                    c = CommandType.GripperOpen;
                    break;
            }
            CoreResponse coreResponse = null;
            // Up to two tries of 5000 ms each, so a finger move can block about 10 s. A
            // communication error returns at once with no retry and no counter.
            for (int i = 0; i < 2; i++)
            {
                coreResponse = CoreController.ExecuteSingleWaitableCommand(c, 5000);
                if (coreResponse.CommunicationError)
                {
                    LogHelper.Instance.Log("Communication error during finger operation", LogEntryType.Error);
                    return coreResponse;
                }
                if (!coreResponse.TimedOut)
                {
                    return coreResponse;
                }
            }
            LogHelper.Instance.Log($"RetryableFingerFunction {state.ToString().ToUpper()} timed out, even after {2} tries.", LogEntryType.Error);
            PickerBoard.Instance.LogInputs(LogEntryType.Error);
            // Unknown and every other state not closed or open are counted as a rent timeout.
            if (state == GripperFingerState.Closed)
            {
                CounterManager.Instance.Increment("FingerCloseTimeout");
            }
            else if (state == GripperFingerState.Open)
            {
                CounterManager.Instance.Increment("FingerOpenTimeout");
            }
            else
            {
                CounterManager.Instance.Increment("FingerRentTimeout");
            }
            return coreResponse;
        }
        private CoreResponse PushToSensorInner(int timeout)
        {
            // A single try with the caller's timeout. Communication errors are logged only at
            // Debug level and returned unchanged.
            CoreResponse coreResponse = CoreController.ExecuteSingleWaitableCommand(CommandType.GripperExtend, timeout);
            if (coreResponse.CommunicationError)
            {
                LogHelper.Instance.Log("Communication error for gripper extend.", LogEntryType.Debug);
            }
            return coreResponse;
        }
        /// <summary>
        /// Provides the inner workings to execute an extend operation.  If the gripper
        /// reported a timeout but the forward sensor shows it was reached, the timeout is cleared.
        /// </summary>
        /// <returns>An instance of <see cref="CoreResponse" />.</returns>
        private CoreResponse ExtendToSensorInner(int? to)
        {
            var location = ControllerService.Instance.Location;
            if (!to.HasValue)
            {
                to = ControllerConfiguration.Instance.GripperArmExtendRetractTimeout;
            }
            // On a QLM deck QlmExtendTime overrides any timeout passed in, including the peek's
            // TestExtendTime.
            if (ControllerService.Instance.Location.IsQlmDeck)
            {
                to = ControllerConfiguration.Instance.QlmExtendTime;
            }
            CoreResponse coreResponse = CoreController.ExecuteSingleWaitableCommand(CommandType.GripperExtend, to.Value);
            if (coreResponse.TimedOut)
            {
                // A communication error is returned before the sensor read, so it is never turned
                // into success.
                if (coreResponse.CommunicationError)
                {
                    LogHelper.Instance.Log("Communication error during gripper extend.", LogEntryType.Error);
                    return coreResponse;
                }
                string[] array = PickerBoard.Instance.ReadInputs();
                if (array.Length > 0 && array[0] == "1")
                {
                    LogHelper.Instance.Log("GripperExtend status returned timeout; however, picker sensors read shows the forward sensor reached.", LogEntryType.Info);
                    // The forward sensor proves the arm arrived, so the timeout is cleared and
                    // neither the log nor the counter records a failure.
                    coreResponse.TimedOut = false;
                    return coreResponse;
                }
                LogHelper.Instance.Log("SetGripperArm( Extend ) timed out.", LogEntryType.Error);
                PickerBoard.Instance.LogInputs(LogEntryType.Error);
                CounterManager.Instance.Increment("GripperExtendTimeout");
            }
            return coreResponse;
        }
        /// <summary>
        /// Computes the finger state used for a get: open for wide slots, otherwise rent.
        /// </summary>
        private GripperFingerState ComputeFingerStateForGet()
        {
            if (!ControllerService.Instance.Location.IsWideSlot)
            {
                return GripperFingerState.Rent;
            }
            return GripperFingerState.Open;
        }
        private void ResetForSecondExtend()
        {
            RetractInner();
            SetFingerInner(GripperFingerState.Closed);
            // Ends with the same finger state the get uses, so the retried extend starts from the
            // expected grip. Results of these moves are ignored.
            GripperFingerState gripperFingerState = ComputeFingerStateForGet();
            LogHelper.Instance.Log(string.Format(CultureInfo.InvariantCulture, "Timeout for GripperArmExtend; attempt to set fingers to {0}", gripperFingerState.ToString()), LogEntryType.Info);
            SetFingerInner(gripperFingerState);
        }
        /// <summary>
        /// Provides the inner workings to execute a retract operation with
        /// retries on timeout.  If the retract still timed out but the retract
        /// sensor is tripped, the response is returned without counting a failure.
        /// </summary>
        /// <returns>An instance of <see cref="CoreResponse" />.</returns>
        private CoreResponse RetractInner()
        {
            CoreResponse coreResponse = null;
            int num = ControllerConfiguration.Instance.GripperArmExtendRetractTimeout;
            // Two tries, each bounded by GripperArmExtendRetractTimeout; a communication error
            // returns at once without retrying.
            for (int i = 0; i < 2; i++)
            {
                coreResponse = CoreController.ExecuteSingleWaitableCommand(CommandType.GripperRetract, num);
                if (coreResponse.CommunicationError)
                {
                    LogHelper.Instance.Log("Communication error during gripper retract.", LogEntryType.Error);
                    return coreResponse;
                }
                if (!coreResponse.TimedOut)
                {
                    return coreResponse;
                }
            }
            string[] array = PickerBoard.Instance.ReadInputs();
            // When the retract sensor is tripped, the error log and counter are skipped. The
            // timeout is cleared, since the sensor proves the arm is retracted.
            if (array.Length > 0 && array[1] == "1")
            {
                LogHelper.Instance.Log("GripperRetract status returned timeout; however, picker sensors read shows the sensor tripped.", LogEntryType.Info);
                coreResponse.TimedOut = false;
                return coreResponse;
            }
            LogHelper.Instance.Log($"SetGripperArm( RETRACT ) timed out after {2} retries.", LogEntryType.Error);
            PickerBoard.Instance.LogInputs(LogEntryType.Error);
            CounterManager.Instance.Increment("GripperRetractTimeout");
            return coreResponse;
        }

        /// <summary>
        /// Default ctor is private.
        /// </summary>
        private Gripper()
        {
        }

        private const int OpTries = 2;
    }
}
