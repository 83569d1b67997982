/*
 * Drives the track open and close commands as a singleton and remembers the last state a command
 * confirmed. RetryableTrackCommand gives each command up to two five-second attempts and updates
 * State only when a reply arrives in time. After repeated timeouts it logs the picker inputs and
 * increments a timeout counter. The public Open, Close and Cycle return true on timeout, and
 * OpenIfClosed and CloseIfOpen skip the command when the remembered state already matches.
 */
using Brarito.HAL.Core;
using System;
using System.Threading;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// Represents ths half-track on the Picker board.
    /// </summary>
    public class Track
    {
        private enum TrackState
        {
            Closed = 0,
            Open = 1
        }

        private const int OpenBit = 3;
        private const int ClosedBit = 2;

        /// <summary>
        /// Starts as Closed, the enum's zero value, so CloseIfOpen sends nothing until an open has
        /// succeeded.
        /// </summary>
        private TrackState State { get; set; }

        public static Track Instance { get { return Brarito.HAL.Core.Singleton<Track>.Instance; } }
        
        public CoreResponse TestClose() { return RetryableTrackCommand(TrackState.Closed); }

        public CoreResponse TestOpen()
        {
            if(ControllerMode.Emulated != ControllerConfiguration.Instance.Mode)
                return RetryableTrackCommand(TrackState.Open);

            // TestClose has no such emulated branch and always sends the command.
            return CoreResponse.MakeEmulated(false);
        }

        public bool Close()
        {
            // Emulated mode reports false, meaning no timeout, without sending anything.
            return ControllerMode.Emulated != ControllerConfiguration.Instance.Mode &&
                RetryableTrackCommand(TrackState.Closed).TimedOut;
        }

        public bool Open()
        {
            return ControllerMode.Emulated != ControllerConfiguration.Instance.Mode &&
                RetryableTrackCommand(TrackState.Open).TimedOut;
        }

        public bool Cycle()
        {
            bool open = RetryableTrackCommand(TrackState.Open).TimedOut;
            // If opening timed out, the close is skipped by the short-circuit and true is
            // returned.
            return open || RetryableTrackCommand(TrackState.Closed).TimedOut;
        }

        public bool IsTrackOpen(bool read)
        {
            // With read false the cached state answers; with read true the board's OpenBit input
            // is queried instead.
            if (!read)
                return TrackState.Open == this.State;
            
            return ReadTrackState(OpenBit);
        }

        internal bool OpenIfClosed()
        {
            if(ControllerMode.Emulated == ControllerConfiguration.Instance.Mode)
                return ControllerEmulationState.Instance.ExpectedIsTrackOpenResult;

            return (TrackState.Open != State) && RetryableTrackCommand(TrackState.Open).TimedOut;
        }

        internal bool CloseIfOpen()
        {
            return ((TrackState.Closed != State) && (RetryableTrackCommand(TrackState.Closed).TimedOut));
        }

        #region Helpers

        private CoreResponse RetryableTrackCommand(TrackState state)
        {
            const int MaxTrackCommandRetryCount = 2;
            CoreResponse response = null;

            CommandType opCode = (state == TrackState.Open) ? 
                CommandType.TrackOpen :
                CommandType.TrackClose;

            for (int i = 0; i < MaxTrackCommandRetryCount; i++)
            {
                response = CoreController.ExecuteSingleWaitableCommand(opCode, 5000);

                // A communication error ends the loop at once, with no retry and no change to
                // State.
                if (response.CommunicationError)
                {
                    LogHelper.Instance.Log(LogEntryType.Error, "Communication error during track {0} operation.", state.ToString().ToUpper());
                    return response;
                }

                if (!response.TimedOut)
                {
                    State = state;
                    return response;
                }
            }

            // Reached only after both attempts timed out; response holds the last timed-out reply.
            LogHelper.Instance.Log(LogEntryType.Error, "Timeout error during track {0} operation.", state.ToString().ToUpper());
            PickerBoard.Instance.LogInputs(LogEntryType.Error);

            if (state == TrackState.Closed)
            {
                CounterManager.Instance.Increment("TrackCloseTimeout");
            }
            else if(TrackState.Open == state)
            {
                CounterManager.Instance.Increment("TrackOpenTimeout"); 
            }

            return response;
        }

        private bool ReadTrackState(int bit)
        {
            return PickerBoard.Instance.IsInputBlocked(bit);
        }

        private Track()
        {
        }

        #endregion
    }
}
