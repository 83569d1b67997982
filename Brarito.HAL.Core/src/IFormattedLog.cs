namespace Brarito.HAL.Core
{
    public interface IFormattedLog
    {
        void WriteFormatted(string format, params object[] args);
    }
}
