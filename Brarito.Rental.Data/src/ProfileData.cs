/*
 * Exposes a profile data instance as named tables of ILuaKeyValue rows. ProfileLuaView builds
 * eleven tables at construction by passing each instance list or dictionary through ToLuaList.
 * ToLuaList keeps only the elements that implement ILuaKeyValue. Each ProfileLuaTable holds those
 * rows both in their original order and indexed by key. The tables are a snapshot taken when the
 * view is constructed.
 */
using System.Collections.Generic;
using System.Linq;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Data
{
    public class ProfileLuaTable : IProfileLuaTable
    {
        private List<ILuaKeyValue> _table;
        /// <summary>
        /// On duplicate keys the later row wins here, while Table keeps both; for rows keyed
        /// "A","A", Table has 2 entries and Data has 1, the second row.
        /// </summary>
        private Dictionary<string, ILuaKeyValue> _data = new Dictionary<string, ILuaKeyValue>();

        public ProfileLuaTable(List<ILuaKeyValue> table)
        {
            // Keeps the caller's list itself, not a copy; rows added to it later appear in Table
            // but not in Data, which is built only here.
            _table = table;
            _table.ForEach(row => { _data[row.Key] = row; });
        }

        public List<ILuaKeyValue> Table
        {
            get { return _table; }
        }

        public Dictionary<string, ILuaKeyValue> Data
        {
            get { return _data; }
        }
    }

    public class ProfileLuaView : IProfileLuaView
    {
        private IProfileDataInstance _instance;
        private Dictionary<string, IProfileLuaTable> _tables = new Dictionary<string, IProfileLuaTable>();

        public ProfileLuaView(IProfileDataInstance instance)
        {
            _instance = instance;

            // The string keys are the table names that callers look up, and they differ from some
            // property names, such as Stores under "Store" and Titles under "ProductCatalog"; the
            // overload is chosen by each property's type.
            _tables["Store"] = new ProfileLuaTable(_instance.Stores.ToLuaList());
            _tables["Genres"] = new ProfileLuaTable(_instance.Genres.ToLuaList());
            _tables["Version"] = new ProfileLuaTable(_instance.ProfileVersion.ToLuaList());
            _tables["ProductType"] = new ProfileLuaTable(_instance.ProductTypes.ToLuaList());
            _tables["ProductFamily"] = new ProfileLuaTable(_instance.ProductFamilies.ToLuaList());
            _tables["SubPlatform"] = new ProfileLuaTable(_instance.SubPlatforms.ToLuaList());
            _tables["ProductCatalog"] = new ProfileLuaTable(_instance.Titles.ToLuaList());
            _tables["ProductRating"] = new ProfileLuaTable(_instance.ProductRatings.ToLuaList());
            _tables["ProductGroup"] = new ProfileLuaTable(_instance.ProductGroups.ToLuaList());
            _tables["TitleRollupXREF"] = new ProfileLuaTable(_instance.TitleRollupXREF.ToLuaList());
            _tables["MultiDiscXREF"] = new ProfileLuaTable(_instance.MultiDiscXREF.ToLuaList());
        }

        public Dictionary<string, IProfileLuaTable> Tables
        {
            get { return _tables; }
        }
    }

    internal static class ProfileExtensions
    {
        /// <summary>
        /// Elements that do not implement ILuaKeyValue, including null elements, are dropped
        /// silently; an empty list gives an empty result and a null list throws.
        /// </summary>
        internal static List<ILuaKeyValue> ToLuaList<T>(this List<T> keyValues)
        {
            var newList = new List<ILuaKeyValue>();
            keyValues.ForEach(item =>
            {
                if (item is ILuaKeyValue) newList.Add((ILuaKeyValue)item);
            });
            return newList;
        }

        /// <summary>
        /// Discards the dictionary keys and keeps only the qualifying values, in the dictionary's
        /// enumeration order.
        /// </summary>
        internal static List<ILuaKeyValue> ToLuaList<T>(this Dictionary<long, T> keyValues)
        {
            var newList = new List<ILuaKeyValue>();
            keyValues.ToList().ForEach(item =>
            {
                if (item.Value is ILuaKeyValue) newList.Add((ILuaKeyValue)item.Value);
            });
            return newList;
        }
    }
}
