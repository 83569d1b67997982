/*
 * Starts an offer flow and reports its bool outcome through a callback.
 */
using System;

namespace Brarito.Rental.Services
{
    public interface IAfterSwipeOfferService
    {
        void StartOfferFlow(Action<bool> callbackAction);
    }
}
