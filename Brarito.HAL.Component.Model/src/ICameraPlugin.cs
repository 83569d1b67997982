/*
 * Contract for a camera plug-in: configured from a property map, started, snapped to a file, then
 * stopped.
 */
using System.Collections.Generic;

namespace Brarito.HAL.Component.Model
{
    public interface ICameraPlugin
    {
        bool IsRunning { get; }

        bool SupportsReset { get; }

        bool Start();

        void Snap(string file);

        bool Stop();

        void InitWithProperties(IDictionary<string, object> properties);
    }
}
