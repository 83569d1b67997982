using System;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// Raised when the controller cannot be configured.
    /// </summary>
    public class ControllerConfigurationException : Exception
    {
        public ControllerConfigurationException()
        {
        }

        /// <summary>
        /// Carries a message describing why configuration failed.
        /// </summary>
        public ControllerConfigurationException( string msg ) : base( msg )
        {
        }
    }
}
