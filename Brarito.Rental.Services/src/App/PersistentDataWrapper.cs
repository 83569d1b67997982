/*
 * Envelope written to disk, holding the payload plus its type name and save time.
 */
using System;

namespace Brarito.Rental.Services.App
{
    public class PersistentDataWrapper<T> where T : IPersistentData
    {
        public string DataType { get; set; }
        public DateTime Modified { get; set; }
        public T Data { get; set; }
    }
}
