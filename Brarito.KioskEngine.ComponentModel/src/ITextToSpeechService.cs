namespace Brarito.KioskEngine.ComponentModel
{
    public interface ITextToSpeechService
    {
        bool TTSEnabled { get; }
        int GetTimeout(string timeoutType, int defaultTimeout);
        void TTSRepeatSequence();

        /// <summary>
        /// Raised when a headphone (the ADA audio device) is plugged in or out.
        /// </summary>
        event AudioDeviceConnectionChanged OnAudioDeviceConnectionChanged;

        /// <summary>
        /// Drops the handlers of OnAudioDeviceConnectionChanged.
        /// </summary>
        void ClearOnAudioDeviceConnectionChanged();

        /// <summary>
        /// Forgets that an audio device was connected, so the next session starts without speech.
        /// </summary>
        void ClearAudioDeviceConnected();
    }

    public delegate void AudioDeviceConnectionChanged(ITextToSpeechService textToSpeechService, bool isConnected);
}
