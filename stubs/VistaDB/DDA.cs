// Replacement for VistaDB's direct data access (DDA) engine: only opening and closing a database
// file, which is all Brarito.Rental.Data does with it.
using System;
using VistaDB.Provider;

namespace VistaDB
{
    /// <summary>
    /// Opens a database file through the SQLite-backed VistaDBConnection; OpenDatabase ignores the
    /// open mode and password, and disposing the engine object does nothing.
    /// </summary>
    public enum VistaDBDatabaseOpenMode
    {
        ExclusiveReadWrite,
        ExclusiveReadOnly,
        NonexclusiveReadWrite,
        NonexclusiveReadOnly
    }
}

namespace VistaDB.DDA
{
    public interface IVistaDBDatabase : IDisposable
    {
    }

    public interface IVistaDBDDA : IDisposable
    {
        IVistaDBDatabase OpenDatabase(string fileName, VistaDBDatabaseOpenMode mode, string password);
    }

    public static class VistaDBEngine
    {
        public static class Connections
        {
            public static IVistaDBDDA OpenDDA()
            {
                return new DirectAccess();
            }
        }

        private sealed class DirectAccess : IVistaDBDDA
        {
            public IVistaDBDatabase OpenDatabase(string fileName, VistaDBDatabaseOpenMode mode, string password)
            {
                VistaDBConnection connection = new VistaDBConnection("Data Source=" + fileName);
                connection.Open();
                return new Database(connection);
            }

            public void Dispose()
            {
            }
        }

        private sealed class Database : IVistaDBDatabase
        {
            private readonly VistaDBConnection m_connection;

            public Database(VistaDBConnection connection)
            {
                m_connection = connection;
            }

            public void Dispose()
            {
                m_connection.Dispose();
            }
        }
    }
}
