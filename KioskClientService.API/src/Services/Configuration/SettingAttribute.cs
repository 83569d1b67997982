/*
 * Attribute that carries a setting name as a settable string.
 */
using System;

namespace KioskClientService.API.Services.Configuration
{
    public class SettingAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
