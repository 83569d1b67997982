// Stand-ins for the engine's renderer, style sheets, font cache, input, tweens, screen saver, sound and text to
// speech: the screen, the touch input and the audio of a kiosk are devices this engine does not drive. They keep what scripts hand them
// and report that nothing is drawn, played or spoken.
using System;
using System.Collections.Generic;
using System.Drawing;
using FrameworkElement = System.Windows.FrameworkElement;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// Stand-in renderer: nothing is drawn; it holds the "Default" scene, which is the active one.
    /// </summary>
    public class RenderingService : IRenderingService
    {
        private readonly Scene m_default = new Scene();

        public IScene ActiveScene
        {
            get { return m_default; }
        }

        public IScene GetScene(string name)
        {
            return name == "Default" ? m_default : null;
        }
    }

    /// <summary>
    /// Stand-in scene: the actors in their order, and the WPF control shown for each view frame; nothing is drawn.
    /// </summary>
    public class Scene : IScene
    {
        private readonly List<IActor> m_actors = new List<IActor>();
        private readonly Dictionary<Guid, FrameworkElement> m_viewControls = new Dictionary<Guid, FrameworkElement>();

        public SceneRenderType SceneRenderType
        {
            get { return SceneRenderType.WPF; }
        }

        public IActor CreateActor() { return new Actor(); }
        public IActor GetActor(string name) { lock (m_actors) return m_actors.Find(a => a.Name == name); }
        public IEnumerable<IActor> GetActorByTag(string tag) { lock (m_actors) return m_actors.FindAll(a => a.Tag?.ToString() == tag); }
        public IActor GetActorByNameAndTag(string name, string tag) { lock (m_actors) return m_actors.Find(a => a.Name == name && a.Tag?.ToString() == tag); }
        public IActor GetActorByTabOrder(int tabOrder) { lock (m_actors) return m_actors.Find(a => a.TabOrder == tabOrder); }
        public void AddFirst(IActor actor) { lock (m_actors) m_actors.Insert(0, actor); }
        public void AddLast(IActor actor) { lock (m_actors) m_actors.Add(actor); }

        public IActor Remove(string name)
        {
            lock (m_actors)
            {
                IActor actor = m_actors.Find(a => a.Name == name);
                m_actors.Remove(actor);
                return actor;
            }
        }

        public void Clear() { lock (m_actors) m_actors.Clear(); }
        public void SuspendDrawing() { }
        public void ResumeDrawing() { }
        public void PrcoessWPFHit() { }
        public void MakeDirty(System.Drawing.Rectangle area) { }

        public FrameworkElement GetWPFGridChild(Guid? viewFrameId)
        {
            FrameworkElement control;
            lock (m_viewControls)
                return viewFrameId.HasValue && m_viewControls.TryGetValue(viewFrameId.Value, out control) ? control : null;
        }

        /// <summary>
        /// Shows the control for the view frame; null takes the frame's control out.
        /// </summary>
        public void SetWPFGridChild(Guid viewFrameId, FrameworkElement control)
        {
            lock (m_viewControls)
            {
                if (control == null)
                    m_viewControls.Remove(viewFrameId);
                else
                    m_viewControls[viewFrameId] = control;
            }
        }
    }

    /// <summary>
    /// Stand-in actor: it keeps what it is given; a hit runs its handlers.
    /// </summary>
    public class Actor : IActor
    {
        public event EventHandler Hit;

        public string Name { get; set; }
        public object Tag { get; set; }
        public FrameworkElement WPFFrameworkElement { get { return null; } }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string RelativeToActorName { get; set; }
        public string Text { get; set; }
        public string Html { get; set; }
        public Font Font { get; set; }
        public IStyleSheetStyle Style { get; set; }
        public string StyleName { get; set; }
        public Image Image { get; set; }
        public int FrameNumber { get; set; }
        public Color BackgroundColor { get; set; }
        public Color ForegroundColor { get; set; }
        public Color? BorderColor { get; set; }
        public Color? GradientTargetColor { get; set; }
        public float? GradientAngle { get; set; }
        public float Opacity { get; set; } = 1;
        public float StrokeWeight { get; set; }
        public Size? CornerSize { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public int TabOrder { get; set; }
        public float[] TabStops { get; set; }
        public Rectangle? TextRegion { get; set; }
        public Point? TextTranslationPoint { get; set; }
        public float TextRotationAngle { get; set; }
        public StringAlignment HorizontalAlignment { get; set; }
        public StringAlignment VerticalAlignment { get; set; }
        public Rectangle? HotSpot { get; set; }
        public HitTestFlags HitFlags { get; set; }
        public RenderOptionFlags OptionFlags { get; set; }
        public string ErrorText { get; set; }

        public void RaiseHit() { Hit?.Invoke(this, EventArgs.Empty); }
        public void ClearHit() { Hit = null; }
        public void MarkDirty() { }
        public void CenterHorizontally() { }
        public void CenterVertically() { }
        public MeasureTextResult MeasureText() { return new MeasureTextResult(); }
        public void Dispose() { }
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
