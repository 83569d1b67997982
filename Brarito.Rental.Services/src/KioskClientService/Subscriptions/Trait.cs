/*
 * Holds the name, the loosely typed value and the type label of one benefit trait.
 */
using System;

namespace Brarito.Rental.Services.KioskClientService.Subscriptions
{
    public class Trait
    {
        public string Name { get; set; }
        public Object Value { get; set; }
        public string Type { get; set; }
    }
}
