namespace Brarito.HAL.Core
{
    public class PickerSensorReadResult
    {
        public bool ReadError { get; set; }

        public bool[] Sensors { get; set; }

        public bool IsFull
        {
            // Full when any sensor reads true; all false or an empty array means not full.
            get { return System.Array.IndexOf(Sensors, true) != -1; }
        }
    }
}
