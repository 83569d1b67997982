/*
 * Checks that the HAL counter manager writes its counts to the HALCounters store made by HalSetUp,
 * by reading the Counters table back with a direct query. It also checks that a VistaDBHelper
 * whose folder is missing works once the folder exists. Each test first runs the shared setup, so
 * all of them use one store.
 */
using System;
using System.IO;
using Brarito.HAL.Controller.Framework;
using Brarito.HAL.DataStorage;
using Xunit;

namespace Brarito.Tests.HAL
{
    [Collection("HAL")]
    public class CounterTests
    {
        public CounterTests() => HalSetUp.Ensure();

        private static int Stored(string name)
        {
            // Stays -1 if no row matches, because the reader callback then never runs.
            int value = -1;
            new VistaDBHelper(Path.Combine(HalSetUp.DataDirectory, "HALCounters.vdb3"), true)
                .ExectuteSelectQuery(r => value = r.ReadInt(0), $"SELECT Value FROM Counters WHERE Name = '{name.Replace("'", "''")}'");
            return value;
        }

        [Fact]
        public void IncrementsAreStored()
        {
            CounterManager.Instance.Increment("TrackOpenTimeout");
            // The second increment gives 2, so the count starts at 0 and no other test here
            // touches this name.
            Assert.Equal(2, CounterManager.Instance.Increment("TrackOpenTimeout").Value);
            Assert.Equal(2, Stored("TrackOpenTimeout"));
        }

        [Fact]
        public void StoreThatFailedToOpenOpensOnTheNextUse()
        {
            string folder = Path.Combine(HalSetUp.DataDirectory, "later");
            var store = new VistaDBHelper(Path.Combine(folder, "Later.vdb3"), false);
            // The folder is missing, so the first use throws; the same helper then opens once the
            // folder exists.
            Assert.ThrowsAny<Exception>(() => store.TableExists("Counters"));
            Directory.CreateDirectory(folder);
            Assert.True(store.CreateTable("CREATE TABLE [Counters] ( [Name] VarChar(64) NOT NULL )"));
            store.CloseConnection(true);
        }

        [Fact]
        public void NameWithQuoteAndResetAreStored()
        {
            Assert.False(CounterManager.Instance.Exists("Door 'A'"));
            // Decrementing a name with no row stores -1; resetting it then writes 0.
            var counter = CounterManager.Instance.Decrement("Door 'A'");
            Assert.Equal(-1, Stored("Door 'A'"));
            Assert.True(CounterManager.Instance.ResetCounter(counter));
            Assert.Equal(0, Stored("Door 'A'"));
        }
    }
}
