using System;
using VistaDB.Provider;

namespace Brarito.HAL.DataStorage
{
    public interface IDataReader
    {
        bool ReadBoolean(int idx);
        int ReadInt(int idx);
        long ReadInt64(int idx);
        string ReadString(int idx);
        DateTime? ReadDateTime(int idx);
        bool IsNull(int idx);
    }

    /// <summary>
    /// Wraps a VistaDB reader so callbacks only ever see the IDataReader interface.
    /// </summary>
    class VistaDBReader : IDataReader
    {
        private VistaDBDataReader m_reader = null;

        /// <summary>
        /// Read an integer from the given reader.
        /// </summary>
        /// <param name="idx">The 0-based column index.</param>
        /// <returns>The integer value.</returns>
        public int ReadInt(int idx)
        {
            // Throws if the column is DB null; check IsNull first, except when using ReadDateTime.
            return m_reader.GetInt32(idx);
        }

        /// <summary>
        /// Read a bool value
        /// </summary>
        /// <param name="idx">The 0-based column index.</param>
        /// <returns>The boolean value.</returns>
        public bool ReadBoolean(int idx)
        {
            return m_reader.GetBoolean(idx);
        }

        /// <summary>
        /// Read a 64bit integer value.
        /// </summary>
        /// <param name="idx">The 0-based column index.</param>
        /// <returns>The 64bit integer.</returns>
        public Int64 ReadInt64(int idx)
        {
            return m_reader.GetInt64(idx);
        }

        /// <summary>
        /// Read a string value.
        /// </summary>
        /// <param name="idx">The 0-based column index.</param>
        /// <returns>The string instance.</returns>
        public string ReadString(int idx)
        {
            return m_reader.GetString(idx);
        }

        /// <summary>
        /// Read a date/time value.
        /// </summary>
        /// <param name="idx">The 0-based column index.</param>
        /// <returns>The date/time instance.</returns>
        public DateTime? ReadDateTime(int idx)
        {
            // This is the only reader that maps DB null to a value; here it becomes null instead
            // of throwing.
            return m_reader.IsDBNull(idx) ? (DateTime?)null : m_reader.GetDateTime(idx);
        }

        public bool IsNull(int idx)
        {
            return m_reader.IsDBNull(idx);
        }

        internal VistaDBReader(VistaDBDataReader reader)
        {
            m_reader = reader;
        }
    }
}
