/*
 * Attribute that carries a count of visible characters as an integer.
 */
using System;

namespace KioskClientService.API.Services.Configuration
{
    public class MaskLogValue : Attribute
    {
        public int VisibleChars { get; set; }
    }
}
