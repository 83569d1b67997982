// Stand-in for the event classes, delegates and event multicaster that aximp generates beside AxVideoCap
// (004's copy lacks them). Compiled into 004, whose AxVideoCap they call back.
namespace AxVIDEOCAPLib
{
    public delegate void _DVideoCapEvents_MouseMoveEventHandler(object sender, _DVideoCapEvents_MouseMoveEvent e);

    public delegate void _DVideoCapEvents_CapturingEventHandler(object sender, _DVideoCapEvents_CapturingEvent e);

    public class _DVideoCapEvents_MouseMoveEvent
    {
        public short button;
        public short shift;
        public int x;
        public int y;

        public _DVideoCapEvents_MouseMoveEvent(short button, short shift, int x, int y)
        {
            this.button = button;
            this.shift = shift;
            this.x = x;
            this.y = y;
        }
    }

    public class _DVideoCapEvents_CapturingEvent
    {
        public int lFrame;
        public int lDropFrame;

        public _DVideoCapEvents_CapturingEvent(int lFrame, int lDropFrame)
        {
            this.lFrame = lFrame;
            this.lDropFrame = lDropFrame;
        }
    }

    public class AxVideoCapEventMulticaster : VIDEOCAPLib._DVideoCapEvents
    {
        private readonly AxVideoCap parent;

        public AxVideoCapEventMulticaster(AxVideoCap parent)
        {
            this.parent = parent;
        }

        public virtual void MouseMove(short Button, short Shift, int x, int y)
        {
            parent.RaiseOnMouseMoveEvent(parent, new _DVideoCapEvents_MouseMoveEvent(Button, Shift, x, y));
        }

        /// <summary>
        /// Click and DblClick pass the shared EventArgs.Empty, while aximp's generated multicaster
        /// builds a new System.EventArgs for each such event, so a handler here always gets the
        /// same argument object.
        /// </summary>
        public virtual void DblClick()
        {
            parent.RaiseOnDblClick(parent, System.EventArgs.Empty);
        }

        public virtual void Click()
        {
            parent.RaiseOnClickEvent(parent, System.EventArgs.Empty);
        }

        public virtual void Capturing(int lFrame, int lDropFrame)
        {
            parent.RaiseOnCapturing(parent, new _DVideoCapEvents_CapturingEvent(lFrame, lDropFrame));
        }
    }
}
