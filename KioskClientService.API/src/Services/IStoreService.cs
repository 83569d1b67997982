using KioskClientService.API.App;

namespace KioskClientService.API.Services
{
    /// <summary>
    /// Parameters to identify the store running the Client API
    /// </summary>
    public interface IStoreService
    {
        /// <summary>
        /// The other members describe where data and the service binary live.
        /// </summary>
        long KioskId { get; }

        /// <summary>
        /// Where the data collected by the Client API is stored. Ends with a path separator.
        /// </summary>
        string DataPath { get; }

        /// <summary>
        /// Where the Client API is running. Ends with a path separator.
        /// </summary>
        /// <remarks>This is hard(er) to change than the data path, as this is also how Windows finds the Windows Service executable.
        /// That ChangeService + New ServiceName is the approach needed to change the service binary path.</remarks>
        string RunningPath { get; }
    }
}
