// Stand-in for the payment-terminal SDK's communication settings types (the SDK is not served).
// Only the types that 014 names; no member of them is called.
namespace RBA_SDK_ComponentModel
{
    public struct SETTINGS_ETHERNET
    {
    }

    public struct SETTINGS_RS232
    {
    }

    public struct SETTINGS_USB_HID
    {
    }

    public struct SETTINGS_BLUETOOTH
    {
    }
}
