/*
 * Read-only results of a kiosk function check, one text result per test (camera driver, init,
 * snap-decode, touchscreen driver, track, vend door, vertical slot), stamped with a time and a
 * user identifier.
 */
using System;

namespace Brarito.HAL.Component.Model
{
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
