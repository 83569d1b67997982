using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Brarito.KioskEngine.Environment.CardDataReader
{
    /// <summary>
    /// Finds a USB magnetic card reader (MagTek, vendor 0801, or ID TECH, vendor 0ACD) among the attached HID
    /// devices: on Windows the devices the HID USB driver has now, elsewhere the USB devices the system lists.
    /// </summary>
    public static class CardReaderDetector
    {
        private static readonly string[] Vendors = { "0801", "0ACD" };

        public static bool IsUSBCardReaderAttached()
        {
            using (RegistryKey hid = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\HidUsb\Enum"))
            {
                if (hid != null)
                    return hid.GetValueNames().Select(n => Convert.ToString(hid.GetValue(n))).Any(d => Vendors.Any(v => d.IndexOf("VID_" + v, StringComparison.OrdinalIgnoreCase) >= 0));
            }
            const string usb = "/sys/bus/usb/devices";
            return Directory.Exists(usb) && Directory.GetDirectories(usb).Select(d => Path.Combine(d, "idVendor"))
                .Any(f => File.Exists(f) && Vendors.Contains(File.ReadAllText(f).Trim().ToUpperInvariant()));
        }
    }
}
