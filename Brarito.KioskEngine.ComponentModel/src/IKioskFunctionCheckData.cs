using System;

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// One kiosk function check as the HAL recorded it.
    /// </summary>
    public interface IKioskFunctionCheckData
    {
        string CameraDriverTestResult { get; }
        string InitTestResult { get; }
        string SnapDecodeTestResult { get; }
        string TouchscreenDriverTestResult { get; }
        string TrackTestResult { get; }
        string VendDoorTestResult { get; }
        string VerticalSlotTestResult { get; }
        DateTime Timestamp { get; }
        string UserIdentifier { get; }
    }
}
