namespace KioskClientService.API.Services.ProxyApi
{
    /// <summary>
    /// Byte-backed, so values run from 0 to 255. Values 14 to 16 are unassigned, and the shared
    /// values match ProfileData.Formats.
    /// </summary>
    public enum Formats : byte
    {
        NotSet = 0,
        DVD = 1,
        Bluray = 2,
        Xbox360 = 3,
        PS2 = 4,
        PS3 = 5,
        PSP = 6,
        Wii = 7,
        DS = 8,
        PC = 9,
        WiiU = 10,
        PS4 = 11,
        XboxOne = 12,
        Other = 13, // should be explicitly flagged if it can't fit into another category
        DigitalCode = 17,
        NintendoSwitch = 18,
        _4KUHD = 19,
    }
}
