/*
 * Wraps one database file, opened in the constructor under the configured data directory. It holds
 * the Counters table, the BarcodesInBin dump-bin table and two older tables that are read once and
 * then dropped. CounterManager loads every counter through LoadCounters, adds missing ones with
 * InsertCounter and writes changes through MakeUpdate, while the dump-bin methods record, list and
 * clear barcodes. Queries are built with string.Format, so text values go through EscapeLiteral
 * before being placed in quotes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brarito.HAL.Core;
using Brarito.HAL.DataStorage;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// A deck and slot that has reported problems.
    /// </summary>
    internal class ProblemLocation
    {
        internal int Deck { get; set; }

        internal int Slot { get; set; }

        /// <summary>
        /// Number of problems recorded for this deck and slot, read from the third column of the
        /// ProblemLocations table.
        /// </summary>
        internal int ProblemCount { get; set; }
    }

    /// <summary>
    /// Provides access to the counters database and the dump bin inventory table.
    /// </summary>
    public sealed class CountersDBManager
    {
        private const string DatabaseName = "HALCounters.vdb3";

        /// <summary>
        /// Returns the singleton instance.
        /// </summary>
        public static CountersDBManager Instance
        {
            get
            {
                return Singleton<CountersDBManager>.Instance;
            }
        }

        /// <summary>
        /// Creates the dump bin inventory table if it doesn't exist and upgrades the options.
        /// </summary>
        /// <param name="writer">Receives progress messages.</param>
        /// <returns>The result of the options upgrade.</returns>
        public bool CreateTables( TextWriter writer )
        {
            // Only the dump-bin table is created here, and an existing table is left untouched. A
            // failed creation is only reported to writer, so the options upgrade still runs and
            // its result is what the caller gets.
            if ( !Store.TableExists( BinInventoryTableName ) )
            {
                string query = string.Format( "CREATE TABLE [{0}] ( [Barcode] VarChar(100) NOT NULL, [PutTime] DateTime NOT NULL )", BinInventoryTableName );
                if ( !Store.CreateTable( query ) )
                {
                    writer.WriteLine( "Unable to create new database table '{0}'.", BinInventoryTableName );
                }
                else
                {
                    writer.WriteLine( "The table '{0}' was successfully created.", BinInventoryTableName );
                }
            }
            else
            {
                writer.WriteLine( "The table '{0}' already exists - take no action.", BinInventoryTableName );
            }
            return SecretOptions.Instance.Upgrade( writer );
        }

        internal void Close()
        {
            try
            {
                // Errors while closing are logged rather than rethrown.
                if ( Store != null )
                {
                    Store.CloseConnection( true );
                }
            }
            catch ( Exception ex )
            {
                LogHelper.Instance.Log( "CounterDBMgr.Close: caught an exception.", ex );
            }
        }

        internal List<Counter> LoadCounters()
        {
            var counters = new List<Counter>();
            lock ( this )
            {
                string query = string.Format( "SELECT Name, Value FROM [{0}]", CountersTableName );
                // Each row becomes a Counter built from column 0 as Name and column 1 as Value; an
                // empty table gives an empty list.
                Store.ExectuteSelectQuery( reader => counters.Add( new Counter { Name = reader.ReadString( 0 ), Value = reader.ReadInt( 1 ) } ), query );
            }
            return counters;
        }

        internal Counter InsertCounter( string name, int defaultValue )
        {
            // The default value is written as a quoted literal, like the name. On failure null
            // comes back after the log entry, and CounterManager.FindInner caches only non-null
            // results.
            string query = string.Format( "INSERT INTO [{0}] (Name, Value) VALUES ('{1}', '{2}')", CountersTableName, EscapeLiteral( name ), defaultValue );
            if ( Store.Insert( query ) )
            {
                return new Counter { Name = name, Value = defaultValue };
            }
            LogHelper.Instance.Log( string.Format( "Unable to create counter {0}", name ), default( LogEntryType ) );
            return null;
        }

        internal List<ProblemLocation> LoadLocations()
        {
            // In emulated mode the store is not read and the table is kept.
            if ( ControllerConfiguration.Instance.Mode == ControllerMode.Emulated )
            {
                return new List<ProblemLocation>();
            }
            var locations = new List<ProblemLocation>();
            if ( !Store.TableExists( "ProblemLocations" ) )
            {
                return locations;
            }
            lock ( this )
            {
                Store.ExectuteSelectQuery( reader => locations.Add( new ProblemLocation { Deck = reader.ReadInt( 0 ), Slot = reader.ReadInt( 1 ), ProblemCount = reader.ReadInt( 2 ) } ), "SELECT Deck, Slot, ProblemCount FROM [ProblemLocations]" );
                // Dropping the table right after reading makes this a one-time import: the next
                // call finds no table and returns an empty list.
                Store.DropTable( "ProblemLocations" );
                return locations;
            }
        }

        internal List<Location> ReadLegacyExcludes()
        {
            var excludes = new List<Location>();
            if ( ControllerConfiguration.Instance.Mode == ControllerMode.Emulated )
            {
                return excludes;
            }
            if ( !Store.TableExists( "ESP" ) )
            {
                return excludes;
            }
            lock ( this )
            {
                Store.ExectuteSelectQuery( reader =>
                {
                    bool excluded;
                    // Only rows whose Excluded text parses as boolean true, such as "True" or
                    // "true", become Location entries; other values and unparsable text are
                    // skipped.
                    if ( bool.TryParse( reader.ReadString( 2 ), out excluded ) && excluded )
                    {
                        excludes.Add( new Location( reader.ReadInt( 0 ), reader.ReadInt( 1 ) ) );
                    }
                }, "SELECT Deck, Slot, Excluded FROM [ESP]" );
                // As with ProblemLocations, the ESP table is dropped after one read.
                Store.DropTable( "ESP" );
                return excludes;
            }
        }

        internal List<DumpBinEntry> GetBarcodesInBin()
        {
            var entries = new List<DumpBinEntry>();
            lock ( this )
            {
                string query = string.Format( "SELECT Barcode, PutTime FROM [{0}]", BinInventoryTableName );
                Store.ExectuteSelectQuery( reader =>
                {
                    string barcode = reader.ReadString( 0 );
                    DateTime? putTime = reader.ReadDateTime( 1 );
                    // PutTime is declared NOT NULL when CreateTables makes the table, and reading
                    // putTime.Value relies on that.
                    entries.Add( new DumpBinEntry( barcode, putTime.Value ) );
                }, query );
                return entries;
            }
        }

        internal bool CodesRemoved( int expected )
        {
            try
            {
                string query = string.Format( "DELETE FROM [{0}]", BinInventoryTableName );
                // Every row is deleted regardless of expected. The result is true only when the
                // deleted count matches: expected 3 with 3 rows gives true, while 4 rows deletes
                // all 4 and gives false.
                return Store.Delete( query ) == expected;
            }
            catch ( Exception ex )
            {
                LogHelper.Instance.Log( "Failed to delete inventory from dump bin table.", ex );
                return false;
            }
        }

        internal bool UpdateBinWithBarcode( string code )
        {
            // The timestamp text from FormatNullableTime is inserted without surrounding quotes,
            // unlike the escaped barcode.
            string time = Store.FormatNullableTime( DateTime.Now );
            string query = string.Format( "INSERT INTO [{0}] ( Barcode, PutTime) VALUES ('{1}', {2})", BinInventoryTableName, EscapeLiteral( code ), time );
            return Store.Insert( query );
        }

        internal bool MakeUpdate( string query )
        {
            return Store.Update( query );
        }

        /// <summary>
        /// Doubles single quotes so a value can be placed inside a SQL string literal.
        /// </summary>
        internal static string EscapeLiteral( string value )
        {
            // Each single quote becomes two, so it's becomes it''s; null passes through as null.
            return value == null ? null : value.Replace( "'", "''" );
        }

        internal string CountersTableName
        {
            get
            {
                return "Counters";
            }
        }

        internal string BinInventoryTableName
        {
            get
            {
                return "BarcodesInBin";
            }
        }

        internal VistaDBHelper Store
        {
            get;
            private set;
        }

        private CountersDBManager()
        {
            // Store is set only here, so it refers to the same helper for the life of the
            // singleton.
            string path = Path.Combine( ControllerConfiguration.Instance.DataDirectory, DatabaseName );
            Store = new VistaDBHelper( path, true );
        }

        internal delegate bool UpdateTableEvent( VistaDBHelper helper );
    }
}
