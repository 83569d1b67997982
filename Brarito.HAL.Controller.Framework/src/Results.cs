/*
 * Small carriers for picker targets and outcomes, plus DumpBin, a shared special location built
 * with the name "DumpBin" and 0.
 */
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
    public class MoveTarget
    {
        public Axis Axis { get; set; }

        /// <summary>
        /// Either coordinate may be left null.
        /// </summary>
        public int? XCoordinate { get; set; }

        public int? YCoordinate { get; set; }
    }

    public class GetResult
    {
        internal GetResultCode Code { get; set; }

        public PickerHardwareError HardwareError { get; set; }
    }

    public class PutResult
    {
    }

    public class LocationTestResult
    {
        public PickerHardwareError Error { get; set; }

        public GripperPeekResult PeekResult { get; set; }
    }

    /// <summary>
    /// The bin that takes discs out of the inventory, below the lowest deck.
    /// </summary>
    public class DumpBin : SpecialLocation
    {
        public static DumpBin Instance
        {
            get { return Singleton<DumpBin>.Instance; }
        }

        /// <summary>
        /// Private, so Instance is the only way to get the bin.
        /// </summary>
        private DumpBin()
            : base("DumpBin", 0)
        {
        }
    }
}
