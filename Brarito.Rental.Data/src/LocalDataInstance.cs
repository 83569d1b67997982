/*
 * Tracks cards marked bad while offline, in an in-memory dictionary keyed by hash id. Each update
 * or removal changes the dictionary first and then hands the same record to the injected local
 * data store. The dictionary starts empty, and nothing in this class fills it from the store.
 */
using Brarito.Rental.Model.Local;
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Data
{
    public class LocalDataInstance : ILocalDataInstance
    {
        
        public Dictionary<string, IBadCard> BadCardList
        {
            get
            {
                return _badCardList;
            }
        }
        
        /// <summary>
        /// A null hashId makes the dictionary lookup throw, unlike the update and remove methods,
        /// which ignore null or empty ids.
        /// </summary>
        public bool IsAccountOnOfflineBadCardList(string hashId)
        {
            return BadCardList.ContainsKey(hashId);
        }

        public LocalDataInstance(ILocalData localData)
        {
            this._localData = localData;
        }
        
        public void UpdateAccountOnOfflineBadCardList(string hashId)
        {
            if (!string.IsNullOrEmpty(hashId))
            {
                IBadCard badCard = null;
                // New cards start at zero attempts so the increment below takes them to 1.
                if (!BadCardList.TryGetValue(hashId, out badCard))
                {
                    badCard = new BadCard {
                        HashId = hashId,
                        NumberOfAttempts = 0
                    };
                    BadCardList[hashId] = badCard;
                }
                // A null count is treated as no attempts, so it becomes 1; otherwise the count
                // goes up by one, for example 2 becomes 3.
                badCard.NumberOfAttempts = ((badCard.NumberOfAttempts == null) ? 1 : (badCard.NumberOfAttempts + 1));
                badCard.LastAttempt = DateTime.Now;
                _localData.UpdateBadCard(badCard);
            }
        }
        
        public void RemoveAccountFromOfflineBadCardList(string hashId)
        {
            IBadCard badCard = null;
            // Unknown or empty ids are ignored, and the store is only told to remove records that
            // were in the dictionary.
            if (!string.IsNullOrEmpty(hashId) && BadCardList.TryGetValue(hashId, out badCard))
            {
                BadCardList.Remove(hashId);
                _localData.RemoveBadCard(badCard);
            }
        }

        private ILocalData _localData;
        private Dictionary<string, IBadCard> _badCardList = new Dictionary<string, IBadCard>();
    }
}
