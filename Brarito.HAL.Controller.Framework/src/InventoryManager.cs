/*
 * Keeps the slot inventory in one database table, one row per deck and slot with its ID, last
 * return time, excluded flag, empty-stuck count and merchandising flags. A single instance is
 * reached through Instance, and its constructor opens the database file in the configured data
 * directory. SQL text is built by string formatting, collected in Transaction objects and run
 * against Store, and most writers lock the instance while doing so. UpdateSlot, RemoveEntries and
 * UpdateDeckInventory expect Initialize to have run; if it has not, Validate logs an error and the
 * call still proceeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brarito.HAL.Core;
using Brarito.HAL.DataStorage;

namespace Brarito.HAL.Controller.Framework
{
	public class InventoryManager
	{
		#region Data
		/// <summary>
		/// Same 100-character width as the ID column's VarChar(100) in the CREATE TABLE below.
		/// </summary>
		internal const int MaximumBarcodeLength = 100;

		private const string DatabaseName = "HALData.vdb3";
		private const string InventoryTable = "Inventory_v1";
		#endregion

		#region Properties

		public static InventoryManager Instance
		{
		  get
		  {
        return Singleton<InventoryManager>.Instance;
		  }
		}

		private bool Initialized
		{
			get; set;
		}
		#endregion

		#region Construction
		/// <summary>
		/// Constructor, initialized the database helper.
		/// </summary>
		private InventoryManager()
		{
			// Runs on first access to Instance, so the configuration's data directory must be
			// available by then.
			var inventoryPath = Path.Combine(ControllerConfiguration.Instance.DataDirectory, DatabaseName);
			Store = new VistaDBHelper(inventoryPath, true);
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// This function will fill the inventory table with UNKNOWN entries for every deck.
		/// </summary>
		public bool CreateUnknownDatabase(int maxSlotsPerDeck, bool setResetFlag)
		{
			var locs = new List<DeckData>();
			DecksManager.Instance.ForAllDecksDo(delegate(Deck deck)
			{
        // QLM decks always get 80 rows; others get maxSlotsPerDeck, e.g. maxSlotsPerDeck 60 gives
        // slots 1..60 with ID UNKNOWN.
        int c = deck.IsQlmDeck ? 80 : maxSlotsPerDeck;
		  	for (int i = 1; i <= c; i++)
		  	{
					locs.Add(new DeckData{Deck = deck.Number, Slot = i, ID = "UNKNOWN", ReturnDate = null});
		  	}
		  	return true;
		  });

			if (setResetFlag)
			{
				// Read back by ShouldCleanupInit on the next Initialize, which then marks every
				// slot EMPTY and removes the option.
				SecretOptions.Instance.SetValue("InitializeState", "InitUnknown");
			}

			// Existing rows are not removed first, and ComputeInsertCommand writes Excluded false
			// and zero counts for each row.
			return Instance.BulkInsert(locs);  
		}

		#region Upgrade path

		/// <summary>
		/// Returns false only when the table cannot be created, the rows cannot be inserted, or
		/// validation finds a count or row mismatch; every other path returns true.
		/// </summary>
		public static bool UpdateInventoryDatabaseOnUpgrade(TextWriter writer, bool validate, bool makeEmptyAfterInstall)
		{
			writer.Write("Upgrading inventory datbase...");

      const string legacyTableName = "LiveInventory_v2";

			var inventory = InventoryManager.Instance;
			// An existing table is kept as is; only a missing one is created.
			if (!inventory.Store.TableExists(InventoryManager.InventoryTable))
			{
				var query = string.Format("CREATE TABLE [{0}] ( [Deck] INT NOT NULL, [Slot] INT NOT NULL, [ID] VarChar(100) NOT NULL, [LastReturnTime] DateTime, [Excluded] bit NOT NULL, [EmptyStuckCount] INT NOT NULL, [MerchFlags] INT NOT NULL)", InventoryManager.InventoryTable);
				if(!inventory.Store.CreateTable(query))
				{
          writer.WriteLine("Unable to create new database table.");
					return false;
				}
			}

			// Read data from previous version database
			if (!inventory.Store.TableExists(legacyTableName))
			{
				// makeEmptyAfterInstall only matters when there is no legacy table;
				// CreateNonEmptyTable refuses if the new table already has rows, and its result is
				// not checked here.
				if (makeEmptyAfterInstall)
				{
					inventory.CreateNonEmptyTable("EMPTY");
				}
				writer.WriteLine("There is no legacy inventory to import.");
				return true; // No changes or upgrades to do.         
			}

			var inventoryData = inventory.GetLegacyInventory(legacyTableName);
			if (inventoryData.Count == 0)
			{
				// An empty legacy table always fills the new table with EMPTY rows, and the legacy
				// table is not dropped on this path.
				inventory.CreateNonEmptyTable("EMPTY");
				writer.WriteLine("There is no inventory to import.");
				return true;
			}

			var sorter = new DeckInfoSorter();
			// Sorted by deck then slot so the validation below can compare this list index by
			// index against the rows read back from the new table.
			inventoryData.Sort(sorter);

			// Insert into the new table
			if (!inventory.BulkInsert(inventoryData))
			{
				writer.WriteLine("Unable to insert inventory.");
				return false;
			}

			// Migrate problem locations
			var problems = CountersDBManager.Instance.LoadLocations();
			if (problems.Count > 0)
			{
				writer.Write("Migrate problem locations ...");
				// This Transaction gets its store at Execute rather than in the constructor,
				// unlike BulkUpdate and BulkInsert.
				using (var txn = new Transaction(TransactionType.SerialQueue))
				{
					const string fmt = "UPDATE {0} SET EmptyStuckCount = '{1}' WHERE  Deck = '{2}' AND Slot = '{3}'";
					foreach (var p in problems)
					{
						txn.Enqueue(string.Format(fmt, inventory.TableName, p.ProblemCount, p.Deck, p.Slot));
					}
					txn.Execute(inventory.Store);
				}
				writer.WriteLine(" ok.");
			}
			else
			{
				writer.WriteLine("There are no problem locations to migrate.");
			}

			// Migrate legacy excludes
			var excludes = CountersDBManager.Instance.ReadLegacyExcludes();
			if (excludes.Count > 0)
			{
				writer.Write("Migrate legacy excludes ...");
				using (var txn = new Transaction(TransactionType.SerialQueue))
				{
					const string fmt = "UPDATE {0} SET Excluded = '1' WHERE  Deck = '{1}' AND Slot = '{2}'";
					foreach (var ex in excludes)
					{
						txn.Enqueue(string.Format(fmt, inventory.TableName, ex.Deck, ex.Slot));
					}
					txn.Execute(inventory.Store);
				}
				writer.WriteLine(" ok.");
			}
			else
			{
				writer.WriteLine("There are no legacy excludes to migrate.");
			}

			// Check the counts are correct.
			var imported = false;
			try
			{
				// Skipping validation counts as success, so the finally block drops the legacy
				// table.
				if (!validate)
				{
					writer.WriteLine("Import successful.");
					imported = true;
					return true;
				}

				// GetLegacyInventory reads only Deck, Slot, ID and LastReturnTime, so the migrated
				// excludes and stuck counts are not read back here.
				var inventoryUpdatedData = inventory.GetLegacyInventory(inventory.TableName);
        if (inventoryUpdatedData.Count != inventoryData.Count)
        {
          writer.WriteLine(" ***import failure: new count {0} doesn't match old {1}", inventoryUpdatedData.Count, inventoryData.Count);
          return false;
        }

			  int failedImportCount = 0;
				for (int i = 0; i < inventoryUpdatedData.Count; i++)
			  {
			    var old = inventoryData[i];
			    var @new = inventoryUpdatedData[i];
			    if (!old.Equals(@new))
			    {
			      failedImportCount++;
            writer.WriteLine(" *** compare failure at index {0}", i);
			    }
			  }

				writer.WriteLine(" import complete.");
				// A single mismatched index, e.g. failedImportCount 1, returns false and keeps the
				// legacy table.
				imported = failedImportCount == 0;
				return imported;
			}
			finally
			{
				// The legacy table is dropped only after a successful import, so a failed import
				// can be retried from it.
				if (imported)
				{
					inventory.Store.DropTable(legacyTableName);
				}
			}
		}

		#endregion

		#region Updates

		/// <summary>
		/// EnqueueUpdate, EnqueueInsert and ExecuteTransaction let a caller batch commands into its
		/// own Transaction; none of them locks or calls Validate.
		/// </summary>
		internal void EnqueueUpdate(Transaction txn, DeckData data)
		{
			txn.Enqueue(UpdateCommand(data));
		}

		internal void EnqueueInsert(Transaction txn, DeckData data)
		{
			txn.Enqueue(ComputeInsertCommand(data));
		}

		internal bool ExecuteTransaction(Transaction txn)
		{
			return txn.Execute(Store);
		}

		internal bool UpdateSlot(DeckData data)
		{
			bool updated;
			lock (this)
			{
				Validate();
				updated = Store.Update(UpdateCommand(data));
			}
			return updated;
		}

		/// <summary>
		/// Each location becomes one UPDATE in a SerialQueue transaction; the result is whatever
		/// Execute returns, and no Validate check is made.
		/// </summary>
		internal bool BulkUpdate(List<DeckData> locs)
		{
			lock (this)
			{
				using (var helper = new Transaction(Store, TransactionType.SerialQueue))
				{
					foreach (var l in locs)
					{
						helper.Enqueue(UpdateCommand(l));
					}
					var executed = helper.Execute();
					return executed;
				}
			}
		}

		internal bool BulkInsert(List<DeckData> locs)
		{
			lock (this)
			{
				using (var helper = new Transaction(Store, TransactionType.SeriallyExecuteAndIgnore))
				{
					foreach (var l in locs)
					{
						helper.Enqueue(ComputeInsertCommand(l));
					}
					var inserted = helper.Execute();
					return inserted;
				}
			}
		}

		#endregion Updates

		#region Legacy

		internal bool RemoveEntries(Deck deck, Range slots)
		{
			lock (this)
			{
				Validate();

				using (var helper = new Transaction(Store, TransactionType.BulkDelete))
				{
					// The slot range is inclusive: Start 3 and End 5 enqueue deletes for slots 3,
					// 4 and 5; End below Start enqueues nothing.
					for (int slot = slots.Start; slot <= slots.End; slot++)
					{
						helper.Enqueue(string.Format("DELETE FROM {0} WHERE Deck = '{1}' AND Slot = '{2}'", TableName,
																				 deck.Number, slot));
					}
					var removed = helper.Execute();
					return removed;
				}
			}
		}

		#endregion

		/// <summary>
		/// Called by DecksManager upon first communication with a harness.
		/// </summary>
		internal bool Initialize()
		{
			// The flag is read before taking the lock, and Initialize returns true on every path.
			if (Initialized)
			{
				return true; // already set up.
			}
			LogHelper.Instance.Log(" >> InventoryManager.InitializeRepresentation()", LogEntryType.Debug);
			lock (this)
			{
				// ShouldCleanupInit removes the option when it answers true, so the EMPTY marking
				// happens at most once for each time the option is set.
				if (ShouldCleanupInit())
				{
					LogHelper.Instance.Log("First init - mark DB EMPTY.", LogEntryType.Info);
					MarkInventoryEmpty();
				}
			}
			Initialized = true;
			LogHelper.Instance.Log(" << InventoryManager.Initialize()", LogEntryType.Debug);
			return true;
		}

		/// <summary>
		/// For a given deck, sets the ID of every slot in the database to a new value.
		/// </summary>
		internal bool UpdateDeckInventory(Deck deck, string setAs)
		{
			const string fmt = "UPDATE {0} SET ID = '{1}' WHERE  Deck = '{2}' AND Slot = '{3}'";

			lock (this)
			{
				Validate();
				
				using (var helper = new Transaction(Store, TransactionType.SerialQueue))
				{
					// Covers slots 1..NumberOfSlots and only changes rows that exist; slots
					// without a row are not added.
					for (int i = 1; i <= deck.NumberOfSlots; i++)
					{
						var command = string.Format(fmt, TableName, EscapeSql(setAs), deck.Number, i);
						helper.Enqueue(command);
					}

					if (!helper.Execute())
					{
						LogHelper.Instance.Log(
							string.Format("There was an error setting the inventory on deck {0} to {1}", deck.Number, setAs),
							LogEntryType.Info);
						return false;
					}
					return true;
				}
			}
		}

		#endregion

		#region Properties - Internal

		/// <summary>
		/// Writes every mutable column of the row keyed by Deck and Slot: ID with quotes doubled,
		/// Excluded as 1 or 0, MerchFlags as its long value; the time string from
		/// FormatNullableTime is placed unquoted.
		/// </summary>
		internal string UpdateCommand(DeckData data)
		{
			var time = Store.FormatNullableTime(data.ReturnDate);
			return String.Format(
						"UPDATE {0} SET ID = '{1}', LastReturnTime = {2}, Excluded = '{3}', EmptyStuckCount = '{4}', MerchFlags = '{5}' WHERE  Deck = '{6}' AND Slot = '{7}'",
						TableName, EscapeSql(data.ID), time, (data.Excluded ? 1 : 0), data.EmptyStuckCount, (long) data.MerchFlags, data.Deck,
						data.Slot);
		}

    internal string TableName
		{
			get { return InventoryTable; }
		}

		internal VistaDBHelper Store
		{
			get; private set; 
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Marks every slot in the database as EMPTY and not excluded.
		/// </summary>
		private bool MarkInventoryEmpty()
		{
			// Called from Initialize inside its lock; it updates existing rows only, so slots
			// missing from the table stay missing.
			using (var tx = new Transaction(Store, TransactionType.SerialQueue))
			{
				// One template is reused for every slot; this works because UpdateCommand turns it
				// into a string before Deck and Slot change again.
				var templateData = new DeckData
				{
					Excluded = false,
					EmptyStuckCount = 0,
					ReturnDate = null,
					ID = "EMPTY",
					MerchFlags = MerchFlags.None
				};

				DecksManager.Instance.ForAllDecksDo(delegate(Deck deck)
				{
				  for (int i = 1; i <= deck.NumberOfSlots; i++)
				  {
				    templateData.Deck = deck.Number;
				    templateData.Slot = i;
				    tx.Enqueue(UpdateCommand(templateData));
				  }
				  return true;
				});
				return tx.Execute();
			}
		}

		/// <summary>
    /// Loads the deck data for a single deck.
    /// </summary>
    internal List<DeckData> LoadDeck(int deck)
    {
      var tempList = new List<DeckData>();
      var query = string.Format("SELECT Slot, ID, LastReturnTime, Excluded, EmptyStuckCount, MerchFlags FROM [{0}] where Deck={1}", TableName, deck);
			// LastReturnTime is read as text and parsed; empty or unparsable text gives a null
			// ReturnDate instead of failing the load.
			Store.ExectuteSelectQuery(delegate(IDataReader reader)
      {
        DateTime? returnDate = null;
        string returnTime = reader.ReadString(2);
        if (!string.IsNullOrEmpty(returnTime))
        {
          try
          {
            returnDate = DateTime.Parse(returnTime);
          }
          catch
          {
            returnDate = null;
          }
        }

        var data = new DeckData
        {
          Deck = deck,
          Slot = reader.ReadInt(0),
          ID = reader.ReadString(1),
          ReturnDate = returnDate,
          Excluded = reader.ReadBoolean(3),
          EmptyStuckCount = reader.ReadInt(4),
          MerchFlags = (MerchFlags) reader.ReadInt64(5)
        };
        tempList.Add(data);
      }, query);

		  // All rows share one deck, so sorting by slot alone is enough.
		  tempList.Sort(new DeckSlotSorter());
      return tempList;
    }

		/// <summary>
		/// Does not throw: the new Exception is only passed to the log, and the caller continues.
		/// </summary>
		private void Validate()
		{
			if (!Initialized)
			{
				var exp = new Exception();
				LogHelper.Instance.Log("Inventory method called without initialization!", exp);
			}
		}

		/// <summary>
		/// SAFETY! Performs a cleanup of the database for emulated mode.
		/// </summary>
		/// <returns>True if we want to clean up the database.</returns>
		private static bool ShouldCleanupInit()
		{
			// Emulated mode never cleans up and leaves the option in place.
			if (ControllerConfiguration.Instance.Mode == ControllerMode.Emulated)
			{
				return false;
			}

			// A missing option gives NONE; only InitUnknown, compared case-insensitively, triggers
			// cleanup, and the option is removed so the next call returns false.
			var state = SecretOptions.Instance.GetValue("InitializeState", "NONE");
			if (state.Equals("InitUnknown", StringComparison.CurrentCultureIgnoreCase))
			{
				SecretOptions.Instance.RemoveOption("InitializeState");
				return true;
			}

			return false;
		}

		/// <summary>
		/// Inserts a row into the database.
		/// </summary>
		private string ComputeInsertCommand(DeckData loc)
		{
			// Only Deck, Slot, ID and ReturnDate come from loc; Excluded, EmptyStuckCount and
			// MerchFlags are always written as false, 0 and 0.
			var time = Store.FormatNullableTime(loc.ReturnDate);
			return string.Format("INSERT INTO [{0}] (Deck, Slot, ID, LastReturnTime, Excluded, EmptyStuckCount, MerchFlags) VALUES ('{1}', '{2}', '{3}', {4}, false, '0', '0')",
				TableName, loc.Deck, loc.Slot, EscapeSql(loc.ID), time);
		}

		private static string EscapeSql(string value)
		{
			// Doubles each single quote, e.g. a'b becomes a''b; null stays null, which
			// string.Format writes as an empty string.
			return value == null ? null : value.Replace("'", "''");
		}

		private int RecordCountInner()
		{
			int count = Store.GetTableRowCount(string.Format("SELECT COUNT(*) FROM {0}", TableName));
			return count;
		}

		private bool RowExistsQuery(int deck, int slot)
		{
			var query = string.Format("select count(1) from {0} where deck = '{1}' and slot = '{2}'", TableName, deck, slot);
			return Store.RowExists(query);
		}

		/// <summary>
		/// Reads the four original columns from whichever table is named, so it serves both the
		/// legacy table and the new one; a NULL LastReturnTime becomes null and the other DeckData
		/// fields keep their defaults.
		/// </summary>
		private List<DeckData> GetLegacyInventory(string table)
		{
			List<DeckData> tempList = new List<DeckData>();
			{
				var query = string.Format("SELECT Deck, Slot, ID, LastReturnTime FROM [{0}]", table);
				Store.ExectuteSelectQuery(delegate(IDataReader reader)
				{
					var deck = reader.ReadInt(0);
					var slot = reader.ReadInt(1);
					var id = reader.ReadString(2);
					DateTime? ret = null;
					if (!reader.IsNull(3))
					{
						ret = reader.ReadDateTime(3);
					}
					var data = new DeckData
					{
						Deck = deck,
						Slot = slot,
						ID = id,
						ReturnDate = ret
					};

					tempList.Add(data);
				}, query);
			}
			return tempList;
		}
		
		private bool CreateNonEmptyTable(string fillIdAs)
		{
			// Refuses to fill a table that already has any row, so the fill never lands on top of
			// an existing inventory.
			if (RecordCountInner() > 0)
			{
				LogHelper.Instance.Log("Cannot fill table: rows exist.");
				return false;
			}

			var locs = new List<DeckData>();

			DecksManager.Instance.ForAllDecksDo(delegate(Deck deck)
			{
			  for (int i = 1; i <= deck.NumberOfSlots; i++)
			  {
			    locs.Add(new DeckData
			    {
			      Deck = deck.Number,
			      Slot = i,
			      ID = fillIdAs,
			      ReturnDate = null,
			      EmptyStuckCount = 0,
			      Excluded = false,
			      MerchFlags = MerchFlags.None
			    });
			  }
			  return true;
			});

			return Instance.BulkInsert(locs);
		}
		
		#endregion
	}
}
