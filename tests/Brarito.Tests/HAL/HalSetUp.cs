using System;
using System.IO;
using System.Xml;
using Brarito.HAL.Controller.Framework;
using Brarito.HAL.Core;
using Brarito.HAL.DataStorage;
using Xunit;

namespace Brarito.Tests.HAL
{
    [CollectionDefinition("HAL", DisableParallelization = true)]
    public class HalCollection
    {
    }

    /// <summary>
    /// One emulated controller for every HAL test (its managers, the camera and the active job context are
    /// process-wide singletons, so these tests run apart from the others):
    /// decks 1 and 2 of 10 slots (deck 2 has sell-thru slots 1 and 2), QLM deck 3 of 5 slots,
    /// the VMZ on deck 2 slots 8 to 10, all stores in a temporary folder.
    /// </summary>
    public static class HalSetUp
    {
        private static bool s_ready;

        public static string DataDirectory { get; } = Path.Combine(Path.GetTempPath(), "brarito-hal-" + Guid.NewGuid().ToString("N"));

        public static XmlNode Xml(string text)
        {
            var document = new XmlDocument();
            document.LoadXml(text);
            return document.DocumentElement;
        }

        public static void Ensure()
        {
            lock (typeof(HalSetUp))
            {
                if (s_ready)
                    return;
                Directory.CreateDirectory(DataDirectory);
                ControllerConfiguration.Instance.Load(Xml($"<Controller DataDirectory='{DataDirectory}' KioskLogsPath='{DataDirectory}' Mode='Emulated' MerchandizingMode='VMZ_Gen2' />"));
                // The counters table comes with the installed database; the code only fills it.
                new VistaDBHelper(Path.Combine(DataDirectory, "HALCounters.vdb3"), true).CreateTable("CREATE TABLE [Counters] ( [Name] VarChar(64) NOT NULL, [Value] INT NOT NULL )");
                Assert.True(CountersDBManager.Instance.CreateTables(TextWriter.Null));
                DecksManager.Instance.Load(Xml("<Decks><Deck Number='1' NumberOfSlots='10' /><Deck Number='2' NumberOfSlots='10' SellThruSlots='1,2' /><Deck Number='3' NumberOfSlots='5' IsQlm='true' /></Decks>"));
                VMZ.Instance.Load(Xml("<VMZ><Zone Name='VMZ' Deck='2' StartSlot='8' EndSlot='10' /></VMZ>"));
                Assert.True(InventoryManager.UpdateInventoryDatabaseOnUpgrade(TextWriter.Null, false, true));
                s_ready = true;
            }
        }
    }
}
