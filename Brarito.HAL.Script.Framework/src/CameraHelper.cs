using System;
using Brarito.HAL.Core;

namespace Brarito.HAL.Script.Framework
{
    /// <summary>
    /// Keeps the camera on for a read: starts it if it is off and waits the given wake-up time, and
    /// stops it again on Dispose if it was started here.
    /// </summary>
    public class CameraHelper : IDisposable
    {
        private readonly bool m_started;

        /// <summary>
        /// The camera plug-in the HAL loaded.
        /// </summary>
        public static ICameraPlugin Camera { get; set; }

        public CameraHelper(int wakeupPause)
        {
            if (Camera.IsRunning)
                return;
            m_started = Camera.Start();
            if (m_started)
                PerfFunctions.Wait(wakeupPause);
        }

        public void Dispose()
        {
            if (m_started)
                Camera.Stop();
        }
    }
}
