using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel.TextToSpeech
{
    /// <summary>
    /// What the text-to-speech service reads out for one view.
    /// </summary>
    public interface ISpeechControl
    {
        string Name { get; set; }

        List<ISpeechPart> SpeechParts { get; }
    }
}
