// Stand-in for the part of the VideoCap ActiveX control's interop assembly (tlbimp output) that 004's
// sources lack: the coclass interfaces, the collection and setting objects, and the properties of _DVideoCap.
// The properties reach the control's own ones by name through IDispatch; the control itself is Windows COM.
using System.Collections;
using System.Reflection;
using VIDEOCAPLib;

namespace VIDEOCAPLib
{
    /// <summary>
    /// Declares no events here, unlike tlbimp's event interface, which declares one event for each
    /// method of the source interface and hooks it to the control's connection point.
    /// </summary>
    public interface _DVideoCapEvents_Event
    {
    }

    /// <summary>
    /// Has no ComImport, Guid or CoClass attribute here, unlike tlbimp's coclass interface, so `new
    /// VideoCap()` does not compile and gives no way to create the COM control.
    /// </summary>
    public interface VideoCap : _DVideoCap, _DVideoCapEvents_Event
    {
    }

    public interface VideoInputs : IVideoInputs
    {
    }

    public interface VideoFormats : IVideoFormats
    {
    }

    public interface WMVProfiles : IWMVProfiles
    {
    }

    public interface VideoCompressor : IVideoCompressor
    {
    }

    public interface VideoCompressors : IVideoCompressors
    {
    }

    public interface ITVChannels : IEnumerable
    {
    }

    public interface TVChannels : ITVChannels
    {
    }

    public interface Devices
    {
    }

    public interface Brightness
    {
    }

    public interface Contrast
    {
    }

    public interface Hue
    {
    }

    public interface Saturation
    {
    }

    public interface Sharpness
    {
    }

    public interface Gamma
    {
    }

    public interface ColorEnable
    {
    }

    public interface WhiteBalance
    {
    }

    public interface BacklightCompensation
    {
    }

    public interface Gain
    {
    }

    public interface Pan
    {
    }

    public interface Tilt
    {
    }

    public interface Roll
    {
    }

    public interface Zoom
    {
    }

    public interface Exposure
    {
    }

    public interface Iris
    {
    }

    public interface Focus
    {
    }

    public interface AudioDevices
    {
    }

    public interface AudioCompressors
    {
    }

    public interface AudioInputPins
    {
    }
}

namespace AxVIDEOCAPLib
{
    /// <summary>
    /// tlbimp declares these as dispinterface members with dispatch ids; here they are C# 14
    /// extension properties on _DVideoCap, so `ocx.Device = 1` still compiles, but every get and
    /// set is a late-bound call by the property's name.
    /// </summary>
    public static class _DVideoCapProperties
    {
        extension(_DVideoCap ocx)
        {
            public short Device { get { return (short)Get(ocx, "Device"); } set { Set(ocx, "Device", value); } }
            public short VideoFormat { get { return (short)Get(ocx, "VideoFormat"); } set { Set(ocx, "VideoFormat", value); } }
            public Devices Devices { get { return (Devices)Get(ocx, "Devices"); } set { Set(ocx, "Devices", value); } }
            public VideoFormats VideoFormats { get { return (VideoFormats)Get(ocx, "VideoFormats"); } set { Set(ocx, "VideoFormats", value); } }
            public VideoCompressors VideoCompressors { get { return (VideoCompressors)Get(ocx, "VideoCompressors"); } set { Set(ocx, "VideoCompressors", value); } }
            public bool CaptureMode { get { return (bool)Get(ocx, "CaptureMode"); } set { Set(ocx, "CaptureMode", value); } }
            public string CaptureFileName { get { return (string)Get(ocx, "CaptureFileName"); } set { Set(ocx, "CaptureFileName", value); } }
            public Brightness Brightness { get { return (Brightness)Get(ocx, "Brightness"); } set { Set(ocx, "Brightness", value); } }
            public Contrast Contrast { get { return (Contrast)Get(ocx, "Contrast"); } set { Set(ocx, "Contrast", value); } }
            public Hue Hue { get { return (Hue)Get(ocx, "Hue"); } set { Set(ocx, "Hue", value); } }
            public Saturation Saturation { get { return (Saturation)Get(ocx, "Saturation"); } set { Set(ocx, "Saturation", value); } }
            public Sharpness Sharpness { get { return (Sharpness)Get(ocx, "Sharpness"); } set { Set(ocx, "Sharpness", value); } }
            public Gamma Gamma { get { return (Gamma)Get(ocx, "Gamma"); } set { Set(ocx, "Gamma", value); } }
            public ColorEnable ColorEnable { get { return (ColorEnable)Get(ocx, "ColorEnable"); } set { Set(ocx, "ColorEnable", value); } }
            public WhiteBalance WhiteBalance { get { return (WhiteBalance)Get(ocx, "WhiteBalance"); } set { Set(ocx, "WhiteBalance", value); } }
            public BacklightCompensation BacklightCompensation { get { return (BacklightCompensation)Get(ocx, "BacklightCompensation"); } set { Set(ocx, "BacklightCompensation", value); } }
            public Gain Gain { get { return (Gain)Get(ocx, "Gain"); } set { Set(ocx, "Gain", value); } }
            public Pan Pan { get { return (Pan)Get(ocx, "Pan"); } set { Set(ocx, "Pan", value); } }
            public Tilt Tilt { get { return (Tilt)Get(ocx, "Tilt"); } set { Set(ocx, "Tilt", value); } }
            public Roll Roll { get { return (Roll)Get(ocx, "Roll"); } set { Set(ocx, "Roll", value); } }
            public Zoom Zoom { get { return (Zoom)Get(ocx, "Zoom"); } set { Set(ocx, "Zoom", value); } }
            public Exposure Exposure { get { return (Exposure)Get(ocx, "Exposure"); } set { Set(ocx, "Exposure", value); } }
            public Iris Iris { get { return (Iris)Get(ocx, "Iris"); } set { Set(ocx, "Iris", value); } }
            public Focus Focus { get { return (Focus)Get(ocx, "Focus"); } set { Set(ocx, "Focus", value); } }
            public AudioDevices AudioDevices { get { return (AudioDevices)Get(ocx, "AudioDevices"); } set { Set(ocx, "AudioDevices", value); } }
            public short AudioDevice { get { return (short)Get(ocx, "AudioDevice"); } set { Set(ocx, "AudioDevice", value); } }
            public bool CaptureAudio { get { return (bool)Get(ocx, "CaptureAudio"); } set { Set(ocx, "CaptureAudio", value); } }
            public short VideoCompressor { get { return (short)Get(ocx, "VideoCompressor"); } set { Set(ocx, "VideoCompressor", value); } }
            public short AudioCompressor { get { return (short)Get(ocx, "AudioCompressor"); } set { Set(ocx, "AudioCompressor", value); } }
            public bool UseVideoCompressor { get { return (bool)Get(ocx, "UseVideoCompressor"); } set { Set(ocx, "UseVideoCompressor", value); } }
            public bool UseAudioCompressor { get { return (bool)Get(ocx, "UseAudioCompressor"); } set { Set(ocx, "UseAudioCompressor", value); } }
            public AudioCompressors AudioCompressors { get { return (AudioCompressors)Get(ocx, "AudioCompressors"); } set { Set(ocx, "AudioCompressors", value); } }
            public bool ShowPreview { get { return (bool)Get(ocx, "ShowPreview"); } set { Set(ocx, "ShowPreview", value); } }
            public bool CaptureVideo { get { return (bool)Get(ocx, "CaptureVideo"); } set { Set(ocx, "CaptureVideo", value); } }
            public bool AspectRatio { get { return (bool)Get(ocx, "AspectRatio"); } set { Set(ocx, "AspectRatio", value); } }
            public uint BackgroundColor { get { return (uint)Get(ocx, "BackgroundColor"); } set { Set(ocx, "BackgroundColor", value); } }
            public TVChannels TVChannels { get { return (TVChannels)Get(ocx, "TVChannels"); } set { Set(ocx, "TVChannels", value); } }
            public short CountryCode { get { return (short)Get(ocx, "CountryCode"); } set { Set(ocx, "CountryCode", value); } }
            public short Channel { get { return (short)Get(ocx, "Channel"); } set { Set(ocx, "Channel", value); } }
            public bool TVMute { get { return (bool)Get(ocx, "TVMute"); } set { Set(ocx, "TVMute", value); } }
            public VideoInputs VideoInputs { get { return (VideoInputs)Get(ocx, "VideoInputs"); } set { Set(ocx, "VideoInputs", value); } }
            public short VideoInput { get { return (short)Get(ocx, "VideoInput"); } set { Set(ocx, "VideoInput", value); } }
            public WMVProfiles WMVProfiles { get { return (WMVProfiles)Get(ocx, "WMVProfiles"); } set { Set(ocx, "WMVProfiles", value); } }
            public short WMVProfile { get { return (short)Get(ocx, "WMVProfile"); } set { Set(ocx, "WMVProfile", value); } }
            public bool OutputWMV { get { return (bool)Get(ocx, "OutputWMV"); } set { Set(ocx, "OutputWMV", value); } }
            public short VideoStandard { get { return (short)Get(ocx, "VideoStandard"); } set { Set(ocx, "VideoStandard", value); } }
            public short FrameRate { get { return (short)Get(ocx, "FrameRate"); } set { Set(ocx, "FrameRate", value); } }
            public string WMVCustomFileName { get { return (string)Get(ocx, "WMVCustomFileName"); } set { Set(ocx, "WMVCustomFileName", value); } }
            public string LicenseKey { get { return (string)Get(ocx, "LicenseKey"); } set { Set(ocx, "LicenseKey", value); } }
            public uint ControlBackColor { get { return (uint)Get(ocx, "ControlBackColor"); } set { Set(ocx, "ControlBackColor", value); } }
            public short AudioInputPin { get { return (short)Get(ocx, "AudioInputPin"); } set { Set(ocx, "AudioInputPin", value); } }
            public AudioInputPins AudioInputPins { get { return (AudioInputPins)Get(ocx, "AudioInputPins"); } set { Set(ocx, "AudioInputPins", value); } }
        }

        private static object Get(_DVideoCap ocx, string name)
        {
            // Type.InvokeMember on a COM object reaches the property through IDispatch by name; if
            // the object has no member of that name, the call throws. The getters unbox the
            // result, so a short property needs a boxed short back, not a boxed int.
            return ocx.GetType().InvokeMember(name, BindingFlags.GetProperty, null, ocx, null);
        }

        private static void Set(_DVideoCap ocx, string name, object value)
        {
            // The value goes in boxed as the single argument, so the control receives a short,
            // bool, uint or string property as a VT_I2, VT_BOOL, VT_UI4 or BSTR variant.
            ocx.GetType().InvokeMember(name, BindingFlags.SetProperty, null, ocx, new[] { value });
        }
    }
}
