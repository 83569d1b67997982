/*
 * Exposes a DirectShow camera as a HAL camera plugin. Service picks one of three implementations
 * from the "Implementor" property on its first InitWithProperties call and forwards Start, Snap,
 * Stop and the state queries to it. LegacyService drives a VCDevice3 itself: it arms a flag,
 * triggers a snapshot and waits on an event that its frame handler sets after saving the image.
 * SlimFrameService and SlimFrameService_v2 share AbstractDirectShowControl, which reads the common
 * properties, finds the first video input device and guards Snap and Stop on IsRunning, while the
 * subclasses do startup, snapping and shutdown. Service must receive InitWithProperties before any
 * other call, since only that call creates the implementation it forwards to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using Brarito.DirectShow;
using Brarito.HAL.Component.Model;
using Brarito.HAL.Component.Model.Extensions;

namespace Brarito.HAL.DirectShow.Frame.Plugin
{
    internal sealed class Service : ICameraPlugin, Brarito.HAL.Core.ICameraPlugin
    {
        /// <summary>
        /// Set once by InitWithProperties and null until then, so every forwarding member needs
        /// that call first.
        /// </summary>
        private ICameraPlugin m_plugin;
        /// <summary>
        /// Taken from "WorkingPath"; it stays null when the key is absent or the value is not a
        /// string, and the HAL Snap then falls back to the temp folder.
        /// </summary>
        private string m_workingPath;

        public bool Start()
        {
            return m_plugin.Start();
        }

        public void Snap(string file)
        {
            m_plugin.Snap(file);
        }

        /// <summary>
        /// The HAL's form of Snap: a frame saved under the working path, its file name, or null when none was saved.
        /// </summary>
        public string Snap()
        {
            // The tick count makes the name specific to this call, so the File.Exists check below
            // tests this snap's file rather than an earlier one.
            string file = Path.Combine(m_workingPath ?? Path.GetTempPath(), "snap-" + DateTime.Now.Ticks + ".jpg");
            m_plugin.Snap(file);
            // The Legacy service saves the frame under a time-stamped name of its own.
            return File.Exists(file) ? file : (m_plugin as LegacyService)?.SavedFile;
        }

        public bool Stop()
        {
            return m_plugin.Stop();
        }

        public void InitWithProperties(IDictionary<string, object> properties)
        {
            // Only the first call configures anything; later calls are ignored with all their
            // properties, so the implementation and its settings stay fixed after that.
            if (m_plugin != null)
                return;
            object workingPath;
            if (properties.TryGetValue("WorkingPath", out workingPath))
                m_workingPath = workingPath as string;
            // Legacy is used when "Implementor" is absent and is also passed as
            // ParseIgnoringCase's fallback argument; the (string) cast throws InvalidCastException
            // if the value is a non-string object.
            Implementors impl = Implementors.Legacy;
            if (properties.ContainsKey("Implementor"))
                impl = Enum<Implementors>.ParseIgnoringCase((string) properties["Implementor"], Implementors.Legacy);
            // Any value other than Slim or Slim_v2 ends in the default branch and gives
            // LegacyService.
            switch (impl)
            {
                case Implementors.Slim:
                    m_plugin = new SlimFrameService();
                    break;
                case Implementors.Slim_v2:
                    m_plugin = new SlimFrameService_v2();
                    break;
                default:
                    m_plugin = new LegacyService();
                    break;
            }
            LogHelper.Instance.Log("[DirectShowPlugin {0}] Implementing service is {1}", typeof (Service).Assembly.GetName().Version, impl.ToString());
            // The whole dictionary is passed on, so the chosen implementation reads its own keys,
            // including "WorkingPath" again.
            m_plugin.InitWithProperties(properties);
        }

        public bool IsRunning
        {
            get { return m_plugin.IsRunning; }
        }

        public bool SupportsReset
        {
            get { return m_plugin.SupportsReset; }
        }
    }

    /// <summary>
    /// Snap arms m_waitingState and triggers the device, then blocks until GetFrame, raised by the
    /// device, saves the frame and sets ImageReceived, or until SnapTimeout milliseconds pass.
    /// </summary>
    internal sealed class LegacyService : ICameraPlugin
    {
        private int SnapTimeout;
        /// <summary>
        /// Folder for saved frames from "WorkingPath"; GetFrame combines it into every save path,
        /// so it needs to be set.
        /// </summary>
        private string ImagePath;
        private Size ImageSize;
        private int WakeupPause;
        private int GrabTime;
        /// <summary>
        /// Set by GetFrame and cleared at the end of each Snap.
        /// </summary>
        private string SnapFile;
        private VCDevice3 Device;

        /// <summary>
        /// The file the last Snap saved its frame in, or null when it saved none.
        /// </summary>
        internal string SavedFile { get; private set; }
        /// <summary>
        /// Holds Running while a Snap waits. GetFrame swaps it back to NotRunning, so each trigger
        /// saves at most one frame and frames arriving with no Snap waiting are dropped.
        /// </summary>
        private int m_waitingState = Constants.NotRunning;
        /// <summary>
        /// Auto-reset, so one Set releases one WaitOne and the event returns to unsignalled on its
        /// own.
        /// </summary>
        private readonly AutoResetEvent ImageReceived = new AutoResetEvent(false);

        public bool Start()
        {
            if (IsRunning)
                return true;
            // Only the first enumerated video input device is ever used; if none is found, the
            // service stays stopped.
            FilterInfoCollection filterInfoCollection = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            if (filterInfoCollection == null || filterInfoCollection.Count == 0)
            {
                LogHelper.Instance.Log("DirectShow Frame: unable to find any video devices.");
                return false;
            }
            Device = new VCDevice3(filterInfoCollection[0].MonikerString, GrabTime, false);
            bool flag = false;
            // Only an exact FrameSize match is accepted: the default 640x480 must be among the
            // device's capabilities, or Start fails and Device is dropped.
            foreach (VideoCapabilities videoCapabilities in Device.VideoCapabilities)
            {
                if (videoCapabilities.FrameSize == ImageSize)
                {
                    flag = true;
                    Device.VideoResolution = videoCapabilities;
                    break;
                }
            }
            if (!flag)
            {
                LogHelper.Instance.Log("Unable to find video capability with size {0}w X {1}h", ImageSize.Width, ImageSize.Height);
                Device = null;
                return false;
            }
            // With the default WakeupPause of 5000, the 500 ms pause here plus the pause after
            // Device.Start make Start block for at least 5.5 seconds before reporting success.
            Thread.Sleep(500);
            // Handlers are attached before Device.Start, so events raised once capture begins are
            // received.
            Device.SnapshotFrame += GetFrame;
            Device.PlayingFinished += PlayingFinished;
            Device.Start();
            Thread.Sleep(WakeupPause);
            LogHelper.Instance.Log("DirectShow frame control running.");
            return (IsRunning = true);
        }

        public void Snap(string fileName)
        {
            // Cleared first, so a snap that is not running or that times out reports null to
            // Service's HAL Snap.
            SavedFile = null;
            if (!IsRunning)
                return;
            // Armed before triggering, because GetFrame may run as soon as the trigger fires and
            // must find Running.
            Interlocked.Exchange(ref m_waitingState, Constants.Running);
            Device.SimulateTrigger();
            // If a Set lands after the wait gives up, Reset clears it, so the next Snap does not
            // return at once on that old signal.
            if (!ImageReceived.WaitOne(SnapTimeout))
                ImageReceived.Reset();
            SnapFile = null;
            // Disarms only if GetFrame has not already done so; a frame arriving after this point
            // finds NotRunning and is ignored.
            Interlocked.CompareExchange(ref m_waitingState, Constants.NotRunning, Constants.Running);
        }

        public bool Stop()
        {
            return Shutdown();
        }

        public void InitWithProperties(IDictionary<string, object> properties)
        {
            if (properties.ContainsKey("WorkingPath"))
                ImagePath = properties["WorkingPath"] as string;
            // The unboxing cast throws InvalidCastException unless the value is a boxed Size.
            if (properties.ContainsKey("VideoFormat"))
                ImageSize = (Size) properties["VideoFormat"];
            // Values that cannot be converted keep the current value through GetIntProperty.
            if (properties.ContainsKey("WakeupPause"))
                WakeupPause = GetIntProperty(properties["WakeupPause"], WakeupPause);
            if (properties.ContainsKey("SnapTimeout"))
                SnapTimeout = GetIntProperty(properties["SnapTimeout"], SnapTimeout);
            if (properties.ContainsKey("GrabWait"))
                GrabTime = GetIntProperty(properties["GrabWait"], GrabTime);
        }

        public bool IsRunning { get; private set; }

        public bool SupportsReset
        {
            get { return true; }
        }

        /// <summary>
        /// Timeouts and pauses are in milliseconds: SnapTimeout feeds WaitOne and WakeupPause feeds
        /// Thread.Sleep.
        /// </summary>
        internal LegacyService()
        {
            ImageSize = new Size(640, 480);
            SnapTimeout = 5000;
            WakeupPause = 5000;
            GrabTime = 500;
        }

        /// <summary>
        /// Returns false without touching the device when it is not running. IsRunning is cleared
        /// first, so Snap calls from then on return without triggering.
        /// </summary>
        private bool Shutdown()
        {
            if (!IsRunning)
            {
                LogHelper.Instance.Log("DirectShowService::Shutdown(): camera isn't running - bypass stop.");
                return false;
            }
            IsRunning = false;
            // The device is stopped and the reference dropped, so the next Start builds a new
            // VCDevice3.
            Device.SignalToStop();
            Device.WaitForStop();
            Device.SnapshotFrame -= GetFrame;
            Device.PlayingFinished -= PlayingFinished;
            Device = null;
            LogHelper.Instance.Log(">> DirectShow Snap plugin shutdown.");
            return true;
        }

        private void GetFrame(object sender, NewFrameEventArgs eventArgs)
        {
            // CompareExchange returns the old value. NotRunning means no Snap is waiting or
            // another frame already took this trigger, so the frame is dropped. Running means this
            // call won the swap and saves the frame.
            if (Interlocked.CompareExchange(ref m_waitingState, Constants.NotRunning, Constants.Running) == Constants.NotRunning)
                return;
            Bitmap frame = eventArgs.Frame;
            DateTime now = DateTime.Now;
            // Fields are not zero-padded, so month 3, hour 14 and millisecond 42 appear as m3, h14
            // and t42.
            string filename = string.Format("m{0}d{1}y{2}_h{3}m{4}s{5}t{6}.jpg", new object[]
            {
                now.Month,
                now.Day,
                now.Year,
                now.Hour,
                now.Minute,
                now.Second,
                now.Millisecond
            });
            SnapFile = Path.Combine(ImagePath, filename);
            frame.Save(SnapFile);
            // SavedFile is set before ImageReceived is signalled, so the released Snap already
            // sees it.
            SavedFile = SnapFile;
            ImageReceived.Set();
        }

        private void PlayingFinished(object sender, ReasonToFinishPlaying reason)
        {
            // A user-requested stop is the expected end after Shutdown and is not logged; any
            // other reason is logged as an error.
            if (ReasonToFinishPlaying.StoppedByUser == reason)
                return;
            LogHelper.Instance.Log("[DirectShow ERROR]Video capture ended with an error status {0}", reason.ToString());
        }

        /// <summary>
        /// Convert.ChangeType accepts ints, numeric strings and other convertible values; null,
        /// unconvertible or out-of-range input returns def.
        /// </summary>
        private int GetIntProperty(object o, int def)
        {
            try
            {
                return (int) Convert.ChangeType(o, typeof (int));
            }
            catch
            {
                return def;
            }
        }
    }

    /// <summary>
    /// SimulateTrigger on DirectShowFrameControl takes the file name and timeout itself, so this
    /// class keeps no wait event or state flag.
    /// </summary>
    internal sealed class SlimFrameService : AbstractDirectShowControl
    {
        private DirectShowFrameControl Control;

        protected override bool OnStartup(string moniker)
        {
            // Debug comes from "DebugControl" in the base InitWithProperties.
            Control = new DirectShowFrameControl(moniker, GrabTime, Debug);
            bool flag = false;
            foreach (VideoCapabilities videoCapabilities in Control.VideoCapabilities)
            {
                if (videoCapabilities.FrameSize == ImageSize)
                {
                    flag = true;
                    Control.VideoResolution = videoCapabilities;
                    break;
                }
            }
            if (!flag)
            {
                LogHelper.Instance.Log("Unable to find video capability with size {0}w X {1}h", ImageSize.Width, ImageSize.Height);
                Control = null;
                // Returning false makes the base Start leave IsRunning false, so Start can be
                // called again.
                return false;
            }
            Thread.Sleep(500);
            Control.PlayingFinished += PlayingFinished;
            Control.Start();
            Thread.Sleep(WakeupPause);
            LogHelper.Instance.Log("{0} Control running.", LogHeader);
            return true;
        }

        protected override void OnSnap(string fileName)
        {
            // A false result is only logged, and Service's HAL Snap then finds no file and returns
            // null.
            if (!Control.SimulateTrigger(fileName, SnapTimeout))
                LogHelper.Instance.Log("{0} Image received wait timed out.", LogHeader);
        }

        protected override bool OnShutdown()
        {
            // No SnapshotFrame handler is used here, so only PlayingFinished is detached.
            Control.SignalToStop();
            Control.WaitForStop();
            Control.PlayingFinished -= PlayingFinished;
            Control = null;
            LogHelper.Instance.Log("{0} plugin shutdown.", LogHeader);
            return true;
        }

        internal SlimFrameService()
        {
        }
    }

    /// <summary>
    /// The base Start, Snap and Stop apply the IsRunning checks, and subclasses implement only the
    /// three hooks plus optional property reading.
    /// </summary>
    internal abstract class AbstractDirectShowControl : ICameraPlugin
    {
        protected readonly string LogHeader;
        protected int SnapTimeout;
        protected Size ImageSize;
        protected int WakeupPause;
        protected int GrabTime;
        protected bool Debug;

        public bool Start()
        {
            if (IsRunning)
                return true;
            FilterInfoCollection filterInfoCollection = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            if (filterInfoCollection == null || filterInfoCollection.Count == 0)
            {
                LogHelper.Instance.Log("{0} Unable to find any video devices.", LogHeader);
                return false;
            }
            // IsRunning takes OnStartup's result, so a failed startup leaves the service stopped.
            return (IsRunning = OnStartup(filterInfoCollection[0].MonikerString));
        }

        public void Snap(string file)
        {
            if (!IsRunning)
            {
                LogHelper.Instance.Log("{0} Control is not in the running state.", LogHeader);
                return;
            }
            OnSnap(file);
        }

        public bool Stop()
        {
            if (!IsRunning)
                return false;
            // Cleared before OnShutdown runs, so Snap refuses from this point even while shutdown
            // is in progress.
            IsRunning = false;
            return OnShutdown();
        }

        public void InitWithProperties(IDictionary<string, object> properties)
        {
            // "WorkingPath" is not read here; the Slim services use the file name passed to Snap.
            if (properties.ContainsKey("VideoFormat"))
                ImageSize = (Size) properties["VideoFormat"];
            if (properties.ContainsKey("WakeupPause"))
                WakeupPause = GetIntProperty(properties["WakeupPause"], WakeupPause);
            if (properties.ContainsKey("SnapTimeout"))
                SnapTimeout = GetIntProperty(properties["SnapTimeout"], SnapTimeout);
            if (properties.ContainsKey("GrabWait"))
                GrabTime = GetIntProperty(properties["GrabWait"], GrabTime);
            if (properties.ContainsKey("DebugControl"))
            {
                try
                {
                    // Unboxing anything but a bool, including null, throws, and Debug is then set
                    // to false.
                    Debug = (bool) properties["DebugControl"];
                }
                catch
                {
                    Debug = false;
                }
            }
            // Called last, so subclasses see the shared settings already applied.
            OnGetProperties(properties);
        }

        protected AbstractDirectShowControl()
        {
            ImageSize = new Size(640, 480);
            SnapTimeout = 5000;
            WakeupPause = 5000;
            GrabTime = 500;
            // GetType() returns the runtime subclass even in the base constructor, giving, for
            // example, "[DirectShowPlugin:SlimFrameService]".
            LogHeader = string.Format("[DirectShowPlugin:{0}]", GetType().Name);
        }

        protected virtual void OnGetProperties(IDictionary<string, object> properties)
        {
        }

        protected int GetIntProperty(object o, int def)
        {
            try
            {
                return (int) Convert.ChangeType(o, typeof (int));
            }
            catch
            {
                return def;
            }
        }

        protected void PlayingFinished(object sender, ReasonToFinishPlaying reason)
        {
            if (ReasonToFinishPlaying.StoppedByUser == reason)
                return;
            LogHelper.Instance.Log("{0} ERROR: Video capture ended with an error status {1}", LogHeader, reason.ToString());
        }

        protected abstract void OnSnap(string fileName);

        protected abstract bool OnShutdown();

        /// <summary>
        /// The result becomes IsRunning, so it must be true only when the control has actually
        /// started.
        /// </summary>
        protected abstract bool OnStartup(string moniker);

        public bool IsRunning { get; protected set; }

        public bool SupportsReset
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Like SlimFrameService, but its control comes from AbstractDirectShowFrameControl.GetControl,
    /// chosen by the "ControlType" property.
    /// </summary>
    internal sealed class SlimFrameService_v2 : AbstractDirectShowControl
    {
        private AbstractDirectShowFrameControl Control;
        /// <summary>
        /// Read by OnGetProperties during InitWithProperties, so it must be set before Start passes
        /// it to GetControl.
        /// </summary>
        private FrameControls FrameControl = FrameControls.Legacy;

        protected override bool OnStartup(string moniker)
        {
            Control = AbstractDirectShowFrameControl.GetControl(FrameControl, moniker, GrabTime, Debug);
            bool flag = false;
            foreach (VideoCapabilities videoCapabilities in Control.VideoCapabilities)
            {
                if (videoCapabilities.FrameSize == ImageSize)
                {
                    flag = true;
                    Control.VideoResolution = videoCapabilities;
                    break;
                }
            }
            if (!flag)
            {
                LogHelper.Instance.Log("{0} Unable to find video capability with size {1}w X {2}h", LogHeader, ImageSize.Width, ImageSize.Height);
                Control = null;
                return false;
            }
            Thread.Sleep(500);
            Control.PlayingFinished += PlayingFinished;
            Control.Start();
            Thread.Sleep(WakeupPause);
            return true;
        }

        protected override void OnSnap(string fileName)
        {
            if (!Control.SimulateTrigger(fileName, SnapTimeout))
                LogHelper.Instance.Log("[SlimFrameService_v2] Image received wait timed out.");
        }

        protected override bool OnShutdown()
        {
            // Only SignalToStop is called before the handler is detached and the control dropped.
            Control.SignalToStop();
            Control.PlayingFinished -= PlayingFinished;
            Control = null;
            LogHelper.Instance.Log("[SlimFrameService_v2] Plugin shutdown.");
            return true;
        }

        protected override void OnGetProperties(IDictionary<string, object> properties)
        {
            if (properties.ContainsKey("ControlType"))
                FrameControl = Enum<FrameControls>.ParseIgnoringCase(properties["ControlType"] as string, FrameControls.Legacy);
        }

        internal SlimFrameService_v2()
        {
        }
    }
}
