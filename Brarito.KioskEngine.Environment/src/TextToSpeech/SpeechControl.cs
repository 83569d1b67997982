using System;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;

namespace Brarito.KioskEngine.Environment.TextToSpeech
{
    public class SpeechControl : ISpeechControl
    {
        public string Name { get; set; }
        public List<ISpeechPart> SpeechParts { get; } = new List<ISpeechPart>();
    }

    public class SpeechPart : ISpeechPart
    {
        public string Name { get; set; }
        public int Sequence { get; set; }
        public bool Loop { get; set; }
        public double StartPause { get; set; }
        public double EndPause { get; set; }
        public int KeySequenceDelay { get; set; }
        public ISpeechControl SpeechControl { get; set; }
        public List<ITextPart> Texts { get; } = new List<ITextPart>();
        public List<ISpeechPartEvent> Events { get; } = new List<ISpeechPartEvent>();
        public Action Refresh { get; set; }
        public IRegularExpression RegularExpression { get; set; }

        public void Clear()
        {
            Texts.Clear();
            Events.Clear();
        }
    }

    public class TextPart : ITextPart
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// An event of a speech part, fired by a key of the keypad.
    /// </summary>
    public class SpeechPartEvent : ISpeechPartEvent
    {
        public string KeyCode { get; set; }
        public string Function { get; set; }
        public string Value { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// A key that runs a speech function, such as skipping to the speech part named by Value.
    /// </summary>
    public class MapKeyPress : SpeechPartEvent
    {
    }

    /// <summary>
    /// A key that runs Action on the view (as a touch would), then the speech function if any.
    /// </summary>
    public class MapKeyPressToAction : MapKeyPress
    {
        public Action Action { get; set; }
        public Func<string> ActionText { get; set; }
    }

    public class RegularExpression : IRegularExpression
    {
        public string Expression { get; set; }
        public string Value { get; set; }
        public string Success { get; set; }
        public string Failure { get; set; }
    }
}
