/*
 * Holds the controller's settings as one shared instance, each property starting at the default
 * given here. The nested speed and gear objects are created once and only their members change.
 * Two helpers walk the inventory through DecksManager: one writes the slots whose empty-stuck
 * count is above a threshold, the other searches every deck for an ID and stops at the first
 * match.
 */
using System.Collections.Generic;
using System.IO;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// The controller settings; Load (from XmlConfiguration) sets them from the attributes of the
    /// configuration element, by name. Times are in milliseconds.
    /// </summary>
    public sealed class ControllerConfiguration : XmlConfiguration
    {
        /// <summary>
        /// The constructor is private, so this shared instance is the only one.
        /// </summary>
        public static ControllerConfiguration Instance
        {
            get { return Singleton<ControllerConfiguration>.Instance; }
        }

        private ControllerConfiguration()
        {
            // The data and log folders default to "data" and "logs" beside the running assembly.
            DataDirectory = Path.Combine(RuntimeService.Instance.AssemblyDirectory, "data");
            KioskLogsPath = Path.Combine(RuntimeService.Instance.AssemblyDirectory, "logs");
        }

        public ControllerMode Mode { get; set; } = ControllerMode.Normal;
        public MerchandisingModes MerchandizingMode { get; set; } = MerchandisingModes.Mode0;
        public string DataDirectory { get; set; }
        public string KioskLogsPath { get; set; }

        public string ControllerPortName { get; set; } = "COM1";
        public string QuickReturnComPort { get; set; } = "COM4";
        public string MotionControllerPortName { get; set; } = "COM3";
        public MotionControllerType MotionControllerType { get; set; } = MotionControllerType.Arcus;
        public int MotionControllerTimeout { get; set; } = 5000;
        public int ArcusReadWait { get; set; } = 20;

        public int MoveTimeout { get; set; } = 10000;
        public int PushTime { get; set; } = 1000;
        public int RollInExtendTime { get; set; } = 1000;
        public int TestExtendTime { get; set; } = 1000;
        public int GripperArmExtendRetractTimeout { get; set; } = 5000;
        public int QlmExtendTime { get; set; } = 5000;
        public int VendYPosition { get; set; }
        /// <summary>
        /// These two default to null, unlike VendYPosition, which defaults to 0.
        /// </summary>
        public int? VendPositionReceiveOffset { get; set; }
        public int? HomeYDropBack { get; set; }
        public XHomeMethod XHomeMethod { get; set; } = XHomeMethod.Encoder;
        public int MarkLocationUnknownThreshold { get; set; } = 3;

        public bool AdditionalPutPush { get; set; }
        public bool CheckGripperArmSensorsOnMove { get; set; } = true;
        public bool CountHardwareErrors { get; set; } = true;
        public bool GripperRentOnMove { get; set; } = true;
        public bool GripperToSensorOnPut { get; set; }
        public bool MoveVendDoorToAuxSensor { get; set; }
        public bool PrintEncoderPositionAfterMove2 { get; set; }
        public bool QlmTimedExtend { get; set; }
        public bool QueryPositionForVendMove { get; set; }
        public bool ValidateControllerHomeStatus { get; set; } = true;
        public bool WidenArcusTolerance { get; set; }
        public bool EnableTouchScreenMonitor { get; set; }

        /// <summary>
        /// The devices the machine has, as the HAL's clients ask for them by name.
        /// </summary>
        public bool HasABEDevice { get; set; }
        public bool SupportsRouterReset { get; set; }
        public string IRHardwareInstalled { get; set; }
        /// <summary>
        /// Kept as text rather than as the client's CameraGeneration and BarcodeServices enums;
        /// both default to "None".
        /// </summary>
        public string CameraGeneration { get; set; } = "None";
        public string BarcodeDecoder { get; set; } = "None";

        /// <summary>
        /// Get-only, so these objects are never replaced; their properties are set in place.
        /// </summary>
        public GearRatio GearX { get; } = new GearRatio();
        public AxisSpeed InitAxisXSpeed { get; } = new AxisSpeed();
        public AxisSpeed InitAxisYSpeed { get; } = new AxisSpeed();
        public AxisSpeed MoveAxisXYSpeed { get; } = new AxisSpeed();

        /// <summary>
        /// Writes every slot whose empty-stuck count is above the threshold.
        /// </summary>
        public void LogProblemLocations(TextWriter writer, int threshold = 0)
        {
            // The predicate always returns true, so every deck is visited.
            DecksManager.Instance.ForAllDecksDo(deck =>
            {
                foreach (DeckData data in deck.Slots)
                {
                    // The test is strict: with the default threshold 0, any slot with a count of 1
                    // or more is written; with threshold 2, counts of 2 and 3 give only the 3.
                    if (data.EmptyStuckCount > threshold)
                        writer.WriteLine("Deck = {0} Slot = {1} EmptyStuckCount = {2}", data.Deck, data.Slot, data.EmptyStuckCount);
                }
                return true;
            });
        }

        /// <summary>
        /// True when the inventory already holds the ID at some location.
        /// </summary>
        public bool IsBarcodeDuplicate(string id, out Location location)
        {
            Location found = null;
            DecksManager.Instance.ForAllDecksDo(deck =>
            {
                // Within a deck, the first slot record whose ID matches is taken.
                DeckData data = deck.Slots.Find(each => each.ID == id);
                if (data != null)
                    found = data;
                // Returning false once a match is found stops ForAllDecksDo, so later decks are
                // not searched.
                return found == null;
            });
            // The location stays null when no deck holds the ID.
            location = found;
            return found != null;
        }
    }

    /// <summary>
    /// Speed settings for one axis, defaulting to 4000 high, 400 low and 300 acceleration. Each
    /// command method builds text from one value, e.g. "HSPD 4000" for the default high speed.
    /// </summary>
    public sealed class AxisSpeed
    {
        public int HighSpeed { get; set; } = 4000;
        public int LowSpeed { get; set; } = 400;
        public int Acceleration { get; set; } = 300;

        public string GetHighSpeedCommand() { return "HSPD " + HighSpeed; }
        public string GetLowSpeedCommand() { return "LSPD " + LowSpeed; }
        public string GetAccelerationCommand() { return "ACC " + Acceleration; }
    }

    /// <summary>
    /// Encoder and step ratios, both defaulting to 1; the getters return the properties unchanged.
    /// </summary>
    public sealed class GearRatio
    {
        public double EncoderRatio { get; set; } = 1;
        public double StepRatio { get; set; } = 1;

        public double GetEncoderRatio() { return EncoderRatio; }
        public double GetStepRatio() { return StepRatio; }
    }
}
