/*
 * Attribute that carries a category name as a settable string.
 */
using System;

namespace KioskClientService.API.Services.Configuration
{
    public class CategoryAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
