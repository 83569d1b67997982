/*
 * Defines the product record stored in the Product data table and the ProfileDataInstance that
 * groups a list of products. Each Product holds catalogue text, lists of people and genres,
 * several optional dates and a ProductGroup that links it to other formats by product id.
 */
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProfileData
{
    /// <summary>
    /// Ties this class to UpdateDataTable.Product, so code that reads the attribute can tell which
    /// table stores Product records.
    /// </summary>
    [UpdateDataTableAttribute(UpdateDataTable = UpdateDataTable.Product)]
    public class Product
    {
        public Product()
        {

        }

        public long ProductId { get; set; }

        public string Duration { get; set; }

        public List<string> Starring { get; set; }

        public string ProductType { get; set; }

        public Formats Format { get; set; }

        public string Rating { get; set; }

        public string LongName { get; set; }

        public string SortName { get; set; }

        public string ImageFile { get; set; }

        public string Description { get; set; }

        public List<string> Genres { get; set; }

        public DateTime? ReleaseDate { get; set; }

        public bool SellThru { get; set; }

        public bool SellThruNew { get; set; }

        public decimal BoxOfficeGross { get; set; }

        public List<string> Directors { get; set; }

        public DateTime? ComingSoonDate { get; set; }

        public DateTime? SortDate { get; set; }

        public DateTime? NationalStreetDate { get; set; }

        public bool? ClosedCaptioned { get; set; }

        public DateTime? MerchandiseDate { get; set; }

        public string ProductWebPageURL { get; set; }

        /// <summary>
        /// Starts as an empty group, so ProductFormats on a newly constructed Product is an empty
        /// list rather than null.
        /// </summary>
        public ProductGroup ProductGroup { get; set; } = new ProductGroup();
    }

    public class ProductGroup
    {
        public long ProductGroupId { get; set; }
        /// <summary>
        /// Each entry pairs a format name with the product id for that format.
        /// </summary>
        public List<ProductFormat> ProductFormats { get; set; } = new List<ProductFormat>();
    }

    public class ProductFormat
    {
        public string Format { get; set; }
        public long ProductId { get; set; }
    }

    public class ProfileDataInstance
    {
        /// <summary>
        /// Not initialised, so it stays null until set.
        /// </summary>
        public List<Product> Products { get; set; }
    }
}
