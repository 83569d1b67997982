/*
 * Finds a USB device by vendor and product ID among the USB instance IDs Windows reports, then
 * restarts it by disabling and re-enabling its device node through cfgmgr32. DeviceDescriptor
 * builds the hardware ID prefix to match against. ResetDriver does the search and the restart, and
 * returns false when no instance matches or any call fails. The P/Invoke declarations make this
 * Windows-only.
 */
using System;
using System.Runtime.InteropServices;

namespace Brarito.HAL.Core
{
    public class DeviceDescriptor
    {
        public DeviceDescriptor(string vendorId, string productId, string friendlyName)
        {
            VendorId = vendorId;
            ProductId = productId;
            FriendlyName = friendlyName;
        }

        public string VendorId { get; private set; }

        public string ProductId { get; private set; }

        public string FriendlyName { get; private set; }

        public string HardwareId
        {
            // Vendor ABCD and product 1234 give USB\VID_ABCD&PID_1234, and every instance ID of
            // that device begins with this prefix.
            get { return string.Format(@"USB\VID_{0}&PID_{1}", VendorId, ProductId); }
        }
    }

    /// <summary>
    /// Restarts a device's driver (disable, then enable) through the Windows configuration manager (cfgmgr32).
    /// </summary>
    public class DeviceHelper : IDisposable
    {
        /// <summary>
        /// The value cfgmgr32 functions return on success; each call's result is compared with it.
        /// </summary>
        private const int CR_SUCCESS = 0;
        private const int CM_LOCATE_DEVNODE_NORMAL = 0;

        [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
        private static extern int CM_Locate_DevNode(out int devInst, string deviceId, int flags);

        [DllImport("cfgmgr32.dll")]
        private static extern int CM_Disable_DevNode(int devInst, int flags);

        [DllImport("cfgmgr32.dll")]
        private static extern int CM_Enable_DevNode(int devInst, int flags);

        [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
        private static extern int CM_Get_Device_ID_List(string filter, char[] buffer, int length, int flags);

        [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
        private static extern int CM_Get_Device_ID_List_Size(out int length, string filter, int flags);

        /// <summary>
        /// Restricts the ID list to devices under the named enumerator, here "USB".
        /// </summary>
        private const int CM_GETIDLIST_FILTER_ENUMERATOR = 1;

        public bool ResetDriver(DeviceDescriptor descriptor)
        {
            try
            {
                int length;
                // The size is fetched first so the buffer, counted in characters, can hold the
                // whole list.
                if (CM_Get_Device_ID_List_Size(out length, "USB", CM_GETIDLIST_FILTER_ENUMERATOR) != CR_SUCCESS)
                    return false;
                char[] buffer = new char[length];
                if (CM_Get_Device_ID_List("USB", buffer, length, CM_GETIDLIST_FILTER_ENUMERATOR) != CR_SUCCESS)
                    return false;
                // The list is null-separated IDs ending in an extra null; RemoveEmptyEntries drops
                // the empty pieces that splitting leaves.
                foreach (string id in new string(buffer).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // A case-insensitive prefix match, so any instance ID of this vendor and
                    // product pair matches, whatever follows the prefix.
                    if (!id.StartsWith(descriptor.HardwareId, StringComparison.OrdinalIgnoreCase))
                        continue;
                    int devInst;
                    if (CM_Locate_DevNode(out devInst, id, CM_LOCATE_DEVNODE_NORMAL) != CR_SUCCESS)
                        return false;
                    // Only the first matching device is handled; because of &&, enabling runs only
                    // after a successful disable.
                    return CM_Disable_DevNode(devInst, 0) == CR_SUCCESS && CM_Enable_DevNode(devInst, 0) == CR_SUCCESS;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(string.Format("Unable to reset the driver of {0}.", descriptor.FriendlyName), ex);
            }
            // Reached when no ID matched or when an exception was logged.
            return false;
        }

        /// <summary>
        /// Holds no resources, so Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
