using Brarito.HAL.Core;
using System;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// Represents the operation of the QLM motion spur gear. 
    /// </summary>
    public sealed class QLM
    {
        public static QLM Instance { get { return Brarito.HAL.Core.Singleton<QLM>.Instance; } }

        public bool SetDoorLock(bool locked)
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
            {
                if (!locked)
                {
                    return ControllerEmulationState.Instance.ExpectedQlmUnLockResult;
                }

                return ControllerEmulationState.Instance.ExpectedQlmLockResult;
            }

            return true;
        }

        public QlmDoorStatus GetDoorStatus()
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                return ControllerEmulationState.Instance.ExpectedGetQlmDoorStatusResult;

            return QlmDoorStatus.Closed;
        }

        /// <summary>
        /// Performs a direct read on the QLM inputs and parses the result.
        /// </summary>
        /// <returns>A value indicating the state of the QLM mechanism.</returns>
        public QlmStatus GetStatus()
        {
            return StatusInner();
        }

        /// <summary>
        /// Indicates that the QLM action is engaging a Deck
        /// </summary>
        /// <param name="home">
        /// True if a homing sequence should pre-occur, false otherwise
        /// </param>
        /// <param name="log">
        /// A Brarito.HAL.Core.IFormattedLog instance
        /// </param>
        public QlmMotionResult Engage(bool home, IFormattedLog log)
        {
            // Outside Mode0 no motion is tried and Timeout is returned, so a caller cannot tell a
            // refused call from a real timeout.
            if (ControllerConfiguration.Instance.MerchandizingMode != MerchandisingModes.Mode0)
                return QlmMotionResult.Timeout;

            // STEP 1: Home the QLM

            if (true == home)
            {
                // A failed homing returns before the deck inventory is marked, so the inventory
                // stays as it was.
                MotionResult homeResult = ControllerService.Instance.HomeAxis(Axis.X, log);

                if (homeResult != MotionResult.Success)
                {
                    return QlmMotionResult.HomeXTimeout;
                }
            }

            // STEP 2: Invalidate the local deck tray inventory (if deck available)

            Deck deck = this.Deck;

            if (deck != null)
            {
                // The inventory is marked unknown before the motion runs, so it stays invalid even
                // when the engage later times out.
                deck.MarkInventory("UNKNOWN");
            }

            // STEP 3: Continue

            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
            {
                // Emulated mode returns here, after the homing and the inventory marking have
                // already run.
                return ControllerEmulationState.Instance.ExpectedEngageQlmResult;
            }

            // The controller is given up to 120000 ms, that is 2 minutes, to finish the engage.
            CoreResponse controllerResult = CoreController.ExecuteSingleWaitableCommand(CommandType.QlmEngage, 120000);

            if (controllerResult.TimedOut)
            {
                CounterManager.Instance.Increment("QlmEngageTimeout");
            }

            QlmMotionResult result = (controllerResult.TimedOut) ? QlmMotionResult.Timeout : QlmMotionResult.Success;
            LogResult(log, result, "ENGAGE");
            return result;
        }

        /// <summary>
        /// Indicate that th QLM is disengaging a Deck
        /// </summary>
        /// <param name="home">
        /// True if the QLM should home first, false otherwise
        /// </param>
        /// <param name="log">
        /// A Brarito.HAL.Core.IFormattedLog instance
        /// </param>
        /// <returns>A QlmMotionResult</returns>
        public QlmMotionResult Disengage(bool home, IFormattedLog log)
        {
            // The same Mode0 guard as Engage applies, with a Timeout result when the mode differs.
            if (ControllerConfiguration.Instance.MerchandizingMode != MerchandisingModes.Mode0)
                return QlmMotionResult.Timeout;

            // 1) Home the QLM, if required

            if (true == home)
            {
                MotionResult homeResult = ControllerService.Instance.HomeAxis(Axis.X, log);

                if (homeResult != MotionResult.Success)
                {
                    return QlmMotionResult.HomeXTimeout;
                }
            }

            // 2) Invalidate the Deck, if present

            Deck deck = this.Deck;
            
            if (deck != null)
            {
                deck.MarkInventory("UNKNOWN");
            }

            // 3) Continue

            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
            {
                return ControllerEmulationState.Instance.ExpectedDisengageQlmResult;
            }

            // The disengage also waits up to 120000 ms.
            CoreResponse controllerResult = CoreController.ExecuteSingleWaitableCommand(CommandType.QlmDisengage, 120000);

            if (controllerResult.TimedOut == true)
                CounterManager.Instance.Increment("QlmDisengageTimeout");

            QlmMotionResult result = (controllerResult.TimedOut) ? QlmMotionResult.Timeout : QlmMotionResult.Success;
            LogResult(log, result, "DISENGAGE");
            return result;
        }

        /// <summary>
        /// Disengage the QLM without performing any kind of position calibration.
        /// </summary>
        public void Drop()
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                return;

            if (ControllerConfiguration.Instance.MerchandizingMode != MerchandisingModes.Mode0)
                return;

            CoreController.ExecuteSingleControllerCommand(CommandType.QlmDisengage);
        }

        /// <summary>
        /// Engage the QLM without performing any kind of position calibration.
        /// </summary>
        public void Lift()
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                return;

            if (ControllerConfiguration.Instance.MerchandizingMode != MerchandisingModes.Mode0)
                return;

            CoreController.ExecuteSingleControllerCommand(CommandType.QlmEngage);
        }

        public bool HaltOperation()
        {
            if (ControllerMode.Emulated == ControllerConfiguration.Instance.Mode)
                return ControllerEmulationState.Instance.ExpectedQlmHaltResult;

            // Outside Mode0, true is returned, which callers read as a timeout.
            if (ControllerConfiguration.Instance.MerchandizingMode != MerchandisingModes.Mode0)
                return true;

            CoreResponse response = CoreController.ExecuteSingleControllerCommand(CommandType.QlmHalt);
            // True means the halt command timed out.
            return response.TimedOut;
        }

        /// <summary>
        /// Returns the QLM deck
        /// </summary>
        public Deck Deck
        {
            get
            {
                // Find returns the first QLM deck, or null when none exists; Engage and Disengage
                // check for that null.
                return DecksManager.Instance.Decks.Find(each => each.IsQlmDeck);
            }
        }

        internal bool ExtendForGet()
        {
            int extendTimeSeconds = ControllerConfiguration.Instance.QlmExtendTime;
            // The timed extend passes QlmExtendTime as seconds, while the waitable command below
            // passes the same value, converted to milliseconds, as its timeout.
            if (ControllerConfiguration.Instance.QlmTimedExtend)
            {
                Gripper.Instance.TimedExtend((extendTimeSeconds));
                return true;
            }

            CoreResponse response = CoreController.ExecuteSingleWaitableCommand(CommandType.GripperExtend, extendTimeSeconds * 1000);

            return !response.TimedOut;
        }

        #region Helpers

        private QlmStatus StatusInner()
        {
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                return ControllerEmulationState.Instance.ExpectedGetQlmStatusResult;

            CoreResponse response = AuxBoard.Instance.ReadInputs();

            if (response.CommunicationError == true)
            {
                LogHelper.Instance.Log(String.Format("QLM Status - Aux board not responsive: {0}", response.CommErrorDiagnostic), LogEntryType.Normal);
                return QlmStatus.AuxNotResponsive;
            }

            bool presentBlocked = AuxBoard.Instance.IsSensorBlocked(AuxSensor.QlmPresence, response);
            bool upBlocked = AuxBoard.Instance.IsSensorBlocked(AuxSensor.QlmUp, response);

            // Engaged requires both the presence and up sensors to be blocked; with presence clear
            // the QLM is Empty whatever the up sensor shows.
            if (upBlocked == true && presentBlocked == true)
                return QlmStatus.Engaged;

            if (presentBlocked == false)
                return QlmStatus.Empty;

            return QlmStatus.Disengaged;
        }

        private void LogResult(IFormattedLog log, QlmMotionResult result, string state)
        {
            string message = String.Format("QLM {0} returned status {1}.", state, result.ToString().ToUpper());
            log.WriteFormatted(message, (result == QlmMotionResult.Success) ? LogEntryType.Normal : LogEntryType.Error);

            // The aux inputs are also dumped on failure, to record the sensor state at the time.
            if (result != QlmMotionResult.Success)
                AuxBoard.Instance.LogInputs(LogEntryType.Error);
        }

        private QLM()
        {
        }

        #endregion

    }
}
