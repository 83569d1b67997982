/*
 * Holds a table of records keyed by a long id, where each record wraps a payload with a hash
 * string; GetData flattens the dictionary values into a plain list of payloads.
 */
using System.Collections.Generic;
using System.Linq;

namespace KioskClientService.API.Services.ProfileData
{
    public class DataTable<T>
    {
        /// <summary>
        /// Payloads come out in the dictionary's enumeration order; the result is null only when
        /// Data has been set to null.
        /// </summary>
        public List<T> GetData() => Data?.Values?.Select(x => x.Data)?.ToList();

        public Dictionary<long, DataRecord<T>> Data { get; set; } = new Dictionary<long, DataRecord<T>>();
    }

    public class DataRecord<T>
    {
        public long Id { get; set; }
        public T Data { get; set; }
        public string Hash { get; set; }
    }
}
