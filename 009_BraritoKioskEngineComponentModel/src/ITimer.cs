namespace Brarito.KioskEngine.ComponentModel
{
    public interface ITimer
    {
        int? Period { get; set; }
        int? DueTime { get; set; }
        void Start();
        void Stop();
    }
}
