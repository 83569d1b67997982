/*
 * Implements the camera plugin on top of the ActiveX capture control hosted by a hidden
 * Vidcapform. Start creates the form and starts capture, Snap writes a timestamped JPEG into the
 * directory set by InitWithProperties, and Stop or TurnOff end capture, with TurnOff also
 * disposing the form. IsRunning is the shared flag: Start sets it from the control's result,
 * StopInner clears it only when the control stops without throwing, and Snap and Stop refuse to
 * act while it is false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Brarito.HAL.Core;
using VIDEOCAPLib;

namespace Brarito.HAL.ICameraPlugin.Vidcap
{
    internal class VidcapService : Core.ICameraPlugin
    {
        private Vidcapform m_vidcapForm;
        private int m_spinTime = 300;
        private ManualResetEvent m_waiter = new ManualResetEvent(false);

        private VidcapService()
        {
        }

        public static VidcapService Instance
        {
            get
            {
                return Core.Singleton<VidcapService>.Instance;
            }
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// A repeated call while running is a no-op that reports success; a non-zero result from
        /// the control, or an exception, returns false.
        /// </summary>
        public bool Start()
        {
            if (this.IsRunning)
            {
                if (LogHelper.Instance.IsLevelEnabled(LogEntryType.Debug))
                    LogHelper.Instance.Log("Camera is running - don't need to start.");
                return true;
            }
            try
            {
                this.m_vidcapForm = new Vidcapform();
                this.m_vidcapForm.Visible = false;
                this.m_vidcapForm.Videocap.LicenseKey = "1121 special developer license";
                short num = this.m_vidcapForm.Videocap.Start();
                this.IsRunning = num == (short)0;
                if (!this.IsRunning)
                    LogHelper.Instance.Log(string.Format("Videocap.Start() returned {0}.", (object)num), LogEntryType.Error);
                return this.IsRunning;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("VidcapService.StartCameraInner() caught an exception.", ex);
                return false;
            }
        }

        public string Snap()
        {
            if (!this.IsRunning)
            {
                LogHelper.Instance.Log("VideocapService.Snap(): camera isn't running.", LogEntryType.Error);
                return (string)null;
            }
            DateTime now = DateTime.Now;
            // Numbers aren't zero-padded, so a capture at 15:07:05.042 gets the suffix
            // _h15m7s5t42.jpg; two snaps within the same millisecond map to the same path.
            string imageFileName = string.Format("m{0}d{1}y{2}_h{3}m{4}s{5}t{6}.jpg", (object)now.Month, (object)now.Day, (object)now.Year, (object)now.Hour, (object)now.Minute, (object)now.Second, (object)now.Millisecond);
            string str1 = Path.Combine(this.ImagesDirectory, imageFileName);
            try
            {
                // Returns the full path on success; every failure yields null, which callers must
                // check.
                if (this.m_vidcapForm.Videocap.SnapShotJPEG(str1, 100))
                    return str1;
                LogHelper.Instance.Log(string.Format("Snapshot returned {0} for {1}", (object)false, (object)str1), LogEntryType.Error);
                return (string)null;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("VideocapService.SnapInner() caught an exception.", ex);
                return (string)null;
            }
        }

        public bool Stop()
        {
            if (!this.IsRunning)
            {
                LogHelper.Instance.Log("VidcapService.Stop(): camera isn't running - bypass stop.");
                return false;
            }
            return this.StopInner();
        }

        /// <summary>
        /// Unlike Stop, this runs whenever the form exists, even if capture isn't running, ignores
        /// StopInner's result and forces IsRunning false, so the next Start builds a fresh form.
        /// </summary>
        public void TurnOff()
        {
            if (this.m_vidcapForm == null)
                return;
            this.StopInner();
            this.m_vidcapForm.Dispose();
            this.m_vidcapForm = (Vidcapform)null;
            this.IsRunning = false;
        }

        /// <summary>
        /// Missing keys keep the previous values; a WorkingPath value that isn't a string sets
        /// ImagesDirectory to null.
        /// </summary>
        public void InitWithProperties(IDictionary<string, object> props)
        {
            if (props.ContainsKey("WorkingPath"))
                this.ImagesDirectory = props["WorkingPath"] as string;
            if (!props.ContainsKey("VideocapActiveXSpinTime"))
                return;
            // The HAL hands hal.xml's attributes over as strings.
            this.m_spinTime = Convert.ToInt32(props["VideocapActiveXSpinTime"]);
        }

        private string ImagesDirectory { get; set; }

        public bool SupportsReset
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// IsRunning is cleared only when the control's Stop doesn't throw; after an exception it
        /// stays true, so Stop can be called again.
        /// </summary>
        private bool StopInner()
        {
            try
            {
                this.m_vidcapForm.Videocap.Stop();
                this.IsRunning = false;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("VidcapService.StopInner() caught an exception", ex);
                return false;
            }
        }
    }
}
