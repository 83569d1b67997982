/*
 * Store for offline data: loads an instance holding the bad-card list, updates or removes single
 * bad cards, and keeps a list of removed queue items.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Local
{
    public interface ILocalData
    {
        ILocalDataInstance LoadData();

        void UpdateBadCard(IBadCard badCard);

        void RemoveBadCard(IBadCard badCard);

        void AddRemovedQueueItem(RemovedQueueItem item);

        List<RemovedQueueItem> GetRemovedQueueItems();

        void DeleteRemovedQueueItem(RemovedQueueItem item);
    }
}
