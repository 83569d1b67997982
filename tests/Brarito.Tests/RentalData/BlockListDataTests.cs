/*
 * Exercises BlockListData on a temporary folder that a stub engine application reports as its data
 * path. WriteStaged builds a SQLite file, BlockList.staged, holding a BlockList table and a
 * Version table. The data class then picks that file up on query and leaves BlockList.active
 * behind. A kernel service stub records every chunk the data class executes, so the version
 * statistic can be checked. Staging a second, newer file shows the next query uses its contents.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Data;
using Xunit;

namespace Brarito.Tests.RentalData
{
    /// <summary>
    /// In the shared collection because it registers IEngineApplication on the global
    /// ServiceLocator.
    /// </summary>
    [Collection("Kiosk engine")]
    public class BlockListDataTests : IDisposable
    {
        private readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "blocklist-" + Guid.NewGuid().ToString("N"));

        public BlockListDataTests()
        {
            Directory.CreateDirectory(m_dataPath);
            // Only DataPath is answered; every other member returns null.
            ServiceLocator.Instance.AddService(typeof(IEngineApplication), Stub<IEngineApplication>.Of((name, args) => name == "get_DataPath" ? m_dataPath : null));
        }

        public void Dispose()
        {
            ServiceLocator.Instance.RemoveService(typeof(IEngineApplication));
            Directory.Delete(m_dataPath, true);
        }

        [Fact]
        public void StagedBlockListIsActivatedAndQueriedByPattern()
        {
            // Three patterns, one containing an apostrophe.
            WriteStaged("20240131235959", "h1", "O'Brien", "h2");
            var chunks = new List<string>();
            // Records the first argument of every kernel call as an executed chunk.
            var data = new BlockListData(Stub<IKernelService>.Of((name, args) => { chunks.Add((string)args[0]); return null; }));

            // h2 is staged but not asked for, so exactly two rows come back.
            var rows = data.GetBlackList("h1", "O'Brien").ToList();

            // Ordinal order puts "O'Brien" before "h1" because uppercase O sorts before lowercase
            // h.
            Assert.Equal(new[] { "O'Brien", "h1" }, rows.Select(r => r.PatternHash).OrderBy(p => p, StringComparer.Ordinal).ToArray());
            Assert.Equal("value-h1", rows.First(r => r.PatternHash == "h1").Value);
            // Every row was inserted with type 2.
            Assert.Equal(2, (int)rows[0].BlacklistTypeID);
            Assert.True(File.Exists(Path.Combine(m_dataPath, "BlockList.active")));
            // "20240131235959" is read as year, month, day, hour, minute and second.
            Assert.Equal(new DateTime(2024, 1, 31, 23, 59, 59), data.GetVersion());
            // Exactly one chunk, carrying the version formatted with slashes and colons.
            Assert.Equal(new[] { "kernel.healthsvcs_enqueuestatistic('OfflineBlocklistData','2024/01/31 23:59:59')" }, chunks);

            // A newer staged file holding only h2 replaces the active list at the next query, so
            // h1 is gone.
            WriteStaged("20240201000000", "h2");
            Assert.Empty(data.GetBlackList("h1", null));
            Assert.Single(data.GetBlackList("h2", null));
            // "20240201000000" is midnight on 1 February 2024.
            Assert.Equal(new DateTime(2024, 2, 1), data.GetVersion());
        }

        private void WriteStaged(string version, params string[] patterns)
        {
            // The SQLite provider that stubs/VistaDB hands the SQL to.
            var type = Type.GetType("Mono.Data.Sqlite.SqliteConnection, Mono.Data.Sqlite");
            // Opening the connection creates the staged file at this path.
            using (var connection = (DbConnection)Activator.CreateInstance(type, "Data Source=" + Path.Combine(m_dataPath, "BlockList.staged")))
            {
                connection.Open();
                // Two tables with the columns the data class reads.
                Execute(connection, "create table BlockList ([Key] text, pattern_hash text, blocklist_type_id integer, value text); create table Version ([Key] text, Value text)");
                Execute(connection, "insert into Version values ('generated_on', @p)", version);
                foreach (string pattern in patterns)
                    Execute(connection, "insert into BlockList values (@p, @p, 2, 'value-' || @p)", pattern);
            }
        }

        private static void Execute(DbConnection connection, string sql, string value = null)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@p";
                parameter.Value = value;
                command.Parameters.Add(parameter);
                command.ExecuteNonQuery();
            }
        }
    }
}
