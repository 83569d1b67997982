namespace Brarito.KioskEngine.ComponentModel
{
    public interface ITextToSpeechService
    {
        bool TTSEnabled { get; }
        int GetTimeout(string timeoutType, int defaultTimeout);
        void TTSRepeatSequence();
    }
}
