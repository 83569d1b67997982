using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Controller component allowing access to the picker sensor bar.
  /// This is a 6-bit field, with different combinations of present/not
  /// indicating how many pieces the picker is carrying.
  /// </summary>
  internal class PickerSensorBar
  {
    internal static PickerSensorBar Instance
    {
      get
      {
        return Singleton<PickerSensorBar>.Instance;
      }
    }

    /// <summary>
    /// Performs a full read on the picker sensors.
    /// The sensor bar is turned off before this method exits.
    /// </summary>
    internal CoreResponse Read()
    {
      try
      {
        // If turning the bar on fails, that response is returned without a read; the finally block
        // still sends the off command.
        CoreResponse r = CoreController.ExecuteSingleControllerCommand(CommandType.SensorBarOn);
        if(r.CommunicationError)
        {
          return r;
        }
        
        PerfFunctions.SpinWait(10);
        CoreResponse result = CoreController.ExecuteSingleControllerCommand(CommandType.SensorBarRead);
        PerfFunctions.SpinWait(10);
        return result;
      }
      finally
      {
        CoreController.ExecuteSingleControllerCommand(CommandType.SensorBarOff);
      }
    }

    /// <summary>
    /// Powers on the sensor bar.
    /// </summary>
    internal CoreResponse TurnOn()
    {
      return CoreController.ExecuteSingleControllerCommand(CommandType.SensorBarOn);
    }

    /// <summary>
    /// Turns off the sensor bar.
    /// </summary>
    internal CoreResponse TurnOff()
    {
      return CoreController.ExecuteSingleControllerCommand(CommandType.SensorBarOff);
    }

    /// <summary>
    /// This method reads the sensor bar's presence / blocked state
    /// and turns off the bar before it returns.
    /// </summary>
    internal PickerSensorReadResult ReadSensors()
    {
      var retVal = new PickerSensorReadResult { ReadError = false };
      retVal.Sensors = new bool[m_pickerSensorBits.Length];

      int index = 0;
      CoreResponse response = Read();
      if (response.CommunicationError)
      {
        retVal.ReadError = true;
        // A failed read reports every sensor blocked, so callers waiting for clear keep waiting
        // instead of treating the picker as empty.
        for(int i = 0; i < m_pickerSensorBits.Length; ++i)
        {
          retVal.Sensors[i] = true;
        }
        return retVal;
      }

      foreach (int i in m_pickerSensorBits)
      {
        retVal.Sensors[index++] = response.IsBitSet(i);
      }
      return retVal;
    }

    internal bool[] ReadAsFlags()
    {
      if( ControllerMode.Emulated == ControllerConfiguration.Instance.Mode )
      {
        bool[] flags = new bool[6];
        if( ControllerEmulationState.Instance.ExpectedIsPickerFullResult.Next() )
        {
          // Emulated full picker sets sensors 2–4, the middle of the six flags.
          flags[2] = flags[3] = flags[4] = true;
        }
        return flags;
      }
      else
      {
        return ReadSensors().Sensors;
      }
    }

    internal bool WaitSensor(PickerSensor lowSensor, bool state, int timeout)
    {
      if(ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
      {
        return
          ControllerEmulationState.Instance.ExpectedWaitForPickerSensorsToBlockResult;
      }

      // PickerSensor values are one-based; sensor 1 is index 0.
      int lowindex = (int)lowSensor - 1;

      using (var eot = new ExecutionTimer())
      {
        do
        {
          PerfFunctions.SpinWait(20);
          PickerSensorReadResult result = ReadSensors();

          // If read error, treat as timeout, to avoid infinite looping.
          if (result.ReadError)
          {
            LogHelper.Instance.Log("WaittoClear: sensor read timed out.", LogEntryType.Error);
            // Returns true, the same as a timeout, so a read error ends the wait.
            return true;
          }

          // End the wait, this is what we are looking to happen.
          if (result.Sensors[lowindex] == state)
          {
            return false;
          }
          // Keep going until timeout
        } while (eot.ElapsedMilliseconds <= timeout);

      }

      // Only reached on timeout; reaching the state and a read error both return early.
      return true;
    }

    /// <summary>
    /// This method waits for a sensor bar blocked/unblocked state.
    /// </summary>
    /// <param name="lowSensor">Lower sensor ID.</param>
    /// <param name="highSensor">Higher sensor ID.</param>
    internal bool WaitToClear(PickerSensor lowSensor, PickerSensor highSensor, int timeout)
    {
      if(ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
      {
        return
          ControllerEmulationState.Instance.ExpectedWaitForPickerSensorsToBlockResult;
      }

      int lowindex = (int) lowSensor - 1;
      int highindex = (int) highSensor - 1;

      // The range is inclusive in both directions; swapping lets the sensors be given in either
      // order.
      if (highSensor < lowSensor)
      {
        int tmp = lowindex;
        lowindex = highindex;
        highindex = tmp;
      }

      using (var et = new ExecutionTimer())
      {
        do
        {
          PerfFunctions.SpinWait(50);
          PickerSensorReadResult result = ReadSensors();

          // If read error, treat as timeout, to avoid infinite looping.
          if (result.ReadError)
          {
            LogHelper.Instance.Log("WaittoClear: sensor read timed out.", LogEntryType.Error);
            return true;
          }

          int active = 0;

          // count the active sensors.
          for (int i = lowindex; i <= highindex; i++)
          {
            if (result.Sensors[i])
            {
              ++active;
            }
          }

          // End the wait, this is what we are looking to happen.
          if (active == 0)
          {
            return false;
          }
          // Keep going until timeout
        } while (et.ElapsedMilliseconds <= timeout);

      }

      // Only reached on timeout; clearing and a read error both return early.
      return true;
    }

    private PickerSensorBar()
    {
    }
  
    /// <summary>
    /// Bit positions of the six sensors in the read response, in sensor order; index 0 is sensor 1.
    /// </summary>
    private static readonly int[] m_pickerSensorBits = {13, 11, 15, 10, 14, 9};


  }
}
