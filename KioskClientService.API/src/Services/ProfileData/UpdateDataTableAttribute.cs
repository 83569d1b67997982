/*
 * Class-level attribute that tags a model type with the data table that stores it.
 */
using System;

namespace KioskClientService.API.Services.ProfileData
{
    [AttributeUsage(AttributeTargets.Class)]
    public class UpdateDataTableAttribute : Attribute
    {
        public UpdateDataTable UpdateDataTable { get; set; }
    }
}
