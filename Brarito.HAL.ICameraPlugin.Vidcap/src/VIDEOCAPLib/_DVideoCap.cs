/*
 * Describes a dispatch-only video capture control and its events so that managed code can drive it
 * late-bound through IDispatch. Calls on _DVideoCap are dispatched by DispId to the COM object,
 * which starts, stops, pauses and resumes capture, takes still snapshots and opens property pages.
 * _DVideoCapEvents lists the events the control raises, and the four delegates copy those event
 * signatures so managed handlers can match them.
 */
namespace VIDEOCAPLib {
	using System;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Runtime.Remoting;
	using stdole;
	
	/// <summary>
	/// 0x1010 combines the hidden and dispatchable type library flags. ComImport means the runtime
	/// provides no method bodies, so every member forwards to the COM object.
	/// </summary>
	[TypeLibType((short)0x1010), Guid("43510FCA-3010-43D1-9952-B8B712B9869C")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ ComImport(), System.Runtime.InteropServices.ComVisible(true) ]
	public interface _DVideoCap {
		/// <summary>
		/// -552 is the standard OLE about-box DispId. The other members use DispIds 0x35 to 0x43,
		/// which must match the control's own type library, or Invoke reaches the wrong member.
		/// </summary>
		[DispId(-552)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void AboutBox();
		[DispId(0x35)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		short Start();
		[DispId(0x36)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Stop();
		[DispId(0x37)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		bool SnapShot([MarshalAs(UnmanagedType.BStr)] string strFileName);
		[DispId(0x38)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		bool ShowVideoCapturePropertyPage();
		[DispId(0x39)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		bool ScanTVChannels();
		[DispId(0x3A)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		bool ShowAudioCapturePropertyPage();
		[DispId(0x3B)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		bool ShowCrossbarPropertyPage();
		[DispId(60)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		bool ShowVideoFormatPropertyPage();
		[DispId(0x3D)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		bool SnapShotJPEG([MarshalAs(UnmanagedType.BStr)] string strFileName, short iJPEGQuality);
		[DispId(0x3E)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Pause();
		[DispId(0x3F)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		StdPicture SnapShot2Picture();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(0x40)]
		int SnapShot2HBITMAP();
		[DispId(0x41)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Resume();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(0x42)]
		void ResizeControl(short iwidth, short iheight);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(0x43)]
		void RefreshDevice();
	}
	
	/// <summary>
	/// Event source interface; 0x1000 sets only the dispatchable flag, so unlike _DVideoCap it is
	/// not marked hidden.
	/// </summary>
	[TypeLibType((short)0x1000), Guid("B8444C01-539F-4776-B092-F593B7AE8CC2")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComImport()]
	[System.Runtime.InteropServices.ComVisible(true)]
	public interface _DVideoCapEvents {
		/// <summary>
		/// -606, -601 and -600 are the standard OLE DispIds for mouse-move, double-click and click.
		/// The ComAliasName attributes mark x and y as stdole pixel coordinates.
		/// </summary>
		[DispId(-606)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void MouseMove(short Button, short Shift, [ComAliasName("stdole.OLE_XPOS_PIXELS")] int x, [ComAliasName("stdole.OLE_YPOS_PIXELS")] int y);
	    [DispId(-601)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void DblClick();
	    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(-600)]
		void Click();
	    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(1)]
		void Capturing(int lFrame, int lDropFrame);
	}
	
	/// <summary>
	/// ComVisible(false) keeps these delegates out of COM export. Each delegate copies one event
	/// method's parameter list.
	/// </summary>
	[ComVisible(false)]
	public delegate void _DVideoCapEvents_CapturingEventHandler(int lFrame, int lDropFrame);
	
	[ComVisible(false)]
	public delegate void _DVideoCapEvents_ClickEventHandler();
	
	[ComVisible(false)]
	public delegate void _DVideoCapEvents_DblClickEventHandler();
	
	[ComVisible(false)]
	public delegate void _DVideoCapEvents_MouseMoveEventHandler(short Button, short Shift, [ComAliasName("stdole.OLE_XPOS_PIXELS")] int x, [ComAliasName("stdole.OLE_YPOS_PIXELS")] int y);
}
