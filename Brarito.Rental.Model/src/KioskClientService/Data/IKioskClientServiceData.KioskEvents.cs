/*
 * Adds the batch event upload: one call sends a list of KioskEvent records under a message id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brarito.Rental.Model.KioskClientService.Data
{
    public partial interface IKioskClientServiceData
    {
        Task<BaseResponse> KioskEvents(Guid messageId, long kioskId, DateTime createdOn, IList<KioskEvent> events);
    }
}
