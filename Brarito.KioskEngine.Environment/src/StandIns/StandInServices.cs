// Stand-ins for the engine's renderer, style sheets, font cache, input, tweens, screen saver, sound and text to
// speech: the screen, the touch input and the audio of a kiosk are devices this engine does not drive. They keep what scripts hand them
// and report that nothing is drawn, played or spoken.
using System.Collections.Generic;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Stand-in renderer: no scene is drawn, so there is none to hand out.
    /// </summary>
    public class RenderingService : IRenderingService
    {
        public IScene ActiveScene
        {
            get { return null; }
        }

        public IScene GetScene(string name)
        {
            return null;
        }
    }

    /// <summary>
    /// Stand-in input: the handlers are kept by name, and no touch or key ever comes to call them.
    /// </summary>
    public class InputService : IInputService
    {
        private readonly Dictionary<string, object> m_handlers = new Dictionary<string, object>();

        public void RegisterIdleHandler(string name, IdleEventHandler handler) { Keep("idle:" + name, handler); }
        public void RemoveIdleHandler(string name) { Remove("idle:" + name); }
        public void ClearIdleHandlers() { Clear("idle:"); }
        public void RegisterActivatedHandler(string name, ActivatedEventHandler handler) { Keep("activated:" + name, handler); }
        public void RemoveActivatedHandler(string name) { Remove("activated:" + name); }
        public void ClearActivatedHandlers() { Clear("activated:"); }
        public void RegisterMouseClickHandler(string name, MouseClickHandler handler) { Keep("click:" + name, handler); }
        public void RemoveMouseClickHandler(string name) { Remove("click:" + name); }
        public void ClearMouseClickHandlers() { Clear("click:"); }
        public void RegisterMouseDoubleClickHandler(string name, MouseClickHandler handler) { Keep("doubleclick:" + name, handler); }
        public void ClearMouseDoubleClickHandlers() { Clear("doubleclick:"); }
        public void RegisterKeyPressHandler(string name, KeyPressHandler handler) { Keep("key:" + name, handler); }
        public void RemoveKeyPressHandler(string name) { Remove("key:" + name); }
        public void ClearKeyPressHandlers() { Clear("key:"); }

        public void PerformSingleClick() { LogHelper.Instance.Log("Input (stand-in): single click not performed."); }
        public void PerformDoubleClick() { LogHelper.Instance.Log("Input (stand-in): double click not performed."); }
        public void SimulateKeyStrokes(string keys) { LogHelper.Instance.Log("Input (stand-in): keys not sent: {0}", keys); }

        private void Keep(string name, object handler) { lock (m_handlers) m_handlers[name] = handler; }
        private void Remove(string name) { lock (m_handlers) m_handlers.Remove(name); }

        private void Clear(string prefix)
        {
            lock (m_handlers)
            {
                foreach (string name in new List<string>(m_handlers.Keys))
                {
                    if (name.StartsWith(prefix))
                        m_handlers.Remove(name);
                }
            }
        }
    }

    /// <summary>
    /// Stand-in tweens: with nothing drawn, a started tween ends at once at its finish value.
    /// </summary>
    public class TweenService : ITweenService
    {
        private readonly Dictionary<string, KeyValuePair<float, TweenChange>> m_tweens = new Dictionary<string, KeyValuePair<float, TweenChange>>();
        private readonly Dictionary<string, TweenEnd> m_ends = new Dictionary<string, TweenEnd>();

        public void CreateTween(string name, TweenType type, float begin, float finish, float duration, TweenChange changeHandler, TweenEnd endHandler)
        {
            m_tweens[name] = new KeyValuePair<float, TweenChange>(finish, changeHandler);
            m_ends[name] = endHandler;
        }

        public void StartTween(string name)
        {
            KeyValuePair<float, TweenChange> tween;
            if (!m_tweens.TryGetValue(name, out tween))
                return;
            tween.Value?.Invoke(tween.Key);
            m_ends[name]?.Invoke();
        }

        public void StopTween(string name) { }

        public void RemoveTween(string name)
        {
            m_tweens.Remove(name);
            m_ends.Remove(name);
        }

        public void Reset()
        {
            m_tweens.Clear();
            m_ends.Clear();
        }
    }

    /// <summary>
    /// Stand-in screen saver: it keeps its timeout and whether it is enabled, and never runs.
    /// </summary>
    public class ScreenSaverService : IScreenSaverService
    {
        private bool m_enabled = true;
        private int m_timeout;

        public bool IsScreenSaverActive() { return m_enabled; }
        public bool IsScreenSaverRunning() { return false; }
        public int GetScreenSaverTimeout() { return m_timeout; }
        public void SetScreenSaverTimeout(int timeout) { m_timeout = timeout; }
        public void DisableScreenSaver() { m_enabled = false; }
        public void EnableScreenSaver() { m_enabled = true; }
    }

    /// <summary>
    /// Stand-in sound: nothing is played.
    /// </summary>
    public class SoundService : ISoundService
    {
        public void PlaySync(byte[] sound) { LogHelper.Instance.Log("Sound (stand-in): {0} bytes not played.", sound?.Length ?? 0); }
        public void PlayAsync(byte[] sound) { PlaySync(sound); }
        public void StopPlay() { }
    }

    /// <summary>
    /// Stand-in text to speech: speech is off, so the timeouts are the callers' defaults.
    /// </summary>
    public class TextToSpeechService : ITextToSpeechService
    {
        public bool TTSEnabled
        {
            get { return false; }
        }

        public int GetTimeout(string timeoutType, int defaultTimeout) { return defaultTimeout; }
        public void TTSRepeatSequence() { }
        public event AudioDeviceConnectionChanged OnAudioDeviceConnectionChanged;
        public void ClearOnAudioDeviceConnectionChanged() { OnAudioDeviceConnectionChanged = null; }
        public void ClearAudioDeviceConnected() { }
    }
}

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Stand-in style sheets (they style what the renderer draws): every sheet holds every style it is asked
    /// for, by name, with nothing to draw.
    /// </summary>
    public class StyleSheetService : IStyleSheetService
    {
        public IStyleSheet GetStyleSheet(string name)
        {
            return new StyleSheet();
        }

        private class StyleSheet : IStyleSheet
        {
            public IStyleSheetStyle GetStyle(string name)
            {
                return new Style { Name = name };
            }
        }

        private class Style : IStyleSheetStyle
        {
            public string Name { get; set; }
        }
    }

    /// <summary>
    /// The font cache hands on to the resource bundles' fonts.
    /// </summary>
    public class FontCacheService : IFontCacheService
    {
        public System.Drawing.Font GetFont(string name)
        {
            return ServiceLocator.Instance.GetService<IResourceBundleService>()?.GetFont(name, out _);
        }
    }
}
