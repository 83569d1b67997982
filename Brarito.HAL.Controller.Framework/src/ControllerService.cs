/*
 * A shared instance that tracks the picker's location and whether it is at the vend location,
 * homes an axis through the motion controller and logs the outcome, and leaves the move check to
 * the gripper except in emulated mode.
 */
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// Keeps where the picker is and decides whether it may move.
    /// </summary>
    public class ControllerService
    {
        public static ControllerService Instance
        {
            get { return Singleton<ControllerService>.Instance; }
        }

        public ControllerLocation Location { get; } = new ControllerLocation();

        public bool IsAtVendLocation { get; set; }

        public void ResetLocation()
        {
            // The location and the vend flag are cleared together, so the flag never outlives a
            // location that is no longer valid.
            Location.Invalidate();
            IsAtVendLocation = false;
        }

        public MotionResult HomeAxis(Axis axis, IFormattedLog log)
        {
            MotionResult result = MotionController.GetController().HomeAxis(axis);
            // The log text upper-cases the axis name: an axis named X gives "HOMEX returned ...".
            // Any result other than Success is logged as an error.
            log.WriteFormatted(string.Format("HOME{0} returned {1}", axis.ToString().ToUpper(), result), result == MotionResult.Success ? LogEntryType.Normal : LogEntryType.Error);
            return result;
        }

        public bool CanMove(out MotionResult result)
        {
            result = MotionResult.Success;
            // In emulated mode the result stays Success and the gripper is not checked.
            if (ControllerMode.Emulated == ControllerConfiguration.Instance.Mode)
                return true;
            return Gripper.Instance.CheckForMove(out result);
        }
    }
}
