namespace KioskClientService.API.Services.App
{
    /// <summary>
    /// Marks a class that the persistent data cache stores on disk.
    /// </summary>
    public interface IPersistentData
    {
    }
}
