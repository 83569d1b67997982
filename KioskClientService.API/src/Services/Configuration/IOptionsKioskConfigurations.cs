namespace KioskClientService.API.Services.Configuration
{
    /// <summary>
    /// The kiosk configuration read once for the process.
    /// </summary>
    public interface IOptionsKioskConfiguration : IKioskConfiguration
    {
    }

    /// <summary>
    /// The kiosk configuration as it stands at the start of the current scope.
    /// </summary>
    public interface IOptionsSnapshotKioskConfiguration : IKioskConfiguration
    {
    }

    /// <summary>
    /// The kiosk configuration as it stood when the monitor handed it out.
    /// </summary>
    public interface IOptionsMonitorKioskConfiguration : IKioskConfiguration
    {
    }
}
