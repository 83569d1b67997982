using System;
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
        }

        public VistaDBConnectionManager Connect(string connectionString)
        {
            lock (m_lock)
            {
                // Opens only when no connection is held, so repeated calls share the first one.
                if (null == Connection)
                {
                    Connection = new VistaDBConnection(connectionString);
                    Connection.Open();
                }

                return this;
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
