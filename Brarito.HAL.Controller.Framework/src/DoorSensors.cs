/*
 * Reports whether the kiosk doors are closed by reading front and rear bits from the aux board's
 * sensor command. The query mode and the software override are each read once from the secret
 * options, cached, and written back when set. A query with the override on, or in mode None,
 * answers Ok without touching the board. A query in AuxFrontOnly mode checks only the front door;
 * any other mode also checks the rear. Both query methods hold the shared Barrier lock.
 */
using System;
using System.Collections.Generic;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
  /// <summary>
  /// Represents a singleton for querying the state of the kiosk's front/rear doors (if available)
  /// </summary>
  public sealed class DoorSensors
  {
    /// <summary>
    /// Gets a <see cref="DoorSensors" /> instance
    /// </summary>
    public static DoorSensors Instance
    {
      get { return Singleton<DoorSensors>.Instance; }
    }

    /// <summary>
    /// Queries the door sensors, if available
    /// </summary>
    public DoorSensorResult Query()
    {
      // Holding the lock keeps concurrent callers from sending overlapping board reads; outside
      // code can lock Barrier to group several queries.
      lock (Barrier)
      {
        if (SoftwareOverride || DoorSensorQueryMode.None == QueryMode)
          return DoorSensorResult.Ok;

        return QueryAux();
      }
    }

    /// <summary>
    /// Gets the current display state of the kiosk's door sensors
    /// </summary>
    public string[] QueryStateForDisplay()
    {
      List<string> list = new List<string>();
      lock (Barrier)
      {
        // Unlike Query, mode None is not checked here, so with no override the board is still read
        // and at least the front door is reported.
        if (SoftwareOverride)
        {
          list.Add("OVERRIDE IN PLACE.");
          return list.ToArray();
        }

        var response = CoreController.ExecuteSingleControllerCommand(CommandType.AuxSensorsRead);
        if (response.CommunicationError)
        {
          list.Add("AUX board not responsive.");
          return list.ToArray();
        }

        // A set bit means the door is closed.
        if (response.IsBitSet(FrontDoorBit))
          list.Add("FRONT DOOR CLOSED");
        else
          list.Add("FRONT DOOR OPEN");

        if (DoorSensorQueryMode.AuxFrontOnly == this.QueryMode)
          return list.ToArray();

        if (response.IsBitSet(RearDoorBit))
          list.Add("REAR DOOR CLOSED");
        else
          list.Add("REAR DOOR OPEN");

        return list.ToArray();
      }
    }

    /// <summary>
    /// Gets the thread barrier
    /// </summary>
    public object Barrier
    {
      get { return m_queryLock; }
    }

    /// <summary>
    /// Gets whether or not the sensors are enabled
    /// </summary>
    public bool SensorsEnabled
    {
      // Returns false while the override is on, even if the mode was set.
      get
      { return QueryMode != DoorSensorQueryMode.None && !SoftwareOverride; }
      // True selects AuxFrontOnly and false selects None; the QueryMode setter persists the
      // choice.
      internal set
      { this.QueryMode = value ? DoorSensorQueryMode.AuxFrontOnly : DoorSensorQueryMode.None; }
    }

    /// <summary>
    /// Gets or sets whether or not the sensors are in software override mode
    /// </summary>
    public bool SoftwareOverride
    {
      get
      {
        // The first read loads the option, which defaults to false, and caches it.
        if (m_softwareOverride.HasValue)
          return m_softwareOverride.Value;

        bool overrideValue = SecretOptions.Instance.GetValue<bool>("SensorSoftwareOverride", false);
        m_softwareOverride = overrideValue;
        return m_softwareOverride.Value;
      }
      set
      {
        LogHelper.Instance.Log("The door sensors have an override value: {0}", value);
        m_softwareOverride = value;
        // The value is persisted, so it is still in effect when a later instance reads the
        // options.
        SecretOptions.Instance.SetValue<bool>("SensorSoftwareOverride", m_softwareOverride.Value);
      }
    }

    private DoorSensorResult QueryArcus()
    {
      using (var controller = MotionController.GetController())
      {
        // Only Success maps to Ok; any other result is reported as a motion error, and the using
        // block disposes the controller.
        MotionResult result = controller.ControllerErrorStatus(Axis.XY);
        return result == MotionResult.Success ? DoorSensorResult.Ok : DoorSensorResult.MotionError;
      }
    }

    private DoorSensorResult QueryAux()
    {
      var response = CoreController.ExecuteSingleControllerCommand(CommandType.AuxSensorsRead);
      if (response.CommunicationError)
      {
        return DoorSensorResult.AuxReadError;
      }

      // The front door is checked first, so FrontDoor is reported when both doors are open; the
      // aux inputs are logged before returning.
      if (response.IsBitSet(FrontDoorBit) == false)
      {
        AuxBoard.Instance.LogInputs(LogEntryType.Error);
        return DoorSensorResult.FrontDoor;
      }

      if (DoorSensorQueryMode.AuxFrontOnly == this.QueryMode)
        return DoorSensorResult.Ok;

      return (response.IsBitSet(RearDoorBit) ? DoorSensorResult.Ok : DoorSensorResult.RearDoor);
    }

    // Bits for aux read response
    private const int FrontDoorBit = 0;
    private const int RearDoorBit = 1;

    // Members
    private DoorSensorQueryMode? m_queryMode = null;
    /// <summary>
    /// Null means not yet loaded from the secret options.
    /// </summary>
    private bool? m_softwareOverride = null;
    private object m_queryLock = new object();

    // The CTOR
    private DoorSensors()
    {
      // Read the settings mode when you're created.
      string mode = QueryMode.ToString();
      // Reading QueryMode and SoftwareOverride here fills both caches when the singleton is
      // created.
      if (SoftwareOverride)
      {
        LogHelper.Instance.Log(
          string.Format("** WARNING **: Door sensors are configured for mode {0}; however, a software override in place.", mode));
        LogHelper.Instance.Log(
          "** WARNING **: Kiosk is operating without door sensors.");
      }
      else
        LogHelper.Instance.Log(string.Format("Door sensors configured for mode {0}", mode));
    }

    // Mirrors the secret options and caches it.
    private DoorSensorQueryMode QueryMode
    {
      get
      {
        if (m_queryMode.HasValue)
          return m_queryMode.Value;

        // The option defaults to "None", and an empty value also gives None.
        string modeValue = SecretOptions.Instance.GetValue<string>("DoorSensors", DoorSensorQueryMode.None.ToString());
        if (string.IsNullOrEmpty(modeValue))
        {
          m_queryMode = DoorSensorQueryMode.None;
          return m_queryMode.Value;
        }

        try
        {
          // Names match regardless of case; an unrecognized name raises ArgumentException and
          // falls back to None.
          m_queryMode = (DoorSensorQueryMode)Enum.Parse(typeof(DoorSensorQueryMode), modeValue, true);
        }
        catch (ArgumentException)
        {
          m_queryMode = DoorSensorQueryMode.None;
        }

        return m_queryMode.Value;
      }
      set
      {
        m_queryMode = value;
        // The mode is stored by name, which the getter parses back.
        SecretOptions.Instance.SetValue<string>("DoorSensors", m_queryMode.ToString());
      }
    }
  }
}
