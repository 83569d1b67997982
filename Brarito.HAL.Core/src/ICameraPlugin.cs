using System.Collections.Generic;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// The contract a camera plug-in meets: start, stop, take a snapshot, and configure from a
    /// property map.
    /// </summary>
    public interface ICameraPlugin
    {
        bool IsRunning { get; }

        bool SupportsReset { get; }

        bool Start();

        /// <summary>
        /// DataMatrixHelper treats the result as an image file path and treats null as no capture.
        /// </summary>
        string Snap();

        bool Stop();

        void InitWithProperties(IDictionary<string, object> props);
    }
}
