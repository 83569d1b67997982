using Newtonsoft.Json;

namespace KioskClientService.API.Services.HttpQueue
{
    /// <summary>
    /// Marker Interface used to indicate whether Request can be
    /// replayed.
    /// Generic Code can check for this Marker to determine whether a queued
    /// Request should be replayed
    /// </summary>
    public interface IReplayableApiCall
    {
        /// <summary>
        /// A get-only flag, marked to be left out of serialized JSON.
        /// </summary>
        [JsonIgnore]
        bool Replayable { get; }
    }
}
