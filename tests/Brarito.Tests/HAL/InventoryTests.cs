/*
 * Checks inventory storage on deck 1 and the QLM deck: marking a whole deck, ids with quotes,
 * duplicate barcode lookup, the empty-stuck count and QLM engage. Each test puts the decks back to
 * EMPTY, since all HAL tests share one store.
 */
using System.IO;
using Brarito.HAL.Controller.Framework;
using Brarito.HAL.Core;
using Brarito.HAL.DataStorage;
using Xunit;

namespace Brarito.Tests.HAL
{
    [Collection("HAL")]
    public class InventoryTests
    {
        public InventoryTests() => HalSetUp.Ensure();

        private static Deck Deck1 => DecksManager.Instance.GetDeck(1);

        [Fact]
        public void InstallFillsEmptyAndDeckMarkIsStored()
        {
            Assert.True(new Location(1, 10).IsEmpty);
            Assert.True(Deck1.MarkInventory("UNKNOWN"));
            var store = new VistaDBHelper(Path.Combine(HalSetUp.DataDirectory, "HALData.vdb3"), true);
            // Marking deck 1 writes one Inventory_v1 row per slot, ten in all, into HALData.vdb3.
            Assert.Equal(10, store.GetTableRowCount("SELECT COUNT(*) FROM Inventory_v1 WHERE Deck = 1 AND ID = 'UNKNOWN'"));
            Assert.True(new Location(1, 10).IsUnknown);
            Assert.True(Deck1.MarkInventory("EMPTY"));
        }

        [Fact]
        public void IdWithQuoteIsKeptAndFoundAsDuplicate()
        {
            // Every slot gets the id, so the duplicate lookup reports the first, 1,1, and finds
            // none after emptying.
            Assert.True(Deck1.MarkInventory("O'Brien"));
            Assert.Equal("O'Brien", new Location(1, 4).Matrix);
            Assert.True(ControllerConfiguration.Instance.IsBarcodeDuplicate("O'Brien", out var at));
            Assert.Equal(new Location(1, 1), at);
            Assert.True(Deck1.MarkInventory("EMPTY"));
            Assert.False(ControllerConfiguration.Instance.IsBarcodeDuplicate("O'Brien", out at));
        }

        [Fact]
        public void EmptyStuckCountPersistsAndIsReported()
        {
            var slot = new Location(1, 7);
            // Two increments give the count of 2 that the problem report shows; the reset clears
            // IsStuck.
            Assert.True(slot.IncrementEmptyStuck());
            Assert.True(slot.IncrementEmptyStuck());
            Assert.True(slot.IsStuck);
            var report = new StringWriter();
            ControllerConfiguration.Instance.LogProblemLocations(report, 1);
            Assert.Contains("Deck = 1 Slot = 7 EmptyStuckCount = 2", report.ToString());
            Assert.True(slot.ResetEmptyStuck());
            Assert.False(slot.IsStuck);
        }

        [Fact]
        public void QlmEngageMarksOnlyTheQlmDeckUnknownAndOnlyInMode0()
        {
            var config = ControllerConfiguration.Instance;
            // In VMZ_Gen2 mode engage times out and leaves deck 3 empty; in Mode0 it succeeds and
            // marks QLM slots unknown while deck 1 stays empty.
            Assert.Equal(QlmMotionResult.Timeout, QLM.Instance.Engage(false, null));
            Assert.True(new Location(3, 1).IsEmpty);
            config.MerchandizingMode = MerchandisingModes.Mode0;
            try
            {
                Assert.Equal(QlmMotionResult.Success, QLM.Instance.Engage(false, null));
                Assert.True(new Location(3, 5).IsUnknown);
                Assert.True(new Location(1, 5).IsEmpty);
            }
            finally
            {
                config.MerchandizingMode = MerchandisingModes.VMZ_Gen2;
                // Restores the mode and empties the QLM deck for the other HAL tests.
                QLM.Instance.Deck.MarkInventory("EMPTY");
            }
        }
    }
}
