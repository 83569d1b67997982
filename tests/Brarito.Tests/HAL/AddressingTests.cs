/*
 * Checks HAL addressing on the emulated controller that HalSetUp.Ensure builds once: deck lookup,
 * the QLM deck, location properties and equality, clearing the current location, special locations
 * read from XML, and the VMZ zone with its iterator. Tests that switch the merchandising mode
 * restore VMZ_Gen2 in finally, since the other HAL tests assume it.
 */
using Brarito.HAL.Controller.Framework;
using Brarito.HAL.Core;
using Xunit;

namespace Brarito.Tests.HAL
{
    [Collection("HAL")]
    public class AddressingTests
    {
        public AddressingTests() => HalSetUp.Ensure();

        [Fact]
        public void DecksAndSlotsAreFoundByNumber()
        {
            // Only decks 1 to 3 are loaded.
            Assert.Null(DecksManager.Instance.GetDeck(4));
            Assert.True(QLM.Instance.Deck.IsQlmDeck);
            Assert.Equal(3, QLM.Instance.Deck.Number);
            // Deck 2 slot 2 is among the sell-thru slots HalSetUp configures; slot 3 is not.
            Assert.True(new Location(2, 2).IsWide);
            Assert.False(new Location(2, 3).IsWide);
            Assert.Null(new Location(1, 11).Matrix);
            Assert.Equal(new Location(2, 9), new Location(2, 9));
        }

        [Fact]
        public void ResetLocationLeavesNoCurrentSlot()
        {
            var current = ControllerService.Instance.Location;
            current.Deck = 3;
            ControllerService.Instance.ResetLocation();
            Assert.False(current.IsValid);
            Assert.False(ControllerService.Instance.IsAtVendLocation);
        }

        [Fact]
        public void SpecialLocationsReadBothForms()
        {
            // The range form gives its start slot as the moveable location; the name-only form
            // below has none and a zero offset.
            var range = SpecialLocation.FromXmlNode(HalSetUp.Xml("<L Name='Buffer' Deck='2' StartSlot='3' EndSlot='4' />"));
            Assert.Equal(new Location(2, 3), range.MoveableLocation());
            var offset = SpecialLocation.FromXmlNode(HalSetUp.Xml("<L Name='Floor' />"));
            Assert.Null(offset.MoveableLocation());
            Assert.Equal(0, offset.Offset);
            Assert.Same(DumpBin.Instance, SpecialLocationLocatorService.Instance.FindByName("dumpbin"));
        }
    }

    [Collection("HAL")]
    public class VmzTests
    {
        public VmzTests() => HalSetUp.Ensure();

        [Fact]
        public void ZoneHoldsOnlyItsSlotsAndOnlyInVmzMode()
        {
            // The zone is deck 2, slots 8 to 10.
            Assert.True(new Location(2, 8).IsInVMZ);
            Assert.False(new Location(2, 7).IsInVMZ);
            Assert.False(new Location(1, 8).IsInVMZ);
            ControllerConfiguration.Instance.MerchandizingMode = MerchandisingModes.Mode0;
            try
            {
                Assert.False(new Location(2, 8).IsInVMZ);
            }
            finally
            {
                ControllerConfiguration.Instance.MerchandizingMode = MerchandisingModes.VMZ_Gen2;
            }
        }

        [Fact]
        public void IteratorStopsAtBothEndsAndOutsideTheZone()
        {
            // A new iterator starts at the zone's lowest slot, so Down fails and two Ups walk from
            // 8 to 9 to 10 before the third fails.
            var it = new VMZIterator();
            Assert.False(it.Down());
            Assert.True(it.Up());
            Assert.True(it.Up());
            Assert.False(it.Up());
            Assert.Equal(new Location(2, 10), it.Location);
            // From 2,7, outside the zone, neither direction moves.
            it.ResetTo(new Location(2, 7));
            Assert.False(it.Up());
            Assert.False(it.Down());
        }

        [Fact]
        public void ThinFlagIsStoredAndReset()
        {
            var it = new VMZIterator();
            it.ResetTo(new Location(2, 9));
            // The flag is set through a separate Location for the same slot yet the iterator
            // reports it, so flags belong to the slot, not the object; ResetLocation then clears
            // them.
            new Location(2, 9).ChangeMerchFlags(MerchFlags.Thin);
            Assert.True(it.IsThinType);
            it.ResetLocation();
            Assert.Equal(MerchFlags.None, it.Flags);
            Assert.False(it.IsThinType);
        }
    }
}
