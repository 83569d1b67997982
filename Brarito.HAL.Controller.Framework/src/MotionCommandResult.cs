/*
 * Holds a motion command's outcome: success, the raw response text, and whether communication
 * failed.
 */
namespace Brarito.HAL.Controller.Framework
{
    internal class MotionCommandResult
    {
        #region Properties

        internal bool Success { get; set; }
        internal string RawResponse { get; set; }
        internal bool CommunicationError { get; set; }

        #endregion
    }
}
