/*
 * Loyalty calls that all return untyped string-to-object dictionaries. They cover an account
 * update with contact details, a SecureString PIN and two opt-in flags, and accrual and redemption
 * estimates for a cart message.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading.Tasks;
using Brarito.Rental.Model.Personalization;

namespace Brarito.Rental.Model.KioskClientService.Loyalty
{
    public interface IKioskClientServiceLoyalty
    {
        Task<IDictionary<string, object>> UpdateAccount(Guid messageId, long kioskId, string customerProfileNumber, string emailAddress, string phoneNumber, SecureString pin, bool punchcardOptIn, bool textClubOptIn, AccountSourceType source, bool replay);

        Task<IDictionary<string, object>> EstimateAccrual(Transactions.CartMessage payload);

        Task<IDictionary<string, object>> EstimateRedemption(Transactions.CartMessage payload);
    }
}
