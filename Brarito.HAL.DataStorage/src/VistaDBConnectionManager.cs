using System;
using System.Threading;
using VistaDB.Provider;

namespace Brarito.HAL.DataStorage
{
    /// <summary>
    /// Holds one shared open connection that every helper call reuses until it is closed.
    /// </summary>
    public sealed class VistaDBConnectionManager : IDisposable
    {
        private object m_lock = new object();

        internal VistaDBConnection Connection { get; private set; }
        private bool CloseConnectionOnDispose { get; set; }

        public VistaDBConnectionManager(bool closeOnDispose)
        {
            CloseConnectionOnDispose = closeOnDispose;
        }

        public void Dispose()
        {
            lock (m_lock)
            {
                // With closeOnDispose false, each using block in the helper leaves the connection
                // open for the next call; with true, every helper call opens and then disposes the
                // connection.
                if (CloseConnectionOnDispose)
                {
                    Connection.Dispose();
                    Connection = null;
                }                
            }
            // Ends the use that Connect began.
            Monitor.Exit(m_lock);
        }

        /// <summary>
        /// Begins a use of the shared connection, which its Dispose ends: the threads of the service (its commands
        /// and its jobs) use the connection one at a time.
        /// </summary>
        public VistaDBConnectionManager Connect(string connectionString)
        {
            Monitor.Enter(m_lock);
            try
            {
                // Opens only when no connection is held, so repeated calls share the first one; one
                // that failed to open is not held.
                if (null == Connection)
                {
                    var connection = new VistaDBConnection(connectionString);
                    connection.Open();
                    Connection = connection;
                }

                return this;
            }
            catch
            {
                Monitor.Exit(m_lock);
                throw;
            }
        }

        /// <summary>
        /// This method is used to close the connection to the VistaDB database
        /// when we no longer need it. The force parameter is ignored at this time
        /// in lieu of possibly needing it in the future.
        /// </summary>
        /// <param name="force">Ignored at this time.</param>
        public void Close(bool force)
        {
            lock (m_lock)
            {
                // The property is cleared too, so a later Connect opens a new connection.
                if (null != Connection)
                {
                    Connection.Dispose();
                    Connection = null;
                }
            }
        }
    }
}
