using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Brarito.HAL.Core;
using VistaDB;
using VistaDB.Provider;
using VistaDB.DDA;

namespace Brarito.HAL.DataStorage
{
    /// <summary>
    /// Runs SQL against one VistaDB file through a connection manager, which may be shared with
    /// other helpers.
    /// </summary>
    public sealed class VistaDBHelper
    {
        public delegate void HandleSelectResult(IDataReader reader);

        private VistaDBConnectionManager ConnManager { get; set; }
        private string DataSource { get; set; }
        private string ConnectionString { get; set; }

        public bool Update(string update)
        {
            using (VistaDBConnectionManager mgr = ConnManager.Connect(ConnectionString))
            {
                using (VistaDBCommand command = new VistaDBCommand())
                {
                    command.CommandText = update;
                    command.Connection = mgr.Connection;

                    // Success requires exactly one affected row; zero or several rows count as
                    // failure and are logged.
                    bool success = (1 == command.ExecuteNonQuery());

                    if (!success)
                        LogHelper.Instance.Log("WARNING: VistaDBHelper.Update returned false.");

                    return success;
                }
            }
        }

        public int BulkUpdate(List<string> update)
        {
            int processed = 0;
            using (VistaDBConnectionManager mgr = ConnManager.Connect(ConnectionString))
            {
                foreach (string u in update)
                {
                    using (VistaDBCommand command = new VistaDBCommand())
                    {
                        command.CommandText = u;
                        command.Connection = mgr.Connection;

                        // Each statement counts only when it changes exactly one row; the caller
                        // compares the total with the list size to detect a partial batch.
                        if (1 == command.ExecuteNonQuery())
                            processed++;
                    }
                }
            }

            return processed;
        }

        public bool Insert(string insert)
        {
            using (VistaDBConnectionManager mgr = ConnManager.Connect(ConnectionString))
            {
                using (VistaDBCommand command = new VistaDBCommand())
                {
                    command.CommandText = insert;
                    command.Connection = mgr.Connection;

                    return (1 == command.ExecuteNonQuery());
                }
            }
        }

        public int BulkInsert(List<string> inserts)
        {
            int processed = 0;

            using (VistaDBConnectionManager mgr = ConnManager.Connect(ConnectionString))
            {
                foreach (string i in inserts)
                {
                    using (VistaDBCommand command = new VistaDBCommand())
                    {
                        command.CommandText = i;
                        command.Connection = mgr.Connection;
                        
                        if (1 == command.ExecuteNonQuery())
                            processed++;
                    }
                }
            }

            return processed;
        }

        public int Delete(string deleteQuery)
        {
            using (VistaDBConnectionManager mgr = ConnManager.Connect(ConnectionString))
            {
                using (VistaDBCommand command = new VistaDBCommand())
                {
                    command.CommandText = deleteQuery;
                    command.Connection = mgr.Connection;

                    // Returns the raw affected-row count, unlike Update and Insert, which reduce
                    // it to a one-row check.
                    return command.ExecuteNonQuery();
                }
            }
        }

        public int BulkDelete(List<string> removes)
        {
            int processed = 0;
            using (VistaDBConnectionManager mgr = ConnManager.Connect(ConnectionString))
            {
                foreach (string rem in removes)
                {
                    using (VistaDBCommand command = new VistaDBCommand())
                    {
                        command.CommandText = rem;
                        command.Connection = mgr.Connection;

                        if (1 == command.ExecuteNonQuery())
                            processed++;
                    }

                }                
            }

            return processed;
        }

        public bool RowExists(string query)
        {
            int objCount = 0;

            using (VistaDBConnectionManager mgr = ConnManager.Connect(ConnectionString))
            {
                using (VistaDBCommand cmd = new VistaDBCommand())
                {
                    cmd.CommandText = query;
                    cmd.Connection = mgr.Connection;
                    // The cast assumes the query returns a single integer, such as a COUNT;
                    // one or more matching rows return true.
                    objCount = (int)cmd.ExecuteScalar();
                }
            }

            return (objCount >= 1);
        }

        public int GetTableRowCount(string query)
        {
            int objCount = -1;
            // Opens its own connection instead of the shared one. With Open
            // Mode=ExclusiveReadWrite this may fail while the shared connection to the same file
            // is still open.
            using (VistaDBConnection conn = new VistaDBConnection(ConnectionString))
            {
                conn.Open();
                using (VistaDBCommand cmd = new VistaDBCommand())
                {
                    cmd.CommandText = query;
                    cmd.Connection = conn;
                    objCount = (int)cmd.ExecuteScalar();
                }
            }

            return objCount;
        }

        /// <summary>
        /// This method is used to check if a given table name exists in the 
        /// database.
        /// </summary>
        /// <param name="name">The name of the table to query for.</param>
        /// <returns>Returns true when the table name exists within the database; false otherwise.</returns>
        public bool TableExists(string name)
        {
            return TableExistsInner(name);
        }

        /// <summary>
        /// This method is used to create a new table in the database using the given 
        /// createQuery.
        /// </summary>
        /// <param name="createQuery">The query needed to create the table.</param>
        /// <returns>Returns true when the CreateTable operation succeeds; false otherwise.</returns>
        public bool CreateTable(string createQuery)
        {
            // CreateTableInner returns -1 when it throws, so success here means the command
            // returned exactly zero.
            return (CreateTableInner(createQuery) == 0);
        }

        public bool CreateTable(string tableName, string createQuery, bool deleteIfExists)
        {
            if (deleteIfExists && TableExistsInner(tableName))
            {
                // A failed drop is only logged; the create still runs and then fails if the table
                // remains.
                bool result = DropTable(tableName);

                if (!result)
                    LogHelper.Instance.Log(string.Format("Unable to delete table {0}", tableName));
            }

            return (CreateTableInner(createQuery) == 0);
        }

        public void Pack()
        {
        }

        /// <summary>
        /// This method is used to drop a table from the database.
        /// </summary>
        /// <param name="tableName">The name of the table we wish to drop.</param>
        /// <returns>Returns true if the drop is successful; false otherwise.</returns>
        public bool DropTable(string tableName)
        {
            // The table name is inserted directly into the SQL with no quoting.
            string sql = string.Format("DROP TABLE {0}", tableName);
            return ExecuteNonQuery(sql);
        }

        /// <summary>
        /// This method is used to return a query against the database and provide a callback
        /// that can be used when looping through the results set.
        /// </summary>
        /// <param name="callback">the callback object</param>
        /// <param name="query">The query we wish to fetch.</param>
        public void ExectuteSelectQuery(VistaDBHelper.HandleSelectResult callback, string query)
        {
            using (VistaDBConnectionManager mgr = ConnManager.Connect(ConnectionString))
            {
                using (VistaDBCommand command = new VistaDBCommand(query, mgr.Connection))
                {
                    using (VistaDBDataReader reader = command.ExecuteReader())
                    {
                        // One wrapper serves every row because it reads from the reader's current
                        // row. The callback must not keep it after returning.
                        VistaDBReader wrapper = new VistaDBReader(reader);
                        while (reader.Read())
                        {
                            // A null callback still reads through every row, doing nothing with
                            // them.
                            if (null != callback)
                                callback(wrapper);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to format a VistaDB datetime column in a way that the database will accept.
        /// </summary>
        /// <param name="time">The nullable time structure.</param>
        /// <returns>Returns a formatted time string.</returns>
        public string FormatNullableTime(DateTime? time)
        {
            if (!time.HasValue)
                return "NULL";
            else
                return string.Format(CultureInfo.InvariantCulture, "'{0}'", (DateTime)time);
        }

        /// <summary>
        /// This method is used to close the VistaDB connection manager. It is called when the service
        /// has detected that no more database activity will happen. The parameter is currently ignored
        /// but allows for future expansion if needed.
        /// </summary>
        /// <param name="force">Currently ignored.</param>
        public void CloseConnection(bool force)
        {
            if (null != ConnManager)
            {
                try
                {
                    ConnManager.Close(force);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("VistaDBHelper.CloseConnection: caught an exception.", ex);
                }
            }
        }

        public VistaDBHelper(string source, VistaDBConnectionManager mgr)
        {
            DataSource = source;
            // Opens the file in exclusive read-write mode with no pooling, so other connections to
            // the same file are refused while this one is open.
            ConnectionString = string.Format("Data Source={0};Open Mode=ExclusiveReadWrite;Pooling=false", DataSource);
            ConnManager = mgr;
        }

        public VistaDBHelper(string source, bool closeOnDispose)
        {
            DataSource = source;
            ConnectionString = string.Format("Data Source={0};Open Mode=ExclusiveReadWrite;Pooling=false", DataSource);
            ConnManager = new VistaDBConnectionManager(closeOnDispose);
        }

        #region CreateTable Methods

        /// <summary>
        /// This method is used to have the ADO.NET object execute the create table method.
        /// </summary>
        /// <param name="createTable">The query needed to create a given table.</param>
        /// <returns>Returns the integer result from the ExecuteNonQuery() method on the VistaDBCommand object.</returns>
        private int CreateTableInner(string createTable)
        {
            using (VistaDBConnectionManager mgr = ConnManager.Connect(ConnectionString))
            {
                using (VistaDBCommand cmd = new VistaDBCommand())
                {
                    cmd.CommandText = createTable;
                    cmd.Connection = mgr.Connection;
                    int result = -1;
                    try
                    {
                        // Any exception is logged and mapped to -1, so callers see only a failed
                        // result.
                        result = cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log(string.Format("CreateTable {0} caught an exception.", createTable), ex);
                        result = -1;
                    }

                    return result;
                }
            }
        }

        #endregion

        #region TableExists methods

        /// <summary>
        /// This method is used to provide the functionality behind the TableExists(string name)
        /// method in this class.
        /// 
        /// NOTE: This method returns true only when the GetTableSchema method call does not
        /// throw an exception (a sign that the table was unable to be found).
        /// </summary>
        /// <param name="name">The name of the table we wish to confirm exists.</param>
        /// <returns>Returns true if the GetTableSchema method able to find the given table; false otherwise.</returns>
        private bool TableExistsInner(string name)
        {
            bool ret = false;
            using (VistaDBConnectionManager mgr = ConnManager.Connect(ConnectionString))
            {
                try
                {
                    // Existence is inferred only from whether GetTableSchema throws; any error,
                    // not just a missing table, reads as false.
                    mgr.Connection.GetTableSchema(name);
                    ret = true;
                }
                catch (Exception)
                {
                    ret = false;
                }
            }

            return ret;
        }

        #endregion

        #region DropTable and ExecuteNonQuery methods

        /// <summary>
        /// This method is used to execute a given query that does not perform a select against the VistaDB
        /// database.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <returns>Returns true if the operation was successful; false otherwise.</returns>
        private bool ExecuteNonQuery(string query)
        {
            int result = -1;
            using (VistaDBConnectionManager mgr = ConnManager.Connect(ConnectionString))
            {
                using (VistaDBCommand cmd = new VistaDBCommand())
                {
                    cmd.CommandText = query;
                    cmd.Connection = mgr.Connection;

                    try
                    {
                        result = cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        result = -1;
                        LogHelper.Instance.Log(string.Format("ERROR: Failed to execute Non-Query: {0} - exception {1}", query, ex.Message), LogEntryType.Error);
                    }
                }
            }

            // Zero affected rows still counts as success, because DDL such as DROP TABLE changes
            // no rows.
            return (result >= 0);
        }

        #endregion
    }
}
