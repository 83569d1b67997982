using System;
using System.Collections.Generic;
using System.IO;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.ProductLookupCatalog
{
    /// <summary>
    /// An inventory archive file: the machine and time it was made on, and the discs keyed by barcode
    /// (stored as JSON).
    /// </summary>
    public class Archive : IDisposable
    {
        public string OriginMachine { get; set; }

        public string CreatedOn { get; set; }

        public Dictionary<string, Inventory> Entries { get; set; } = new Dictionary<string, Inventory>();

        public int Count => Entries.Count;

        public static Archive Open(string path)
        {
            return File.ReadAllText(path).ToObject<Archive>();
        }

        public Inventory Find(string barcode)
        {
            return Entries.TryGetValue(barcode, out var entry) ? entry : null;
        }

        public string GetOriginMachine()
        {
            return OriginMachine;
        }

        public string GetCreatedOn()
        {
            return CreatedOn;
        }

        public void Dispose()
        {
        }
    }
}
