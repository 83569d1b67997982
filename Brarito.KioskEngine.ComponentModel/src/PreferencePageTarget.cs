/*
 * Names what a preference page targets: all devices, the machine or the user.
 */
namespace Brarito.KioskEngine.ComponentModel
{
    public enum PreferencePageTarget
    {
        AllDevices,
        Machine,
        User
    }
}
