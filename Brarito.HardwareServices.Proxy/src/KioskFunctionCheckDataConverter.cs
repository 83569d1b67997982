/*
 * Adapts a HAL kiosk function check result to the KioskEngine IKioskFunctionCheckData interface.
 * Each property read is forwarded to the wrapped object, so values reflect that object at the time
 * of the read, not at construction. Results stay strings; nothing is parsed or converted here.
 */
using System;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.HardwareServices.Proxy
{
    public class KioskFunctionCheckDataConverter : IKioskFunctionCheckData
    {
        HAL.Component.Model.IKioskFunctionCheckData _kfcData;

        /// <summary>
        /// kfcData is stored without a null check, so a null argument makes every later property
        /// read throw NullReferenceException.
        /// </summary>
        public KioskFunctionCheckDataConverter(HAL.Component.Model.IKioskFunctionCheckData kfcData) 
        {
            _kfcData = kfcData;
        }

        public string CameraDriverTestResult
        {
            get { return _kfcData.CameraDriverTestResult; }
        }

        public string InitTestResult
        {
            get { return _kfcData.InitTestResult; }
        }

        public string SnapDecodeTestResult
        {
            get { return _kfcData.SnapDecodeTestResult; }
        }

        public DateTime Timestamp
        {
            get { return _kfcData.Timestamp; }
        }

        public string TouchscreenDriverTestResult
        {
            get { return _kfcData.TouchscreenDriverTestResult; }
        }

        public string TrackTestResult
        {
            get { return _kfcData.TrackTestResult; }
        }

        public string UserIdentifier
        {
            get { return _kfcData.UserIdentifier; }
        }

        public string VendDoorTestResult
        {
            get { return _kfcData.VendDoorTestResult; }
        }

        public string VerticalSlotTestResult
        {
            get { return _kfcData.VerticalSlotTestResult; }
        }
    }
}
