// Replacement for VistaDB.Provider (the VistaDB ADO.NET provider): only the members that
// Brarito.HAL.DataStorage and Brarito.Rental.Data call. SQLite keeps the data, in the same file.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace VistaDB.Provider
{
    /// <summary>
    /// Maps the VistaDB provider calls onto Mono.Data.Sqlite: VistaDBConnection wraps a
    /// SqliteConnection on the same file path, commands and adapters build Sqlite objects on that
    /// inner connection after stripping a leading SET OPTIMIZATION statement, and the reader turns
    /// SQLite's Int64 values into Int32 and Boolean.
    /// </summary>
    public sealed class VistaDBConnection : IDisposable
    {
        private static readonly Regex DataSource = new Regex(@"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);

        public VistaDBConnection(string connectionString)
        {
            // Only the Data Source value is kept, with backslashes turned into the platform
            // separator; any other keys in the connection string are dropped here, whereas VistaDB
            // applies them.
            string path = DataSource.Match(connectionString).Groups[1].Value.Trim().Replace('\\', Path.DirectorySeparatorChar);
            Inner = new SqliteConnection("Data Source=" + path);
        }

        internal SqliteConnection Inner { get; private set; }

        public void Open()
        {
            Inner.Open();
        }

        public DataTable GetTableSchema(string tableName)
        {
            using (SqliteCommand command = new SqliteCommand("SELECT * FROM [" + tableName.Replace("]", "]]") + "] LIMIT 0", Inner))
            using (SqliteDataReader reader = command.ExecuteReader())
                return reader.GetSchemaTable();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class VistaDBCommand : IDisposable
    {
        // VistaDB-only statements that SQLite doesn't know.
        private static readonly Regex VistaDBOnly = new Regex(@"^\s*SET\s+OPTIMIZATION\s+\w+\s*;", RegexOptions.IgnoreCase);

        public VistaDBCommand()
        {
        }

        public VistaDBCommand(string commandText, VistaDBConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public VistaDBConnection Connection { get; set; }

        internal static string Translate(string sql)
        {
            // Without Multiline, ^ matches only at the start of the text, so at most one statement
            // is removed; VistaDB would run it, where SQLite would reject it.
            return VistaDBOnly.Replace(sql, string.Empty);
        }

        private SqliteCommand Make()
        {
            return new SqliteCommand(Translate(CommandText), Connection.Inner);
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = Make())
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// SQLite gives integers as Int64; VistaDB gives COUNT and INT columns as Int32.
        /// </summary>
        public object ExecuteScalar()
        {
            using (SqliteCommand command = Make())
            {
                object value = command.ExecuteScalar();
                if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                    return (int)(long)value;
                return value;
            }
        }

        public VistaDBDataReader ExecuteReader()
        {
            SqliteCommand command = Make();
            return new VistaDBDataReader(command, command.ExecuteReader());
        }

        public void Dispose()
        {
        }
    }

    public sealed class VistaDBDataReader : IDisposable
    {
        private readonly SqliteCommand m_command;
        private readonly SqliteDataReader m_reader;

        internal VistaDBDataReader(SqliteCommand command, SqliteDataReader reader)
        {
            m_command = command;
            m_reader = reader;
        }

        public bool Read()
        {
            return m_reader.Read();
        }

        public bool IsDBNull(int i)
        {
            return m_reader.IsDBNull(i);
        }

        public int GetInt32(int i)
        {
            return Convert.ToInt32(m_reader.GetInt64(i));
        }

        public long GetInt64(int i)
        {
            return m_reader.GetInt64(i);
        }

        public bool GetBoolean(int i)
        {
            return m_reader.GetInt64(i) != 0;
        }

        /// <summary>
        /// Any column reads as text (VistaDB's reader does so), and NULL as null.
        /// </summary>
        public string GetString(int i)
        {
            if (m_reader.IsDBNull(i))
                return null;
            object value = m_reader.GetFieldType(i) == typeof(DateTime) ? m_reader.GetString(i) : m_reader.GetValue(i);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Dates are written as text in the current culture, as the callers format them.
        /// </summary>
        public DateTime GetDateTime(int i)
        {
            return DateTime.Parse(m_reader.GetString(i), CultureInfo.CurrentCulture);
        }

        public void Dispose()
        {
            m_reader.Dispose();
            m_command.Dispose();
        }
    }

    public sealed class VistaDBDataAdapter : IDisposable
    {
        private readonly SqliteDataAdapter m_adapter;

        public VistaDBDataAdapter(string selectCommandText, VistaDBConnection connection)
        {
            m_adapter = new SqliteDataAdapter(VistaDBCommand.Translate(selectCommandText), connection.Inner);
        }

        public int Fill(DataTable dataTable)
        {
            return m_adapter.Fill(dataTable);
        }

        public void Dispose()
        {
            m_adapter.Dispose();
        }
    }
}
