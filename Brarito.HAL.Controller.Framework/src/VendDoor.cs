using System;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
	/// <summary>
	/// Controls the movement of the vend door.
	/// </summary>
	public class VendDoor
	{
    public static VendDoor Instance
    {
      get
      {
        return Singleton<VendDoor>.Instance;
      }
    }

	  /// <summary>
	  /// For interfacing with Diagnostics Client.
	  /// </summary>
    public CoreResponse TestRent()
    {
      return RetryableVendDoorCommand(VendDoorState.Rent, true);
    }

	  /// <summary>
	  /// For interfacing with Diagnostics Client.
	  /// </summary>
    public CoreResponse TestClose()
    {
      return RetryableVendDoorCommand(VendDoorState.Closed, true);
    }
    
	  /// <summary>
	  /// For interfacing with Diagnostics Client.
	  /// </summary>
    public CoreResponse TestOpen()
    {
      return new CoreResponse {CommunicationError = true};
    }

		/// <summary>
		/// Returns if the door is closed.
		/// </summary>
		/// <returns>True if the door is closed.</returns>
		public bool IsClosed()
		{
		  // In emulated mode no hardware is read; the emulation state supplies the answer.
		  if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
		  {
		    return ControllerEmulationState.Instance.ExpectedIsVendDoorClosedResult;
		  }

			return VendDoorIsInState(VendDoorState.Closed);
		}

		/// <summary>
		/// Closes the vend door.
		/// </summary>
		public bool Close()
		{
			return SetVendDoorInner(VendDoorState.Closed, true);
		}

		/// <summary>
		/// Does not move the door; always returns true.
		/// </summary>
    public bool Open()
    {
      return true;
    }

		/// <summary>
		/// Sets the vend door to its rent state.
		/// </summary>
		public bool Rent()
		{
			return SetVendDoorInner(VendDoorState.Rent, false);
		}

		/// <summary>
		/// Determines if the vend door is in the given state.
		/// </summary>
		/// <param name="state">State of the vend door.</param>
		/// <returns>True if the vend door is in the given state.</returns>
		internal bool VendDoorIsInState(VendDoorState state)
		{
			// States not listed leave -1, so the bit test runs on an index that names no sensor.
			var sensor = -1;
			switch (state)
			{
				case VendDoorState.Closed:
					{
						sensor = 2;
						break;
					}
				case VendDoorState.Open:
					{
						sensor = 3;
						break;
					}
				case VendDoorState.Rent:
					{
						sensor = 4;
						break;
					}
			}

			var results = CoreController.ExecuteSingleControllerCommand(CommandType.AuxSensorsRead);
			if (results.CommunicationError)
			{
				LogHelper.Instance.Log("Read AUX sensors failed.", LogEntryType.Error);
				return false;
			}

			// Closed, open and rent map to aux sensor bits 2, 3 and 4.
			return results.IsBitSet(sensor);
		}

		/// <summary>
		/// Sets the state of the vend door, if necessary.
		/// </summary>
		/// <param name="state">State to set the vend door.</param>
		/// <param name="retry">Used for filtering out setting after init.</param>
		/// <returns>True if the door was not in the state and the command timed out.</returns>
		private bool SetVendDoorInner(VendDoorState state, bool retry)
		{
      if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
      {
        return ControllerEmulationState.Instance.ExpectedSetVendDoorResult; // done.
      }

		  // Returns false when the door is already in the requested state, so a caller reads true
		  // only as "a move was needed and it timed out"; a communication error also yields false.
		  return !VendDoorIsInState(state) && RetryableVendDoorCommand(state, retry).TimedOut;
		}

		/// <summary>
    /// This method will move the vend door and, for close, ensure that it has reached the closed sensor with a given number of retries.
    /// </summary>
    /// <param name="retry">True if we should try the command twice.  This is to be false during initialization, since we don't know the state of the vend door and can't always move it.</param>
    /// <returns>The response of the last command.</returns>
    private CoreResponse RetryableVendDoorCommand(VendDoorState state, bool retry)
    {
      CommandType doorCommand = CommandType.VendDoorClose;
      // Rent keeps the open variant of the unknown command, since its case does not set it.
      CommandType unknownCommand = CommandType.UnknownVendDoorOpenCommand;
      switch (state)
      {
        case VendDoorState.Open:
          doorCommand = CommandType.VendDoorOpen;
          unknownCommand = CommandType.UnknownVendDoorOpenCommand;
          break;
        case VendDoorState.Rent:
          doorCommand = CommandType.VendDoorRent;
          break;
        case VendDoorState.Closed:
          doorCommand = CommandType.VendDoorClose;
          unknownCommand = CommandType.UnknownVendDoorCloseCommand;
          break;
      }

      // Without retry a single attempt is made, so an unmoveable door during initialization costs
      // one timeout rather than two.
      int maxTries = (retry) ? 2 : 1;
      CoreResponse response = null;
      for (int i = 0; i < maxTries; i++)
      {
        // Each attempt waits up to 5500 ms for the controller to report completion.
        response = CoreController.ExecuteSingleWaitableCommand(doorCommand, 5500);
        if (response.CommunicationError)
        {
          string error = string.Format("Communication error during vend door {0}", state.ToString().ToUpper());
          LogHelper.Instance.Log(error, LogEntryType.Error);
          return response;
        }

        if (response.TimedOut)
        {
          // After a close timeout the motor is stopped with the close variant and kill commands
          // before the next attempt, with short waits between them.
          if (state == VendDoorState.Closed)
          {
            // This bypasses the emulated check, intentionally.
            PerfFunctions.Wait(70);
            CoreController.ExecuteSingleControllerCommand(CommandType.UnknownVendDoorCloseCommand);
            PerfFunctions.Wait(70);
            CoreController.ExecuteSingleControllerCommand(CommandType.VendDoorKillCommand);
            PerfFunctions.Wait(50);
          }
          continue; // continue if timed out.
        }
        
        // only close has a check like this.
        if (state != VendDoorState.Closed)
        {
          return response; // no checks for OTHER low level commands.
        }

        if (VendDoorIsInState(state))
        {
          return response; // already good.
        }

        // If the closed sensor is not lit, a nudge toward it counts as success; if that fails too,
        // the loop tries again or falls through to the timeout log.
        if(MoveToVendSensor(state, doorCommand, unknownCommand))
        {
          return response;
        }
      }

      // Reached when every attempt timed out or close never reached its sensor; the returned
      // response is the last one, which may not have TimedOut set.
      string log = string.Format("SetVendDoor {0} timed out after {1} tries.", state.ToString(), maxTries);
      LogHelper.Instance.Log(log, LogEntryType.Error);
      AuxBoard.Instance.LogInputs(LogEntryType.Error);

      if (state == VendDoorState.Closed)
      {
        // Only close and rent timeouts are counted; open has no counter.
        CounterManager.Instance.Increment("VendDoorCloseTimeout");
      }
      else if (state == VendDoorState.Rent)
      {
        CounterManager.Instance.Increment("VendDoorRentTimeout");
      }

      return response;
    }

	  private bool MoveToVendSensor(VendDoorState state, CommandType doorCommand, CommandType unknownCommand)
    {
      // When this option is off, the door is assumed to be at its sensor and nothing moves.
      if (!ControllerConfiguration.Instance.MoveVendDoorToAuxSensor)
      {
        return true;
      }

      // No need to ensure that you are at the Rent sensor.
      if(state == VendDoorState.Rent)
      {
        return true;
      }

      // Stop the motor, then drive the door again with a 5000 ms wait, up to a total of about 400
      // ms of spin waits around it.
      PerfFunctions.SpinWait(200);
      CoreController.ExecuteSingleControllerCommand(unknownCommand);
      PerfFunctions.SpinWait(100);
      CoreController.ExecuteSingleControllerCommand(CommandType.VendDoorKillCommand);
      PerfFunctions.SpinWait(100);

      CoreResponse response = CoreController.ExecuteSingleWaitableCommand(doorCommand, 5000);
      if(response.CommunicationError)
      {
        return false;
      }

      PerfFunctions.SpinWait(100);
      return !response.TimedOut;
    }

    private VendDoor()
    {
    }
	}
}
