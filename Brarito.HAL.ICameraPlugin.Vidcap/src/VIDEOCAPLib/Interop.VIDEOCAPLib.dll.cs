/*
 * Declares managed bindings for a COM video-capture type library, so .NET code can drive its
 * capture control and its collection objects. Each interface declared here is a dispinterface.
 * Calls on it are late-bound through IDispatch by DispId rather than by vtable slot, so member
 * order is free but DispIds must not change. Each Class type is a ComImport coclass with extern
 * members and no generated class interface, so the runtime routes its calls to the COM object
 * through the interfaces it lists. Collection interfaces pair a string lookup that returns a short
 * with getters keyed by a short index, and expose an enumerator so foreach works over them.
 */
namespace VIDEOCAPLib
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using stdole;
    using System.Windows.Forms;

    /// <summary>
    /// Dispatch-only view of a single compressor object. The GUID is the IID the runtime requests
    /// from the COM object, so editing it breaks the cast from the wrapper to this interface.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("23A87658-4229-4F90-8E1A-05EBB407B71B"), TypeLibType(TypeLibTypeFlags.FDispatchable), ComVisible(true)]
    public interface IVideoCompressor
    {
        /// <summary>
        /// DispId 2 is the number passed to IDispatch::Invoke. The boolean the call returns is
        /// converted to a managed bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
        bool ShowPropertyPage();
    }

    /// <summary>
    /// Deriving from IEnumerable lets a format collection be walked with foreach. The enumerator
    /// member at the end restates GetEnumerator with the COM metadata it needs.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("DD55C4EB-00E7-46AD-8137-E5A3EFA206E8"), TypeLibType(TypeLibTypeFlags.FDispatchable), ComVisible(true)]
    public interface IVideoFormats : IEnumerable
    {
        /// <summary>
        /// Takes a format name marshalled as a BSTR and returns a short. That short has the same
        /// type as the index parameter of the three getters below, so a lookup result can be passed
        /// straight into them.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
        short FindVideoFormat([MarshalAs(UnmanagedType.BStr)] string strVideoFormat);
        /// <summary>
        /// The index is a 16-bit signed short, which bounds the positions that can be addressed,
        /// while the height and width come back as int.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(3)]
        int FindVideoFormatHeight(short index);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(4)]
        int FindVideoFormatWidth(short index);
        /// <summary>
        /// The interop marshaler copies the BSTR the call returns into a managed string and frees
        /// the native string, so callers hold only the managed copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(5)] [return: MarshalAs(UnmanagedType.BStr)]
        string FindVideoFormatName(short index);
        /// <summary>
        /// DispId -4 is the standard DISPID_NEWENUM. The custom marshaler wraps the IEnumVARIANT
        /// the object returns in an IEnumerator. The new modifier hides IEnumerable.GetEnumerator,
        /// so foreach on this interface binds to the COM-aware version. FRestricted marks the
        /// member as not meant for macro-language callers, but .NET callers can still use it.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Same shape as IVideoFormats, reduced to a name lookup and a name getter.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("A6E98D4D-D86D-47D2-9C88-9C9CDA17B09C"), TypeLibType(TypeLibTypeFlags.FDispatchable), ComVisible(true)]
    public interface IVideoInputs : IEnumerable
    {
        /// <summary>
        /// Name in, short out, mirroring FindVideoFormat. The result matches the index type taken
        /// by FindVideoInputName.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
        short FindVideoInput([MarshalAs(UnmanagedType.BStr)] string strVideoInput);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.BStr)]
        string FindVideoInputName(short index);
        /// <summary>
        /// Same enumerator pattern as the other collections: DISPID_NEWENUM plus the marshaler that
        /// adapts IEnumVARIANT to IEnumerator.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Profile collection with a name lookup and two string getters keyed by index.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("5B0BD413-EBC9-4B48-9F99-414B25C867CE"), TypeLibType(TypeLibTypeFlags.FDispatchable), ComVisible(true)]
    public interface IWMVProfiles : IEnumerable
    {
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
        short FindWMVProfile([MarshalAs(UnmanagedType.BStr)] string strProfile);
        /// <summary>
        /// DispId 3 returns the Desc string and DispId 4 the Name string. Dispatch goes by number,
        /// not by method name, so swapping the two numbers would silently return the other field.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.BStr)]
        string FindWMVProfileDesc(short index);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(4)] [return: MarshalAs(UnmanagedType.BStr)]
        string FindWMVProfileName(short index);
        /// <summary>
        /// Attribute order differs from the other enumerators but has no effect; only the DispId,
        /// flags and marshaler matter.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), TypeLibFunc(TypeLibFuncFlags.FRestricted), DispId(-4)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// ComSourceInterfaces names the event source interface the runtime connects to when handlers
    /// are added. The attribute takes a null-separated list, hence the trailing \x0000. FControl
    /// marks an ActiveX control, FLicensed marks creation as needing a license, and FCanCreate
    /// allows creation with new.
    /// </summary>
    [ComImport, ComSourceInterfaces("VIDEOCAPLib._DVideoCapEvents\x0000"), Guid("AA408ECC-E50B-401F-8036-021E81B9E5A1"), TypeLibType(TypeLibTypeFlags.FControl | TypeLibTypeFlags.FLicensed | TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class VideoCapClass : _DVideoCap, VideoCap, _DVideoCapEvents_Event
    {
        // Methods
        [DispId(-552), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AboutBox();
        /// <summary>
        /// Declaration order here does not follow DispId order (Start is 53, Stop 54, this is 60).
        /// Because calls dispatch by DispId, reordering these members has no effect, but
        /// renumbering them does.
        /// </summary>
        [DispId(60), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ShowVideoFormatPropertyPage();
        [DispId(54), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void Stop();
        /// <summary>
        /// Returns the snapshot as a stdole StdPicture marshalled as an interface pointer. The
        /// runtime wraps it in a callable wrapper that holds a COM reference until that wrapper is
        /// released.
        /// </summary>
        [DispId(63), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern StdPicture SnapShot2Picture();
        /// <summary>
        /// The bitmap comes back as a plain int, so the runtime does no wrapping or lifetime
        /// management for it.
        /// </summary>
        [DispId(64), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int SnapShot2HBITMAP();
        /// <summary>
        /// The file name is passed as a BSTR. A false result arrives as a value rather than an
        /// exception, so it has to be checked.
        /// </summary>
        [DispId(55), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SnapShot([MarshalAs(UnmanagedType.BStr)] string strFileName);
        /// <summary>
        /// JPEG quality is a short, and nothing in this declaration checks its range before the
        /// call.
        /// </summary>
        [DispId(61), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SnapShotJPEG([MarshalAs(UnmanagedType.BStr)] string strFileName, short iJPEGQuality);
        /// <summary>
        /// Width and height are shorts, so callers holding int sizes need an explicit cast, and
        /// values above 32,767 cannot be expressed.
        /// </summary>
        [DispId(66), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void ResizeControl(short iwidth, short iheight);
        [DispId(57), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ScanTVChannels();
        [DispId(67), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void RefreshDevice();
        /// <summary>
        /// The property-page members each return a bool from their own DispId (56 to 60) and take
        /// no arguments.
        /// </summary>
        [DispId(58), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ShowAudioCapturePropertyPage();
        [DispId(59), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ShowCrossbarPropertyPage();
        [DispId(56), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ShowVideoCapturePropertyPage();
        /// <summary>
        /// Pause (62) and Resume (65) are separate dispatch entries; nothing in this declaration
        /// ties them together or enforces a call order.
        /// </summary>
        [DispId(62), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void Pause();
        /// <summary>
        /// The only method in this class that returns a short; the value is passed back unchanged.
        /// </summary>
        [DispId(53), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short Start();
        [DispId(65), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void Resume();
    }

    /// <summary>
    /// Creating this class with new asks COM for this CLSID, which needs the library to be
    /// registered. The class lists IEnumerable again beside IVideoInputs, so one extern
    /// GetEnumerator satisfies both.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("A70FCE9D-3CAF-4BB1-81D1-122378FB2BAC"), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class VideoInputsClass : IVideoInputs, VideoInputs, IEnumerable
    {
        /// <summary>
        /// A single extern method serves as both IVideoInputs.GetEnumerator and
        /// IEnumerable.GetEnumerator, with the same DISPID_NEWENUM and marshaler.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FRestricted), DispId(-4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual extern IEnumerator GetEnumerator();
        [DispId(3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string FindVideoInputName(short index);
        [DispId(2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short FindVideoInput([MarshalAs(UnmanagedType.BStr)] string strVideoInput);
    }

    /// <summary>
    /// Creatable coclass for profile collections; its members carry the same DispIds as
    /// IWMVProfiles, which is what the dispatch calls rely on.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("C074F5D8-D530-45CF-A1DE-B492D499967C"), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class WMVProfilesClass : IWMVProfiles, WMVProfiles, IEnumerable
    {
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")] [DispId(-4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern IEnumerator GetEnumerator();
        /// <summary>
        /// DispId 4 here must stay equal to FindWMVProfileName's DispId on the interface, or calls
        /// through the class and through the interface would reach different members.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(4)]
        public virtual extern string FindWMVProfileName(short index);
        [DispId(3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string FindWMVProfileDesc(short index);
        [DispId(2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short FindWMVProfile([MarshalAs(UnmanagedType.BStr)] string strProfile);
    }

    /// <summary>
    /// Channel collection. FindChannel maps a channel string to a short, and FindChannelNo and
    /// FindChannelSignal both take that short as their index.
    /// </summary>
    [ComImport, Guid("746654CA-9736-47D2-BC77-1A8447AA57D6"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class TVChannelsClass : ITVChannels, TVChannels, IEnumerable
    {
        /// <summary>
        /// The signal reading is returned as an int for the channel at the given index.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int FindChannelSignal(short index);
        [DispId(-4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")] [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        public virtual extern IEnumerator GetEnumerator();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
        public virtual extern short FindChannel([MarshalAs(UnmanagedType.BStr)] string strTVChannel);
        [DispId(3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string FindChannelNo(short index);
    }

    /// <summary>
    /// Creatable coclass for a single compressor, exposing only IVideoCompressor's parameterless
    /// property-page call.
    /// </summary>
    [ComImport, Guid("2D4001B8-FF82-40BC-9D44-6FE62719D870"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class VideoCompressorClass : IVideoCompressor, VideoCompressor
    {
        [DispId(2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ShowPropertyPage();
    }

    /// <summary>
    /// Compressor collection. Besides the name lookup and getter, it exposes property-page members
    /// that take a collection index.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), Guid("36EFD2AC-43C5-497A-959D-24E1C1B42D10"), ComVisible(true)]
    public class VideoCompressorsClass : IVideoCompressors, VideoCompressors, IEnumerable
    {
        [TypeLibFunc(TypeLibFuncFlags.FRestricted), DispId(-4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public virtual extern IEnumerator GetEnumerator();
        [DispId(3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string FindVideoCompressorName(short index);
        [DispId(2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short FindVideoCompressor([MarshalAs(UnmanagedType.BStr)] string strName);
        /// <summary>
        /// Unlike the parameterless ShowPropertyPage on IVideoCompressor (DispId 2), this one takes
        /// an index and uses DispId 4. DispIds are scoped per interface, so the same name with
        /// different numbers is consistent.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ShowPropertyPage(short iIndex);
        /// <summary>
        /// Takes the same short index as ShowPropertyPage and returns its answer as a bool.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool HasPropertyPage(short iIndex);
    }

    /// <summary>
    /// Creatable coclass for format collections; its DispIds repeat those of IVideoFormats.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), Guid("D1BF552D-235F-487D-B886-BEA11B61149B"), ComVisible(true)]
    public class VideoFormatsClass : IVideoFormats, VideoFormats, IEnumerable
    {
        /// <summary>
        /// The attribute lists are split differently from those on the interface, but they carry
        /// the same DISPID_NEWENUM, FRestricted flag and marshaler.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")] [DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        public virtual extern IEnumerator GetEnumerator();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(5)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string FindVideoFormatName(short index);
        [DispId(3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int FindVideoFormatHeight(short index);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
        public virtual extern short FindVideoFormat([MarshalAs(UnmanagedType.BStr)] string strVideoFormat);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(4)]
        public virtual extern int FindVideoFormatWidth(short index);
    }

    /// <summary>
    /// Declared after the class that implements it. C# resolves types across the namespace
    /// regardless of declaration order.
    /// </summary>
    [ComImport, Guid("19534C76-9593-4369-B2EF-7163D0AC5553"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), ComVisible(true)]
    public interface IVideoCompressors : IEnumerable
    {
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.BStr)]
        string FindVideoCompressorName(short index);
        [DispId(2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        short FindVideoCompressor([MarshalAs(UnmanagedType.BStr)] string strName);
        /// <summary>
        /// The index parameter is a short, like every index in this library, so the result of
        /// FindVideoCompressor can be passed in directly.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool ShowPropertyPage(short iIndex);
        [DispId(5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool HasPropertyPage(short iIndex);
        /// <summary>
        /// Restates the enumerator with DISPID_NEWENUM and the IEnumVARIANT marshaler, so foreach
        /// over a compressor collection yields the elements the COM enumerator returns.
        /// </summary>
        [DispId(-4), TypeLibFunc(TypeLibFuncFlags.FRestricted), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
