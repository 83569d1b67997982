/*
 * Records a move's source and destination locations with a matrix string. Each VMZ flag is false
 * when its location is null; otherwise VMZ decides.
 */
namespace Brarito.HAL.Controller.Framework
{
    public class TransferredItem
    {
        public Location Source { get; internal set; }
        public Location Destination { get; internal set; }
        public string Matrix { get; internal set; }

        public bool SourceIsVMZ
        {
            get { return (Source != null && VMZ.Instance.LocIsInVMZ(Source)); }
        }

        public bool TargetIsVMZ
        {
            get { return (Destination != null && VMZ.Instance.LocIsInVMZ(Destination)); }
        }
    }
}
