/*
 * Holds display-ready details of one process, with memory and start time kept as text and only the
 * ID numeric.
 */
namespace Brarito.ControlPanel.UI
{
    internal struct ProcessDetails
    {
        public string Name { get; set; }
        public string Memory { get; set; }
        public string WindowTitle { get; set; }
        public string StartTime { get; set; }
        public int Pid { get; set; }
    }
}
