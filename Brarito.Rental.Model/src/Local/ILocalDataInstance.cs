/*
 * Loaded bad-card list, a dictionary keyed by string, with lookup, update and removal of one
 * account by its hash id.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Local
{
    public interface ILocalDataInstance
    {
        Dictionary<string, IBadCard> BadCardList { get; }

        bool IsAccountOnOfflineBadCardList(string hashId);

        void UpdateAccountOnOfflineBadCardList(string hashId);

        void RemoveAccountFromOfflineBadCardList(string hashId);
    }
}
