/*
 * Runs the service's named programs as native jobs against the shared deck, slot and inventory
 * managers. Create looks a name up without regard to case and builds a new program object on every
 * call. Its ExecuteInner pops the client's arguments off the active execution context's stack
 * through the static helpers, and changes the inventory through Store, which also persists the
 * slot. It answers by pushing RESULT lines through ResultHelper onto that same stack, so the
 * programs pop their arguments before they push results. Failures that stop a program go into its
 * own Errors list instead, while State is a static, case-insensitive dictionary shared by the
 * programs and the config command.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brarito.HAL.Controller.Framework;
using Brarito.HAL.Core;

namespace Brarito.HAL.Script.Framework
{
    /// <summary>
    /// A program the HAL service holds for its clients, run as a native job on the controller framework: it takes
    /// its arguments from the top of the running job's stack (the client pushes a list's count after the list) and
    /// pushes its RESULT lines there.
    /// </summary>
    public abstract class HalProgram : NativeJobAdapter
    {
        /// <summary>
        /// Maps each client-facing program name to a factory, so every Create call gets a fresh
        /// program object with its own Errors. Lookups ignore case, so VEND and vend find the same
        /// entry. The two device entries share one class and differ only in the result code and
        /// message they are built with.
        /// </summary>
        private static readonly Dictionary<string, Func<HalProgram>> s_programs = new Dictionary<string, Func<HalProgram>>(StringComparer.OrdinalIgnoreCase)
        {
            { "init", () => new InitProgram() },
            { "vend", () => new VendProgram() },
            { "vend-locations", () => new VendLocationsProgram() },
            { "vend-unknown", () => new VendUnknownProgram() },
            { "prepos-vend", () => new PreposVendProgram() },
            { "check-picker", () => new CheckPickerProgram() },
            { "reset-locations", () => new ResetLocationsProgram() },
            { "return", () => new ReturnProgram() },
            { "return-unknown", () => new ReturnUnknownProgram() },
            { "hard-sync", () => new HardSyncProgram() },
            { "soft-sync", () => new SoftSyncProgram() },
            { "sync-locations", () => new SyncLocationsProgram() },
            { "get-machine-info", () => new MachineInfoProgram() },
            { "hardware-status", () => new HardwareStatusProgram() },
            { "get-barcodes-in-bin", () => new BarcodesInBinProgram() },
            { "get-inventory-stats", () => new InventoryStatsProgram() },
            { "qlm-unload", () => new QlmUnloadProgram() },
            { "thin", () => new ThinProgram() },
            { "qlm-unload-and-thin", () => new QlmUnloadAndThinProgram() },
            { "thin-vmz", () => new ThinVmzProgram() },
            { "vmz-removed-thins", () => new VmzRemovedThinsProgram() },
            { "get-non-thins-in-vmz", () => new NonThinsInVmzProgram() },
            { "vmz-merch-summary", () => new VmzMerchSummaryProgram() },
            { "file-marker-disk", () => new FileMarkerDiskProgram() },
            { "clear-merch-status", () => new ClearMerchStatusProgram() },
            { "get-barcode-vmz-position", () => new BarcodeVmzPositionProgram() },
            { "read-fraud-disc", () => new ReadFraudDiscProgram() },
            { "prep-for-redeploy", () => new PrepForRedeployProgram() },
            { "prep-unload-zone", () => new PrepUnloadZoneProgram() },
            { "reset-touchscreen-controller", () => new DeviceStandInProgram("TouchscreenControllerReset", "The touch-screen controller was reset.") },
            { "power-cycle-router", () => new DeviceStandInProgram("RouterPowerCycled", "The router was power cycled.") },
            { "remove-hardware-correction-stats", () => new RemoveHardwareCorrectionStatsProgram() },
        };

        /// <summary>
        /// Counter names that Vend and Return increment and that InventoryStatsProgram reports.
        /// </summary>
        public const string VendCounter = "Vends";
        public const string ReturnCounter = "Returns";

        /// <summary>
        /// The registered program names as stored in the table; Create matches them without regard
        /// to case.
        /// </summary>
        public static IEnumerable<string> Names
        {
            get { return s_programs.Keys; }
        }

        /// <summary>
        /// The program of that name, or null.
        /// </summary>
        public static HalProgram Create(string name)
        {
            Func<HalProgram> create;
            // TryGetValue throws on a null key, so null is replaced before the lookup; an unknown
            // name gives null instead of a program.
            return s_programs.TryGetValue(name ?? string.Empty, out create) ? create() : null;
        }

        /// <summary>
        /// The service's state that "config set" and the programs keep (InitStatus, MaintenanceMode ...).
        /// </summary>
        public static ConcurrentDictionary<string, string> State { get; } = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["InitStatus"] = "NotInitialized",
            ["QuickReturnStatus"] = "Ready",
            ["KioskFunctionCheckData"] = "[]",
            ["HardwareCorrectionStats"] = "[]"
        };

        /// <summary>
        /// The errors the run gave.
        /// </summary>
        public ErrorList Errors { get; } = new ErrorList();

        /// <summary>
        /// The running job's stack, whose last node is the top, where clients push arguments and
        /// ResultHelper pushes results. It is read afresh on each use, so the helpers act on
        /// whichever context is active at that moment.
        /// </summary>
        private static LinkedList<string> Stack
        {
            get { return ExecutionEngine.Instance.ActiveContext.Stack; }
        }

        /// <summary>
        /// Gives null on an empty stack rather than throwing.
        /// </summary>
        internal static string Peek()
        {
            return Stack.Last?.Value;
        }

        /// <summary>
        /// Removes the top only when there is one, so popping an empty stack gives null and leaves
        /// the stack unchanged.
        /// </summary>
        internal static string Pop()
        {
            string value = Peek();
            if (Stack.Count > 0)
                Stack.RemoveLast();
            return value;
        }

        /// <summary>
        /// Parses with the invariant culture; int.Parse throws when the stack was empty (null) or
        /// the value is not an integer.
        /// </summary>
        internal static int PopInt()
        {
            return int.Parse(Pop(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A list pushed in order and followed by its count.
        /// </summary>
        internal static List<string> PopList()
        {
            // The count is on top, above the items it describes.
            int count = PopInt();
            var items = new List<string>();
            for (int i = 0; i < count; i++)
                items.Insert(0, Pop());
            return items;
        }

        /// <summary>
        /// Deck and slot pairs pushed in order (slot and deck pairs when slotFirst), followed by the number of pairs.
        /// </summary>
        internal static List<DeckData> PopLocations(bool slotFirst = false)
        {
            int count = PopInt();
            var slots = new List<DeckData>();
            for (int i = 0; i < count; i++)
            {
                // In a pair the value pushed second is on top and is popped first. For
                // deck-then-slot pushes 3, 12 that makes second = 12 (the slot) and first = 3 (the
                // deck); with slotFirst the roles swap and Slot gets (second, first).
                int second = PopInt(), first = PopInt();
                // Inserting at the front keeps the pairs in push order, as in PopList.
                slots.Insert(0, slotFirst ? Slot(second, first) : Slot(first, second));
            }
            // Pairs naming no existing deck or slot come back null from Slot and are dropped here.
            // The list can therefore be shorter than the count, and callers never see an unknown
            // location.
            return slots.Where(s => s != null).ToList();
        }

        internal static void Result(string code, string message, DeckData at = null, string id = null)
        {
            // A null location leaves the deck and slot fields of the RESULT line empty.
            ResultHelper.Instance.CreateResult(code, message, at?.Deck, at?.Slot, id);
        }

        protected void Fail(string code, string message, string details = null)
        {
            // Records a failure on this program's Errors instead of pushing a RESULT line.
            Errors.Add(Error.NewError(code, message, details));
        }

        internal static DeckData Slot(int deck, int slot)
        {
            // Null when the deck number is unknown or when the deck has no slot with that number.
            return DecksManager.Instance.GetDeck(deck)?.Slots.Find(s => s.Slot == slot);
        }

        /// <summary>
        /// The slots of the storage decks (not the QLM's), deck by deck.
        /// </summary>
        internal static IEnumerable<DeckData> Inventory()
        {
            // Ordering by deck number, then slot number, fixes the search order for Find and
            // EmptySlot: both take the lowest matching deck, and the lowest matching slot within
            // it.
            return DecksManager.Instance.Decks.Where(d => !d.IsQlmDeck).OrderBy(d => d.Number).SelectMany(d => d.Slots.OrderBy(s => s.Slot));
        }

        internal static DeckData Find(string id)
        {
            // Only storage decks are searched, so an id held only in a QLM slot is not found. When
            // the id is in several slots, the first in Inventory order wins.
            return Inventory().FirstOrDefault(s => s.ID == id);
        }

        internal static bool IsEmpty(DeckData slot)
        {
            // A slot counts as empty only when its id equals the Empty constant, the value Store
            // writes when a slot is cleared.
            return slot.ID == Constants.Inventory.Empty;
        }

        internal static void Store(DeckData slot, string id, DateTime? returnDate = null)
        {
            // Both fields are overwritten, so leaving returnDate out clears the slot's return
            // date.
            slot.ID = id;
            slot.ReturnDate = returnDate;
            // UpdateSlot is handed the slot after both fields are set, so it sees the new id and
            // date together.
            InventoryManager.Instance.UpdateSlot(slot);
        }

        /// <summary>
        /// The disc from the slot to the vend door; the slot is then empty. The emulated controller keeps the
        /// disc's id as the next one a customer returns.
        /// </summary>
        internal static void Vend(DeckData slot)
        {
            // The id is kept before Store overwrites it with Empty, so the result and the
            // emulation option still name the vended disc.
            string id = slot.ID;
            Store(slot, Constants.Inventory.Empty);
            // The steps run in this order: the slot is cleared and counted, emulation is told the
            // id when the controller is emulated, the door's Rent runs, and then the ItemVended
            // result goes out with the old location.
            CounterManager.Instance.Increment(VendCounter);
            if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
                ControllerEmulationState.Instance.SetOption("ExpectedVendedDiscIDs.Set", id);
            VendDoor.Instance.Rent();
            Result("ItemVended", "The item was vended.", slot, id);
        }

        internal static void VendStocked(DeckData slot)
        {
            // An empty slot is reported with SlotEmpty and is neither counted nor passed to the
            // vend door.
            if (IsEmpty(slot))
                Result("SlotEmpty", "The slot is empty.", slot, slot.ID);
            else
                Vend(slot);
        }

        /// <summary>
        /// The id the camera reads off the disc in the picker (UNKNOWN when none is read), reported as Read-ID.
        /// </summary>
        internal static string ReadDisc()
        {
            // The CameraHelper is disposed when the block ends, even when the read throws.
            using (new CameraHelper(1000))
            {
                ReadDiscResult read = DataMatrixHelper.Instance.ReadDiscInPicker(CenterDiskMethod.DrumAndBack);
                // A capture error adds its own CameraCaptureError result, but the Read-ID result
                // below is still pushed and the matrix is still returned.
                if (read.ReadStatus == ReadDiscStatus.CaptureError)
                    ResultHelper.Instance.CreateCameraCaptureErrorResult();
                ResultHelper.Instance.CreateResult("Read-ID", "Id read.", null, null, read.Matrix);
                return read.Matrix;
            }
        }

        /// <summary>
        /// The first empty storage slot that takes returns (not excluded, not sell-thru).
        /// </summary>
        internal static DeckData EmptySlot(Func<DeckData, bool> where = null)
        {
            // Excluded and sell-thru slots are skipped, and the optional where narrows the choice
            // further (ThinVmzProgram passes the VMZ test). The result is null when no slot
            // qualifies.
            return Inventory().FirstOrDefault(s => IsEmpty(s) && !s.Excluded && !DecksManager.Instance.GetDeck(s.Deck).IsSlotSellThru(s.Slot) && (where == null || where(s)));
        }

        /// <summary>
        /// A slot as the sync finds it: an unknown disc is read through the camera when read is set.
        /// </summary>
        internal static void Sync(DeckData slot, bool read, string code)
        {
            // A slot is read only when it is Unknown and read is set; the read id replaces
            // Unknown, and the return date is passed back unchanged.
            if (read && slot.ID == Constants.Inventory.Unknown)
                Store(slot, ReadDisc(), slot.ReturnDate);
            // The result is pushed for every slot, read or not, with the id as it stands after any
            // read.
            Result(code, "The slot was synced.", slot, slot.ID);
        }

        internal static void Thin(string id)
        {
            // The id is looked up across the storage decks; a missing id gives ItemNotFound with
            // no location, and nothing else changes.
            DeckData slot = Find(id);
            if (slot == null)
            {
                Result("ItemNotFound", "The item is not in the inventory.", null, id);
                return;
            }
            // The slot is cleared before the id is recorded in the bin, and the result still
            // carries the cleared slot's location.
            Store(slot, Constants.Inventory.Empty);
            CountersDBManager.Instance.UpdateBinWithBarcode(id);
            Result("ItemThinned", "The item was put in the bin.", slot, id);
        }

        internal static IEnumerable<DeckData> VmzSlots()
        {
            // Inventory order is kept, so the VMZ programs report slots deck by deck.
            return Inventory().Where(s => VMZ.Instance.LocIsInVMZ(s));
        }

        internal static void QlmUnload()
        {
            // QLM decks are the ones Inventory leaves out; every non-empty slot on them is cleared
            // and reported.
            foreach (Deck qlm in DecksManager.Instance.Decks.Where(d => d.IsQlmDeck))
            {
                // The non-empty slots are listed before the loop starts clearing them.
                foreach (DeckData slot in qlm.Slots.Where(s => !IsEmpty(s)).ToList())
                {
                    // The id is saved before Store replaces it, so the result names the unloaded
                    // item.
                    string id = slot.ID;
                    Store(slot, Constants.Inventory.Empty);
                    Result("QlmUnloaded", "The item was unloaded from the QLM.", slot, id);
                }
            }
        }
    }

    internal sealed class InitProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // X is homed before Y, and the first axis that fails stops the run.
            foreach (Axis axis in new[] { Axis.X, Axis.Y })
            {
                MotionResult homed = MotionController.GetController().HomeAxis(axis);
                // On failure InitStatus becomes Failed and E999 names the axis and the motion
                // result. The door is not closed and no InitComplete result is pushed.
                if (homed != MotionResult.Success)
                {
                    State["InitStatus"] = "Failed";
                    Fail("E999", "Init axes error.", string.Format("The HOME{0} operation failed: {1}.", axis, homed));
                    return;
                }
            }
            // The door is closed only after both axes are homed, and InitStatus is set to
            // Initialized before the result goes out.
            VendDoor.Instance.Close();
            State["InitStatus"] = "Initialized";
            Result("InitComplete", "The controller is initialized.");
        }
    }

    internal sealed class VendProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // A prepositioned vend pushes the picker's deck and slot between the barcodes and their count.
            if (Peek() == "PREPOSITION-PICKER")
            {
                // Example: pushes A, B, deck, slot, 2, PREPOSITION-PICKER leave the marker on top.
                // Popping the marker, the count 2 and then the two location values, and pushing
                // the count back, leaves A, B, 2, which PopList reads as [A, B].
                Pop();
                string count = Pop();
                Pop();
                Pop();
                // Pushing the count back restores the plain list layout; the picker location is
                // discarded.
                ExecutionEngine.Instance.ActiveContext.PushTop(count);
            }
            // A repeated id finds its slot the first time. After that vend the slot is Empty, so
            // the repeat is either vended from another slot holding the id or reported as
            // ItemNotFound.
            foreach (string id in PopList())
            {
                DeckData slot = Find(id);
                if (slot == null)
                    Result("ItemNotFound", "The item is not in the inventory.", null, id);
                else
                    Vend(slot);
            }
        }
    }

    internal sealed class VendLocationsProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // Locations that do not exist are already dropped by PopLocations. Each remaining one
            // is vended or reported as SlotEmpty, in push order.
            PopLocations().ForEach(VendStocked);
        }
    }

    internal sealed class VendUnknownProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // The deck is on top, so the client pushes the slot and then the deck. This pop runs
            // before the slot pop inside the call below.
            int deck = PopInt();
            DeckData slot = Slot(deck, PopInt());
            // An unknown location becomes an H001 program error, not a RESULT line.
            if (slot == null)
                Fail("H001", "There is no such location.");
            else
                VendStocked(slot);
        }
    }

    internal sealed class PreposVendProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // Ids are tried in push order and the first one found in the inventory wins; the
            // program only reports that slot. An empty list, or no match, gives ItemNotFound
            // without an id.
            DeckData slot = PopList().Select(Find).FirstOrDefault(s => s != null);
            if (slot == null)
                Result("ItemNotFound", "None of the items is in the inventory.");
            else
                Result("Prepositioned", "The picker is at the item.", slot, slot.ID);
        }
    }

    internal sealed class CheckPickerProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            bool full = PickerBoard.Instance.IsFull();
            Result(full ? "PickerFull" : "PickerEmpty", full ? "The picker holds an item." : "The picker is empty.");
        }
    }

    internal sealed class ResetLocationsProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            foreach (DeckData slot in PopLocations())
            {
                // Only existing locations reach this loop, and the result reports the slot's id as
                // read after the reset.
                DecksManager.Instance.GetDeck(slot.Deck).ResetLocation(slot.Slot);
                Result("LocationReset", "The location was reset.", slot, slot.ID);
            }
        }
    }

    internal sealed class ReturnProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // ReadDisc pushes the Read-ID result before Return pushes ItemReturned or records
            // R001.
            Return(ReadDisc(), DateTime.Now);
        }

        internal void Return(string id, DateTime returned)
        {
            // The return goes to the first qualifying empty storage slot in Inventory order.
            DeckData slot = EmptySlot();
            if (slot == null)
            {
                // When no slot is free, the id goes into the error details and nothing is stored
                // or counted.
                Fail("R001", "There is no empty slot for the return.", id);
                return;
            }
            // The return date is saved with the id, and then the Returns counter rises.
            Store(slot, id, returned);
            CounterManager.Instance.Increment(ReturnCounter);
            Result("ItemReturned", "The item was returned.", slot, id);
        }
    }

    internal sealed class ReturnUnknownProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            DateTime returned;
            // A missing argument (null) and text that does not parse with the invariant culture
            // both fall back to the current local time.
            if (!DateTime.TryParse(Pop(), CultureInfo.InvariantCulture, DateTimeStyles.None, out returned))
                returned = DateTime.Now;
            // The disc is stored with the Unknown id, which a sync with camera reading later
            // replaces.
            new ReturnProgram().Return(Constants.Inventory.Unknown, returned);
        }
    }

    internal sealed class HardSyncProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // The bounds come off in reverse push order, so the client pushes startDeck, endDeck,
            // startSlot and then endSlot. All four are inclusive, and the slot range applies on
            // every deck in the range. Example: 1, 2, 5, 10 syncs slots 5 to 10 on decks 1 and 2,
            // twelve slots in all.
            int endSlot = PopInt(), startSlot = PopInt(), endDeck = PopInt(), startDeck = PopInt();
            // The matching slots are listed first because Sync may store into them while the loop
            // runs.
            foreach (DeckData slot in Inventory().Where(s => s.Deck >= startDeck && s.Deck <= endDeck && s.Slot >= startSlot && s.Slot <= endSlot).ToList())
                Sync(slot, true, "InventoryState");
        }
    }

    internal sealed class SoftSyncProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // Every storage slot is reported as it stands; no camera read is made, so Unknown
            // stays Unknown.
            foreach (DeckData slot in Inventory().ToList())
                Sync(slot, false, "SoftSync");
        }
    }

    internal sealed class SyncLocationsProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // 024's kernel.hardwaresynclocations and 026's sync of unknowns push each location slot first
            foreach (DeckData slot in PopLocations(true))
                Sync(slot, true, "InventoryState");
        }
    }

    internal sealed class MachineInfoProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            List<Deck> decks = DecksManager.Instance.Decks;
            Deck qlm = decks.FirstOrDefault(d => d.IsQlmDeck);
            // MaxDeck is the highest storage deck number and MaxSlot the largest slot count of any
            // storage deck. Both need at least one storage deck, since Max throws on an empty
            // sequence.
            Info("MaxDeck", decks.Where(d => !d.IsQlmDeck).Max(d => d.Number));
            Info("MaxSlot", decks.Where(d => !d.IsQlmDeck).Max(d => d.NumberOfSlots));
            // QlmDeck is left empty when the machine has no QLM deck.
            Info("QlmDeck", qlm == null ? string.Empty : qlm.Number.ToString(CultureInfo.InvariantCulture));
            Info("MerchandizingMode", ControllerConfiguration.Instance.MerchandizingMode);
            // The VMZ counts as configured when its last index is zero or more.
            Info("VMZConfigured", VMZ.Instance.LastIndex >= 0);
            Info("Mode", ControllerConfiguration.Instance.Mode);
        }

        private static void Info(string name, object value)
        {
            // Values are joined through their ToString, so a bool reads True or False and an enum
            // reads as its member name.
            ResultHelper.Instance.CreateInfoResult("MachineInfo", name + "=" + value);
        }
    }

    internal sealed class HardwareStatusProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            Status("MotionController", MotionController.GetController().IsInitialized() ? "Initialized" : "NotInitialized");
            Status("VendDoor", VendDoor.Instance.IsClosed() ? "Closed" : "Open");
            Status("Picker", PickerBoard.Instance.IsFull() ? "Full" : "Empty");
            // The camera has three states: NotConfigured when there is none, and otherwise Running
            // or Stopped.
            Status("Camera", CameraHelper.Camera == null ? "NotConfigured" : CameraHelper.Camera.IsRunning ? "Running" : "Stopped");
        }

        private static void Status(string device, string status)
        {
            ResultHelper.Instance.CreateInfoResult("DeviceStatus", device + "=" + status);
        }
    }

    internal sealed class BarcodesInBinProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // Each bin entry gives one BinItem result, whose message is its put time in the
            // sortable s format and whose item id field holds the barcode.
            foreach (DumpBinEntry entry in CountersDBManager.Instance.GetBarcodesInBin())
                ResultHelper.Instance.CreateInfoResult("BinItem", entry.PutTime.ToString("s"), entry.ID);
        }
    }

    internal sealed class InventoryStatsProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // Grouping keeps Inventory order, so there is one line per storage deck in deck order,
            // with the deck number in the deck field.
            foreach (IGrouping<int, DeckData> deck in Inventory().GroupBy(s => s.Deck))
            {
                // Stocked is whatever is neither empty nor Unknown, while Excluded is counted
                // separately and can overlap the others. Example: 10 slots with 3 empty, 1 Unknown
                // and 2 excluded give Stocked=6;Empty=3;Unknown=1;Excluded=2.
                int empty = deck.Count(IsEmpty), unknown = deck.Count(s => s.ID == Constants.Inventory.Unknown);
                ResultHelper.Instance.CreateResult("InventoryStats", string.Format("Stocked={0};Empty={1};Unknown={2};Excluded={3}",
                    deck.Count() - empty - unknown, empty, unknown, deck.Count(s => s.Excluded)), deck.Key, null, null);
            }
            // A counter that was never created reports 0.
            foreach (string counter in new[] { VendCounter, ReturnCounter })
                ResultHelper.Instance.CreateInfoResult("Counter", counter + "=" + (CounterManager.Instance.Find(counter)?.Value ?? 0));
        }
    }

    internal sealed class QlmUnloadProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            QlmUnload();
        }
    }

    internal sealed class ThinProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // Ids are thinned in push order, and each missing id gets its own ItemNotFound.
            PopList().ForEach(Thin);
        }
    }

    internal sealed class QlmUnloadAndThinProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // The list is popped before QlmUnload pushes any result onto the same stack.
            List<string> ids = PopList();
            // The QLM is unloaded before the ids are thinned.
            QlmUnload();
            ids.ForEach(Thin);
        }
    }

    /// <summary>
    /// Thins to the bin, and moves the rebalanced, redeployed and VMZ items into empty slots of the VMZ.
    /// </summary>
    internal sealed class ThinVmzProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // The four lists come off top first, so the client pushes the bin list first and the
            // VMZ list last.
            List<string> toVmz = PopList(), redeployments = PopList(), rebalances = PopList(), toBin = PopList();
            // Thinning finishes before any move starts.
            toBin.ForEach(Thin);
            // Moves run rebalances first, then redeployments, then VMZ items. EmptySlot is asked
            // again for each id, so each one takes the first empty VMZ slot the earlier moves
            // left.
            foreach (string id in rebalances.Concat(redeployments).Concat(toVmz))
            {
                DeckData from = Find(id), to = EmptySlot(s => VMZ.Instance.LocIsInVMZ(s));
                // A missing item or a full VMZ skips only that id with ItemNotMoved. The location
                // given is the item's slot when it was found, and none otherwise.
                if (from == null || to == null)
                {
                    Result("ItemNotMoved", from == null ? "The item is not in the inventory." : "The VMZ has no empty slot.", from, id);
                    continue;
                }
                // The source is emptied before the target is filled, so the id is held in one slot
                // at a time.
                Store(from, Constants.Inventory.Empty);
                Store(to, id, from.ReturnDate);
                Result("ItemMovedToVMZ", "The item was moved into the VMZ.", to, id);
            }
        }
    }

    internal sealed class VmzRemovedThinsProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // A VMZ slot whose merchandising flags mark a thin but which now holds nothing is
            // reported as a removed thin.
            foreach (DeckData slot in VmzSlots().Where(s => IsEmpty(s) && VMZ.Instance.IsThinType(s.MerchFlags)))
                Result("VMZRemovedThin", "The thin was removed from the VMZ.", slot, slot.ID);
        }
    }

    internal sealed class NonThinsInVmzProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // The opposite test: a stocked VMZ slot, Unknown ones included, whose flags do not
            // mark a thin.
            foreach (DeckData slot in VmzSlots().Where(s => !IsEmpty(s) && !VMZ.Instance.IsThinType(s.MerchFlags)))
                Result("NonThinInVMZ", "The item in the VMZ is not a thin.", slot, slot.ID);
        }
    }

    internal sealed class VmzMerchSummaryProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // One line per distinct flags value found in the VMZ, giving its name and slot count.
            foreach (IGrouping<MerchFlags, DeckData> flag in VmzSlots().GroupBy(s => s.MerchFlags))
                ResultHelper.Instance.CreateInfoResult("VMZMerchSummary", flag.Key + "=" + flag.Count());
        }
    }

    internal sealed class FileMarkerDiskProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // Same pop order as VendUnknownProgram: the deck is on top, with the slot below it.
            int deck = PopInt();
            DeckData slot = Slot(deck, PopInt());
            // The location is reported with whatever id it holds; the id itself is not checked.
            if (slot == null)
                Fail("H001", "There is no such location.");
            else
                Result("MarkerDisk", "The item at the location is the file marker disc.", slot, slot.ID);
        }
    }

    internal sealed class ClearMerchStatusProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // Ids are handled in push order; a missing one gives ItemNotFound, and the rest still
            // run.
            foreach (string id in PopList())
            {
                DeckData slot = Find(id);
                if (slot == null)
                {
                    Result("ItemNotFound", "The item is not in the inventory.", null, id);
                    continue;
                }
                // The reset is done on the deck that holds the item, by slot number.
                DecksManager.Instance.GetDeck(slot.Deck).ResetLocation(slot.Slot);
                Result("MerchStatusCleared", "The merchandising status was cleared.", slot, id);
            }
        }
    }

    internal sealed class BarcodeVmzPositionProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            foreach (string id in PopList())
            {
                DeckData slot = Find(id);
                // The message carries the index, which is -1 when the id is not in the inventory.
                int index = slot == null ? -1 : VMZ.Instance.FindIndex(slot);
                Result("VMZPosition", index.ToString(CultureInfo.InvariantCulture), slot, id);
            }
        }
    }

    internal sealed class ReadFraudDiscProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // The fraud-disc read is handed whole to TesterReadDiskJob, and this program adds no
            // result of its own.
            new TesterReadDiskJob().Execute();
        }
    }

    /// <summary>
    /// Empties the decks given for their redeployment: their items go to the bin.
    /// </summary>
    internal sealed class PrepForRedeployProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // The list holds deck numbers parsed with the invariant culture. A non-number throws
            // before that deck's work starts.
            foreach (int deck in PopList().Select(d => int.Parse(d, CultureInfo.InvariantCulture)))
            {
                // The deck's stocked slots are listed first, and each is then thinned by its id.
                foreach (DeckData slot in Inventory().Where(s => s.Deck == deck && !IsEmpty(s)).ToList())
                    Thin(slot.ID);
                // A DeckData made only to carry the deck number fills the result's deck field.
                Result("DeckPrepared", "The deck is ready for redeployment.", new DeckData { Deck = deck });
            }
        }
    }

    internal sealed class PrepUnloadZoneProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // The rotation is popped, but the value below it is only peeked and stays on the
            // stack. When nothing is there, LastDeck is blank.
            int rotation = PopInt();
            string lastDeck = Peek();
            ResultHelper.Instance.CreateInfoResult("UnloadZonePrepared", string.Format("Rotation={0};LastDeck={1}", rotation, lastDeck));
        }
    }

    /// <summary>
    /// Stand-in for a program whose device the emulated controller does not model: it reports the work as done.
    /// </summary>
    internal sealed class DeviceStandInProgram : HalProgram
    {
        /// <summary>
        /// The code this program pushes as an info result, set per name in the program table.
        /// </summary>
        private readonly string m_code;
        /// <summary>
        /// The message pushed with that code.
        /// </summary>
        private readonly string m_message;

        internal DeviceStandInProgram(string code, string message)
        {
            m_code = code;
            m_message = message;
        }

        protected override void ExecuteInner()
        {
            // Only this fixed info result is pushed; nothing else is touched.
            ResultHelper.Instance.CreateInfoResult(m_code, m_message);
        }
    }

    internal sealed class RemoveHardwareCorrectionStatsProgram : HalProgram
    {
        protected override void ExecuteInner()
        {
            // The top value is read without popping, and an empty stack reports All. The stack and
            // State are left as they are.
            string stat = Peek();
            ResultHelper.Instance.CreateInfoResult("HardwareCorrectionStatsRemoved", stat ?? "All");
        }
    }
}
