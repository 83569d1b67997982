/*
 * Marketing calls: an e-mail confirmation that returns a remote service result, and a kiosk opt-in
 * that returns an ErrorList for the items given.
 */
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model.Personalization;

namespace Brarito.Rental.Model.KioskClientService.Marketing
{
    public interface IKioskClientServiceMarketing
    {
        IRemoteServiceResult EmailConfirmation(long kioskId, string emailAddress, string accountNumber);

        ErrorList KioskOptIn(long kioskId, IEnumerable<IOptInItem> optInItems);
    }
}
