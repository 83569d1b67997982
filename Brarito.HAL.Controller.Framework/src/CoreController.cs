using System;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// The CoreController class provides the abstration needed by the MES class to
    /// interact with the CoreServer class.
    /// </summary>
    internal class CoreController : IDisposable
    {
        /// <summary>
        /// Executes a single command against the controller.
        /// </summary>
        /// <param name="type">The type of command to run.</param>
        /// <returns>The resulting response.</returns>
        internal static CoreResponse ExecuteSingleControllerCommand(CommandType type)
        {
            // Each call uses a fresh controller that is disposed at once; the command is sent
            // without waiting on the board's default port.
            using (CoreController controller = new CoreController())
            {
                return controller.SendCommand(new CoreCommand(type, false, null, SerialBoard.Instance.Port, null));
            }
        }

        /// <summary>
        /// Creates a 'waitable' command to the command port.
        /// </summary>
        /// <param name="type">The command to execute.</param>
        /// <param name="timeout">How long to wait for a result or the board to report itself as idle.</param>
        /// <returns>A response message from the core controller.</returns>
        internal static CoreResponse ExecuteSingleWaitableCommand(CommandType type, int timeout)
        {
            using (CoreController controller = new CoreController())
            {
                // Waits up to the timeout for a result or for the board to report itself idle.
                return controller.SendCommand(new CoreCommand(type, true, timeout, SerialBoard.Instance.Port, null));
            }
        }

        /// <summary>
        /// Executes a core command directly against the controller interface.
        /// </summary>
        /// <param name="command">The command to exectute.</param>
        /// <returns>A response message from the core controller.</returns>
        internal static CoreResponse ExecuteCoreCommand(CoreCommand command)
        {
            using (CoreController controller = new CoreController())
            {
                return controller.SendCommand(command);
            }
        }

        /// <summary>
        /// Creates a new instance of the CoreController class.
        /// </summary>
        private CoreController() { /* Empty Constructor. */ }

        /// <summary>
        /// Disposes and cleans up the instance.
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// Tries to send a command to the CoreServer.
        /// </summary>
        /// <param name="command">The command to send.</param>
        /// <returns>The resulting response,</returns>
        private CoreResponse SendCommand(CoreCommand command)
        {
            // With no port configured the command fails as a communication error instead of
            // throwing.
            if ( command.Port == null )
            {
                return CoreResponse.MakeErrorResponse();
            }
            if ( !command.Port.Open() )
            {
                LogHelper.Instance.Log(String.Format("CoreController: unable to open port {0}.", command.Port.Name), LogEntryType.Error);
                var response = CoreResponse.MakeErrorResponse();
                // The extra diagnostic is set only when the failed port is the main controller
                // port.
                if ( command.Port.Name == ControllerConfiguration.Instance.ControllerPortName )
                {
                    response.CommErrorDiagnostic = "SER board not responsive.";
                }
                return response;
            }
            try
            {
                // Any exception from the board is logged and turned into an error response, so
                // callers only ever check CommunicationError.
                return command.Execute();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(String.Format("CoreController.SendCommands on port {0} caught an exception.", command.Port.Name), ex);
                return CoreResponse.MakeErrorResponse();
            }
        }
    }
}
