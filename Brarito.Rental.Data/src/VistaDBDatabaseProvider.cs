/*
 * Wraps a VistaDB database file: the provider opens a nonexclusive read-write handle after
 * checking that the file exists, and releases it in Close or Dispose. It also runs SQL into
 * DataTables through a separate connection built from the path on each call, so queries do not
 * depend on Open. Errors are logged and reported as false or null rather than thrown. A static
 * helper renders nested string-keyed dictionaries as brace-delimited text.
 */
using Brarito.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using VistaDB;
using VistaDB.DDA;
using VistaDB.Provider;

namespace Brarito.Rental.Data
{
    internal class VistaDBDatabaseProvider : IDisposable
    {
        private string _path;
        private string _name;
        private IVistaDBDDA _dda;
        private IVistaDBDatabase _database;

        public VistaDBDatabaseProvider(string name, string path)
        {
            _path = path;
            _name = name;
        }

        public bool Open()
        {
            VistaDBDatabaseOpenMode mode = VistaDBDatabaseOpenMode.NonexclusiveReadWrite;
            
            try
            {
                // A missing file returns false before either handle is created, so a later Close
                // finds nothing to release.
                if (File.Exists(_path) == false)
                {
                    LogHelper.Instance.Log("Database: {0} Path:{1} does not exist", _name, _path);
                    return false;
                }

                // If OpenDatabase throws, _dda is already assigned, and Close will still dispose
                // it.
                _dda = VistaDBEngine.Connections.OpenDDA();
                _database = _dda.OpenDatabase(_path, mode, null);

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Unhandled exception in VistaDBDatabaseProvider.Open", ex);
                return false;
            }
        }

        public bool Close()
        {
            try
            {
                // The database is disposed before the DDA handle that opened it. Each field is
                // nulled so repeated Close or Dispose calls skip it, and Close returns true even
                // when nothing was open.
                if (_database != null)
                {
                    _database.Dispose();
                    _database = null;
                }

                if (_dda != null)
                {
                    _dda.Dispose();
                    _dda = null;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Unhandled exception in VistaDBDatabaseProvider.Close", ex);
                return false;
            }
        }

        public DataTable GetSqlData(string sql)
        {
            return GetSqlData(sql, false);
        }

        /// <summary>
        /// nolog suppresses only the success log line; exceptions are logged regardless.
        /// </summary>
        public DataTable GetSqlData(string sql, bool nolog)
        {
            DateTime start = DateTime.Now;

            try
            {
                DataTable table = new DataTable();

                // Implementation note: make sure to close connection/adapter; otherwise a subsequent call will leave the table empty!
                VistaDBConnection connection = new VistaDBConnection("Open Mode=NonExclusiveReadWrite;Data Source=" + _path);
                // Every query is sent as a batch whose first statement turns optimization on, with
                // the caller's SQL run after it.
                using (VistaDBDataAdapter adapter = new VistaDBDataAdapter("SET OPTIMIZATION ON; " + sql, connection))
                {
                    adapter.Fill(table as DataTable);
                }

                // Elapsed time covers building the connection and filling the table, not just
                // query execution.
                var ts = DateTime.Now - start;
                var ms = ts.TotalMilliseconds;

                if (nolog == false)
                {
                    LogHelper.Instance.Log(string.Format("{0} GetSqlData({1}) complete.  Rows: {2} Milliseconds: {3}", _name, sql, table.Rows.Count, ms));
                }

                return table;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(string.Format("Exception in Database {0} GetSqlData({1})", _name, sql), ex);
            }

            // Null means the query failed, while an empty table means it returned no rows, so
            // callers must check for null.
            return null;
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class VistaDBStringHelper
    {
        /// <summary>
        /// An empty marker type: when the dictionary passed at a level is one of these, its keys
        /// are written in square brackets.
        /// </summary>
        public class DictionaryList : Dictionary<string, object>
        {
        }

        public static string ToString(object dictionary)
        {
            var stringBuilder = new System.Text.StringBuilder();

            stringBuilder.Append("{ ");

            DictionaryToStrings(dictionary, stringBuilder);

            stringBuilder.Append(" }");

            return stringBuilder.ToString();
        }

        private static void DictionaryToStrings(object obj, System.Text.StringBuilder sb)
        {
            // Brackets are decided per nesting level, since each recursive call re-tests its own
            // dictionary.
            bool needsBracketsAroundName = obj is DictionaryList;
            // Any object that is not a Dictionary<string, object> writes nothing, so ToString
            // returns "{  }".
            var dict = obj as Dictionary<string, object>;

            if (dict != null)
            {
                bool needsComma = false;

                foreach (var kvp in dict)
                {
                    sb.Append(string.Format("{0}{1}{2}{3} = ", GetComma(needsComma), GetOpenBracket(needsBracketsAroundName), kvp.Key, GetCloseBracket(needsBracketsAroundName)));

                    // The recursive call only renders values that are Dictionary<string, object>;
                    // other IDictionary implementations come out as empty braces.
                    if (kvp.Value is IDictionary<string, object>)
                    {
                        sb.Append("{ ");
                        DictionaryToStrings(kvp.Value as Dictionary<string, object>, sb);
                        sb.Append(" }");
                    }
                    else if (kvp.Value is IList<string>)
                    {
                        System.Text.StringBuilder sub = new System.Text.StringBuilder();

                        sub.Append("{ ");

                        int pos = 0;

                        (kvp.Value as IList<string>).ToList().ForEach(s => { sub.Append(string.Format("{0}\"{1}\"", GetComma(pos++ != 0), s)); });

                        sub.Append(" }");

                        sb.Append(sub.ToString());
                    }
                    else if (kvp.Value is string)
                    {
                        // An empty string prints as "null" in quotes. A null value is not a
                        // string, so it falls through and prints null unquoted; for example
                        // DictionaryList {x=1, y=""} gives { [x] = 1, [y] = "null" }.
                        sb.Append(string.Format("\"{0}\"", string.IsNullOrEmpty(kvp.Value as string) ? "null" : kvp.Value));
                    }
                    else
                    {
                        sb.Append(string.Format("{0}", kvp.Value ?? "null"));
                    }

                    needsComma = true;
                }
            }
        }

        /// <summary>
        /// Returning null makes string.Format insert nothing, so unbracketed keys are written bare.
        /// </summary>
        private static object GetOpenBracket(bool needsBracketsAroundName)
        {
            if (needsBracketsAroundName)
            {
                return "[";
            }

            return null;
        }

        private static object GetCloseBracket(bool needsBracketsAroundName)
        {
            if (needsBracketsAroundName)
            {
                return "]";
            }

            return null;
        }

        /// <summary>
        /// Null here likewise formats as an empty string, so the first entry has no leading comma.
        /// </summary>
        private static string GetComma(bool addComma)
        {
            if (addComma)
            {
                return ", ";
            }

            return null;
        }
    }
}
