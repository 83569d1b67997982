namespace Brarito.KioskEngine.ComponentModel
{
    public interface ITimer
    {
        int? Period { get; set; }
        int? DueTime { get; set; }
        /// <summary>
        /// Whether the timer is running.
        /// </summary>
        bool Enabled { get; }
        void Start();
        void Stop();
    }
}
