// Stand-in for the DirectShow capture graphs of the capture library 021 uses (Windows COM, not here).
// A started device makes one plain grey frame of the chosen resolution per trigger, with the picture of what is
// before it (Scene: a file, such as a disc's code) drawn in its middle when that file exists.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Brarito.DirectShow
{
    public enum ReasonToFinishPlaying
    {
        EndOfStreamReached,
        StoppedByUser,
        DeviceLost,
        VideoSourceError
    }

    public enum FrameControls
    {
        Legacy
    }

    public class NewFrameEventArgs : System.EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; private set; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public delegate void PlayingFinishedEventHandler(object sender, ReasonToFinishPlaying reason);

    public class VideoCapabilities
    {
        public VideoCapabilities(int width, int height)
        {
            FrameSize = new Size(width, height);
        }

        public Size FrameSize { get; private set; }
    }

    public abstract class StandInDevice
    {
        protected StandInDevice(string moniker, int grabTime, bool debug)
        {
            VideoCapabilities = new[] { new VideoCapabilities(640, 480), new VideoCapabilities(1280, 960) };
            VideoResolution = VideoCapabilities[0];
        }

        public event PlayingFinishedEventHandler PlayingFinished;

        public static string Scene { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "camera-scene.png");

        public VideoCapabilities[] VideoCapabilities { get; private set; }

        public VideoCapabilities VideoResolution { get; set; }

        public bool IsRunning { get; private set; }

        public void Start()
        {
            IsRunning = true;
        }

        public void SignalToStop()
        {
            if (!IsRunning)
                return;
            IsRunning = false;
            if (PlayingFinished != null)
                PlayingFinished(this, ReasonToFinishPlaying.StoppedByUser);
        }

        public void WaitForStop()
        {
        }

        protected Bitmap GrabFrame()
        {
            var frame = new Bitmap(VideoResolution.FrameSize.Width, VideoResolution.FrameSize.Height);
            using (var graphics = Graphics.FromImage(frame))
            {
                graphics.Clear(Color.Gray);
                if (File.Exists(Scene))
                    using (var scene = Image.FromFile(Scene))
                        graphics.DrawImage(scene, (frame.Width - scene.Width) / 2, (frame.Height - scene.Height) / 2, scene.Width, scene.Height);
            }
            return frame;
        }
    }

    public class VCDevice3 : StandInDevice
    {
        public VCDevice3(string moniker, int grabTime, bool debug) : base(moniker, grabTime, debug)
        {
        }

        public event NewFrameEventHandler SnapshotFrame;

        public void SimulateTrigger()
        {
            if (!IsRunning || SnapshotFrame == null)
                return;
            using (var frame = GrabFrame())
                SnapshotFrame(this, new NewFrameEventArgs(frame));
        }
    }

    public abstract class AbstractDirectShowFrameControl : StandInDevice
    {
        protected AbstractDirectShowFrameControl(string moniker, int grabTime, bool debug) : base(moniker, grabTime, debug)
        {
        }

        public static AbstractDirectShowFrameControl GetControl(FrameControls control, string moniker, int grabTime, bool debug)
        {
            return new DirectShowFrameControl(moniker, grabTime, debug);
        }

        public bool SimulateTrigger(string fileName, int timeout)
        {
            if (!IsRunning)
                return false;
            using (var frame = GrabFrame())
                frame.Save(fileName, ImageFormat.Jpeg);
            return true;
        }
    }

    public class DirectShowFrameControl : AbstractDirectShowFrameControl
    {
        public DirectShowFrameControl(string moniker, int grabTime, bool debug) : base(moniker, grabTime, debug)
        {
        }
    }
}
