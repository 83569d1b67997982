/*
 * Holds profile reference data, such as markets, titles, product families and groups, stores and
 * genres, each in a dictionary keyed by a long id. Every collection starts as an empty dictionary
 * or list, so reading one never returns null unless a caller assigns null. Most dictionaries have
 * setters that swap the whole collection. Genres, ProductRatings and ProfileVersion have no setter
 * and can only be filled in place.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Data
{
    public class ProfileDataInstance : IProfileDataInstance
    {
        public string ImagesPath { get; set; }

        /// <summary>
        /// The setter replaces the reference, so code holding the old dictionary keeps seeing the
        /// old contents. The same holds for every settable dictionary here.
        /// </summary>
        public Dictionary<long, Market> Markets
        {
            get
            {
                return _markets;
            }
            set
            {
                _markets = value;
            }
        }

        public Dictionary<long, Title> Titles
        {
            get
            {
                return _titles;
            }
            set
            {
                _titles = value;
            }
        }

        public Dictionary<long, ProductFamily> ProductFamilies
        {
            get
            {
                return _productFamilies;
            }
            set
            {
                _productFamilies = value;
            }
        }

        public Dictionary<long, ProductGroup> ProductGroups
        {
            get
            {
                return _productGroups;
            }
            set
            {
                _productGroups = value;
            }
        }

        /// <summary>
        /// This property, MultiDiscXREF and MultiDiscWorkaroundXREF all store ProductGroupXREF
        /// values, each in its own separate dictionary.
        /// </summary>
        public Dictionary<long, ProductGroupXREF> TitleRollupXREF
        {
            get
            {
                return _titleRollupXREF;
            }
            set
            {
                _titleRollupXREF = value;
            }
        }
        
        public Dictionary<long, ProductGroupXREF> MultiDiscXREF
        {
            get
            {
                return _multiDiscXREF;
            }
            set
            {
                _multiDiscXREF = value;
            }
        }
        
        /// <summary>
        /// This one is an auto-property, but it starts empty and can be replaced just like the ones
        /// backed by fields.
        /// </summary>
        public Dictionary<long, ProductGroupXREF> MultiDiscWorkaroundXREF { get; set; } = new Dictionary<long, ProductGroupXREF>();

        public Dictionary<long, ProductType> ProductTypes
        {
            get
            {
                return _productTypes;
            }
            set
            {
                _productTypes = value;
            }
        }

        public Dictionary<long, Store> Stores
        {
            get
            {
                return _stores;
            }
            set
            {
                _stores = value;
            }
        }

        public Dictionary<long, SubPlatform> SubPlatforms
        {
            get
            {
                return _subPlatforms;
            }
            set
            {
                _subPlatforms = value;
            }
        }

        /// <summary>
        /// This is the only member without an initializer, so it stays null until it is set.
        /// </summary>
        public ProfileDataVersion ProfileDataVersion { get; set; }

        /// <summary>
        /// Genres and ProductRatings are read-only references, so callers must add, remove or clear
        /// entries rather than assign a new dictionary.
        /// </summary>
        public Dictionary<long, Genre> Genres { get; } = new Dictionary<long, Genre>();

        public Dictionary<long, ProductRating> ProductRatings { get; } = new Dictionary<long, ProductRating>();

        /// <summary>
        /// This is a list, not an id-keyed dictionary, so it can hold duplicates and keeps
        /// insertion order.
        /// </summary>
        public List<ProfileVersion> ProfileVersion { get; } = new List<ProfileVersion>();

        /// <summary>
        /// These fields back the settable properties above and start as empty dictionaries.
        /// </summary>
        private Dictionary<long, Market> _markets = new Dictionary<long, Market>();
        private Dictionary<long, Title> _titles = new Dictionary<long, Title>();
        private Dictionary<long, ProductFamily> _productFamilies = new Dictionary<long, ProductFamily>();
        private Dictionary<long, ProductGroup> _productGroups = new Dictionary<long, ProductGroup>();
        private Dictionary<long, ProductGroupXREF> _titleRollupXREF = new Dictionary<long, ProductGroupXREF>();
        private Dictionary<long, ProductGroupXREF> _multiDiscXREF = new Dictionary<long, ProductGroupXREF>();
        private Dictionary<long, ProductType> _productTypes = new Dictionary<long, ProductType>();
        private Dictionary<long, Store> _stores = new Dictionary<long, Store>();
        private Dictionary<long, SubPlatform> _subPlatforms = new Dictionary<long, SubPlatform>();
    }
}
