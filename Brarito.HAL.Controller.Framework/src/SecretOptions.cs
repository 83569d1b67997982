/*
 * Keeps named options as text rows in the SecretOptions_v2 table of the counters store. Values are
 * written with ToString and read back into the requested type through ConversionHelper.ChangeType.
 * Option names and values are placed into SQL text with single quotes doubled by EscapeSql. The
 * table has to exist first; Upgrade ensures this by dropping the older SecretOptions table and
 * creating the new one.
 */
using Brarito.HAL.Core;
using Brarito.HAL.DataStorage;
using System;
using System.IO;

namespace Brarito.HAL.Controller.Framework
{
    public class SecretOptions
    {
        private const string SecretOptionsTableName = "SecretOptions_v2";

        public static SecretOptions Instance { get { return Brarito.HAL.Core.Singleton<SecretOptions>.Instance; } }
        private VistaDBHelper Helper { get { return CountersDBManager.Instance.Store; } }    
        

        /// <summary>
        /// Returns true at once when the new table already exists; otherwise it returns the result
        /// of the create. The drop result is only written to writer and never affects the return
        /// value.
        /// </summary>
        public bool Upgrade(TextWriter writer)
        {
            const string name = "SecretOptions";

            bool result;
            if (Helper.TableExists(name))
            {
                result = Helper.DropTable(name);
                writer.WriteLine("Deletion of table SecretOptions returned {0}", result);
            }

            if (Helper.TableExists(SecretOptionsTableName))
            {
                writer.WriteLine("The table {0} exists - take no further action.", SecretOptionsTableName);
                return true;
            }

            // Names are limited to 32 characters and values to 64. OptionName is the primary key,
            // so each name holds one row.
            string tableString = string.Format("CREATE TABLE [{0}] ( [OptionName] VarChar(32) NOT NULL PRIMARY KEY, [OptionValue] VarChar(64) NOT NULL, [OptionEncrypted] bit NOT NULL )", SecretOptionsTableName);

            result = Helper.CreateTable(tableString);
            writer.WriteLine("Creation of table {0} returned {1}", SecretOptionsTableName, result);
            return result;
        }

        public bool RemoveOption(string key)
        {
            string queryString = string.Format("DELETE FROM [{0}] WHERE OPTIONNAME='{1}'", SecretOptionsTableName, EscapeSql(key));

            int result = Helper.Delete(queryString);

            // True only when exactly one row was deleted; a missing name gives false.
            return result == 1;
        }

        public T GetValue<T>(string name)
        {
            // No default is saved here, and when the option is missing the default of T is
            // inserted anyway unless it is null.
            return GetValueInner<T>(name, default(T), false, false);
        }

        public T GetValue<T>(string name, T defValue)
        {
            // When the option is missing, the default's text is inserted and the default returned,
            // so the next read gets the stored value converted back.
            return GetValueInner<T>(name, defValue, true, false);
        }

        public void SetValue<T>(string name, T value)
        {
            // Any exception, including one from a null value's ToString, is logged and swallowed,
            // so callers get no failure signal.
            try
            {
                SetValueInner(name, value, false);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("WARNING: SecretOption.SetValueInner caught an exception.", ex);
            }
        }

        private T GetValueInner<T>(string name, T defVal, bool saveDefault, bool encrypt)
        {
            string data = LoadData(name);

            if (null == data)
            {
                // A missing option is stored with the default's text, so later reads return that
                // stored value. A null default is not stored.
                if (defVal != null)
                    InsertOption(name, defVal.ToString());
                return defVal;
            }

            // A conversion failure is not caught here and reaches the caller of GetValue.
            return (T)ConversionHelper.ChangeType(data, typeof(T));
        }

        private void SetValueInner<T>(string key, T value, bool encrypt)
        {
            // A lookup first chooses between UPDATE for an existing name and INSERT for a new one.
            string data = LoadData(key);

            if (null != data)
            {
                UpdateOption(key, value.ToString());
            }
            else
            {
                InsertOption(key, value.ToString());
            }
        }

        private bool InsertOption(string key, string data)
        {
            // The encrypted column is always written from the literal false.
            string insertQueryString = String.Format("INSERT INTO [{0}] (OPTIONNAME,OPTIONVALUE,OPTIONENCRYPTED) VALUES('{1}','{2}',{3})", SecretOptionsTableName, EscapeSql(key), EscapeSql(data), false);

            return Helper.Insert(insertQueryString);
        }

        private string CreateTableString()
        {
            return string.Format("CREATE TABLE [{0}] ( [OptionName] VarChar(32) NOT NULL PRIMARY KEY, [OptionValue] VarChar(64) NOT NULL, [OptionEncrypted] bit NOT NULL )", SecretOptionsTableName);
        }

        private bool UpdateOption(string key, string data)
        {
            string updateString = String.Format("UPDATE [{0}] SET [OPTIONVALUE]= '{1}' WHERE [OPTIONNAME]='{2}'", SecretOptionsTableName, EscapeSql(data), EscapeSql(key));

            return Helper.Update(updateString);
        }

        private string LoadData(string key)
        {
            string selectStatement = String.Format("SELECT OPTIONVALUE, OPTIONENCRYPTED FROM [{0}] WHERE OPTIONNAME = '{1}'", SecretOptionsTableName, EscapeSql(key));

            // Value Object
            string data = null;

            // The callback sets data only for a returned row, so null afterwards means the option
            // is missing.
            Helper.ExectuteSelectQuery((VistaDBHelper.HandleSelectResult)(reader =>
            {
                data = reader.ReadString(0);
            }), selectStatement);

            return data;
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote, so it's becomes it''s inside the quoted SQL literal; null
            // stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        private SecretOptions()
        {
        }
    }
}
