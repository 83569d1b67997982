/*
 * Stores kiosk-local records in the Local data store: a bad-card list keyed by hash id and a
 * removed-queue of barcode and status items. LoadData reads the bad-card table once into a new
 * LocalDataInstance, while UpdateBadCard and RemoveBadCard write single changes back.
 * Removed-queue items are added, listed and deleted under one lock per LocalData object, so those
 * calls on the same object do not interleave. Values are written as strings built by
 * VistaDBStringHelper and read back with ParseLuaValue. Reads skip bad entries through
 * TryCatchData, and write failures are logged and passed to
 * EnvironmentFunctions.HandleDataStoreErrors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Kernel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Local;

namespace Brarito.Rental.Data
{
    public class LocalData : ILocalData
    {
        /// <summary>
        /// The lock is an instance field, so it orders removed-queue calls only on the same
        /// LocalData object.
        /// </summary>
        private object _removedQueueLock = new object();
        public ILocalDataInstance LoadData()
        {
            var instance = new LocalDataInstance(this);
            LoadBadCardList(instance);

            return instance;
        }

        /// <summary>
        /// Only fields that have values are written, so a card with neither field stores an empty
        /// map. LastAttempt is written in LastAttemptFormat, which keeps minutes and drops seconds,
        /// and LoadBadCardList must read it back with the same format.
        /// </summary>
        public void UpdateBadCard(IBadCard badCard)
        {
            if (badCard == null) return;

            var data = new Dictionary<string, object>();
            if (badCard.NumberOfAttempts != null) data[Constants.NumberOfAttempts] = badCard.NumberOfAttempts.Value;
            if (badCard.LastAttempt != null) data[Constants.LastAttempt] = badCard.LastAttempt.Value.ToString(Constants.LastAttemptFormat);

            var value = VistaDBStringHelper.ToString(data);
            Set(Constants.BadCardList, badCard.HashId, value);
        }

        public void RemoveBadCard(IBadCard badCard)
        {
            if (badCard == null || badCard.HashId == null) return;

            Remove(Constants.BadCardList, badCard.HashId);
        }

        public void AddRemovedQueueItem(RemovedQueueItem item)
        {
            var data = new Dictionary<string, object>
            {
                { Constants.Barcode, item.Barcode },
                { Constants.Status, item.Status }
            };

            var value = VistaDBStringHelper.ToString(data);

            // Taking the lock only around the write keeps it from landing in the middle of a
            // GetRemovedQueueItems read or a delete.
            lock (_removedQueueLock)
            {
                Set(Constants.RemovedQueue, item.HashId, value);
            }
            
        }

        /// <summary>
        /// Returns a snapshot; entries stay in the store until DeleteRemovedQueueItem removes them.
        /// A missing barcode or status key leaves that property null, and an entry that fails to
        /// parse is skipped.
        /// </summary>
        public List<RemovedQueueItem> GetRemovedQueueItems()
        {
            var list = new List<RemovedQueueItem>();

            lock (_removedQueueLock)
            {
                GetAll(Constants.RemovedQueue).ForEach(item =>
                {
                    TryCatchData("LocalData.RemovedQueue", item, () =>
                    {
                        var removedQueueItem = new RemovedQueueItem
                        {
                            HashId = item.Key
                        };

                        var data = item.Value.ParseLuaValue();

                        if (data.ContainsKey(Constants.Barcode))
                        {
                            removedQueueItem.Barcode = data[Constants.Barcode]?.ToString();
                        }

                        if (data.ContainsKey(Constants.Status))
                        {
                            removedQueueItem.Status = data[Constants.Status]?.ToString();
                        }

                        list.Add(removedQueueItem);
                    });
                });
            }
            return list;
        }

        public void DeleteRemovedQueueItem(RemovedQueueItem item)
        {
            lock (_removedQueueLock)
            {
                // RemoveIfExists checks first, so deleting an item that is already gone only logs
                // a message.
                RemoveIfExists(Constants.RemovedQueue, item.HashId);
            }
        }

        #region Private Member Functions

        private void LoadBadCardList(LocalDataInstance instance)
        {
            GetAll(Constants.BadCardList).ForEach((item) =>
            {
                TryCatchData("LocalData.LoadBadCardList", item, () =>
                {
                    var id = item.Key;
                    // Keeps any entry already in the list for this id instead of overwriting it.
                    if (instance.BadCardList.ContainsKey(id)) return;

                    IBadCard badCard = new BadCard
                    {
                        HashId = item.Key
                    };

                    var value = item.Value.ParseLuaValue();
                    int attempts = 0;
                    // An unparsable or absent count leaves NumberOfAttempts null instead of zero.
                    // A stored null value throws on ToString, and TryCatchData then skips the
                    // whole entry.
                    if (value.ContainsKey(Constants.NumberOfAttempts) &&
                        int.TryParse(value[Constants.NumberOfAttempts].ToString(), out attempts))
                    {
                        badCard.NumberOfAttempts = attempts;
                    }

                    DateTime lastAttempt;
                    // Parsing uses the exact LastAttemptFormat with en-US culture, so a value in
                    // any other layout leaves LastAttempt null.
                    if (value.ContainsKey(Constants.LastAttempt) &&
                        DateTime.TryParseExact(value[Constants.LastAttempt].ToString(),
                        Constants.LastAttemptFormat, new CultureInfo("en-US"),
                        DateTimeStyles.None, out lastAttempt))
                    {
                        badCard.LastAttempt = lastAttempt;
                    }

                    instance.BadCardList[badCard.HashId] = badCard;
                });
            });
        }

        /// <summary>
        /// Same isolation as in CacheData: one bad entry is logged with its key and value and
        /// skipped, and a failure while logging is caught as well.
        /// </summary>
        private void TryCatchData(string name, KeyValuePair<string, string> pair, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                try
                {
                    LogHelper.Instance.Log(
                        $"{name} - Unhandled exception occurred, skipping {$"Key: {pair.Key} Value: {pair.Value}"}",
                        ex);
                }
                catch (Exception ex2)
                {
                    LogHelper.Instance.Log($"{nameof(LocalData)}.{nameof(TryCatchData)} - An unhandled exception ocurred",
                        ex2);
                }
            }
        }

        /// <summary>
        /// Reads the Local store only; a missing service, null result or exception yields an empty
        /// dictionary, and values that are not strings are ignored.
        /// </summary>
        private static Dictionary<string, string> GetAll(string tableName)
        {
            var dict = new Dictionary<string, string>();
            try
            {
                var data = ServiceLocator.Instance.GetService<IDataStoreService>();
                if (data == null) return dict;

                var values = data.GetAll(Constants.Local, tableName);
                if (values == null) return dict;

                values.ForEach(item =>
                                {
                                    if (item.Value is string)
                                    {
                                        dict[item.Key] = Convert.ToString(item.Value);
                                    }
                                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(
                    $"{nameof(LocalData)}.{nameof(GetAll)}{tableName} - An unhandled exception ocurred", ex);
            }
            return dict;
        }

        /// <summary>
        /// With no data store service the write is silently dropped. An exception is logged and
        /// passed to HandleDataStoreErrors instead of propagating to the caller.
        /// </summary>
        private void Set(string tableName, string keyName, string value)
        {
            try
            {
                var data = ServiceLocator.Instance.GetService<IDataStoreService>();
                if (data == null) return;

                data.Set(Constants.Local, tableName, keyName, value);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(
                    $"An exception was raised in {nameof(LocalData)}.{nameof(Set)}({Constants.Local},{tableName},{keyName}).",
                    ex);
                EnvironmentFunctions.HandleDataStoreErrors(Constants.Local);
            }
        }

        private void Remove(string tableName, string keyName)
        {
            try
            {
                var data = ServiceLocator.Instance.GetService<IDataStoreService>();
                if (data == null) return;

                data.Remove(Constants.Local, tableName, keyName);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(
                    $"An exception was raised in {nameof(LocalData)}.{nameof(Remove)}({Constants.Local},{tableName},{keyName}).",
                    ex);
                EnvironmentFunctions.HandleDataStoreErrors(Constants.Local);
            }
        }

        /// <summary>
        /// Reads the entry first and removes it only if it exists; the error path is the same as in
        /// Set and Remove.
        /// </summary>
        private void RemoveIfExists(string tableName, string keyName)
        {
            try
            {
                var dataStoreService = ServiceLocator.Instance.GetService<IDataStoreService>();
                if (dataStoreService is null)
                {
                    return;
                }

                var previousEntry = dataStoreService.Get(Constants.Local, tableName, keyName);
                if (previousEntry is null)
                {
                    LogHelper.Instance.Log($"{nameof(LocalData)}.{nameof(RemoveIfExists)}{tableName} - keyName {keyName} does not exist");
                    return;
                }

                dataStoreService.Remove(Constants.Local, tableName, keyName);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log(
                    $"An exception was raised in {nameof(LocalData)}.Remove({Constants.Local},{tableName},{keyName}).",
                    ex);
                EnvironmentFunctions.HandleDataStoreErrors(Constants.Local);
            }
        }

        #endregion

        /// <summary>
        /// Table names, field keys and the date format shared by the writers and readers above;
        /// changing a value orphans data already stored under the old name.
        /// </summary>
        public class Constants
        {
            public const string BadCardList = "BadCardList";
            public const string NumberOfAttempts = "number_of_attempts";
            public const string LastAttempt = "last_attempt";
            public const string LastAttemptFormat = "yyyyMMddHHmm";
            public const string Local = "Local";
            public const string RemovedQueue = "RemovedQueue";
            public const string Barcode = "barcode";
            public const string Status = "status";
        }
    }

    /// <summary>
    /// Null properties mean the value was not recorded or could not be parsed, and UpdateBadCard
    /// omits them when saving.
    /// </summary>
    public class BadCard : IBadCard
    {
        public string HashId { get; set; }
        public int? NumberOfAttempts { get; set; }
        public DateTime? LastAttempt { get; set; }
    }
}
