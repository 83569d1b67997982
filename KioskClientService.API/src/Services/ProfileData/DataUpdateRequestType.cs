/*
 * Scope of a data update request. None is the default value 0.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProfileData
{
    public enum DataUpdateRequestType
    {
        None,
        All,
        List,
        Query,
    }
}
