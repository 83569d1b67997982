using System;
using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel.TextToSpeech
{
    /// <summary>
    /// One passage of a view's speech: its texts, the key presses it answers and its timing.
    /// Refresh rebuilds the texts from the view's current state before the part is spoken.
    /// </summary>
    public interface ISpeechPart
    {
        string Name { get; set; }
        int Sequence { get; set; }
        bool Loop { get; set; }
        double StartPause { get; set; }
        double EndPause { get; set; }
        int KeySequenceDelay { get; set; }
        ISpeechControl SpeechControl { get; set; }
        List<ITextPart> Texts { get; }
        List<ISpeechPartEvent> Events { get; }
        Action Refresh { get; set; }
        IRegularExpression RegularExpression { get; set; }

        /// <summary>
        /// Removes the texts and key events, so Refresh can add them anew.
        /// </summary>
        void Clear();
    }

    public interface ITextPart
    {
        string Text { get; set; }
    }

    /// <summary>
    /// A key the customer may press while a speech part is read.
    /// </summary>
    public interface ISpeechPartEvent
    {
        string KeyCode { get; set; }
        string Function { get; set; }
        string Value { get; set; }
        string Text { get; set; }
    }

    /// <summary>
    /// Matches the keys typed during a speech part against Expression and names the speech part
    /// to go to on success or failure.
    /// </summary>
    public interface IRegularExpression
    {
        string Expression { get; set; }
        string Value { get; set; }
        string Success { get; set; }
        string Failure { get; set; }
    }
}
