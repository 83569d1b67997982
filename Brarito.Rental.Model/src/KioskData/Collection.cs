using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskData
{
    /// <summary>
    /// Curated title collection with an optional date window. A null EffectiveStartDate or
    /// EffectiveEndDate means that side of the window is unset.
    /// </summary>
    public class Collection
    {
        public Collection()
        {
            // Starts with an empty list so an empty collection has no titles rather than a null
            // list. A deserializer or caller can still replace it with null.
            Titles = new List<long>();
        }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        public  long Id { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public  string Name { get; set; }
        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        /// <value>The sort order.</value>
        public  int SortOrder { get; set; }
        /// <summary>
        /// Gets or sets the titles.
        /// </summary>
        /// <value>The titles.</value>
        public  List<Int64> Titles { get; set; }
        /// <summary>
        /// Gets or sets the effective start date.
        /// </summary>
        /// <value>The effective start date.</value>
        public DateTime? EffectiveStartDate { get; set; }
        /// <summary>
        /// Gets or sets the effective end date.
        /// </summary>
        /// <value>The effective end date.</value>
        public DateTime? EffectiveEndDate { get; set; }
        /// <summary>
        /// Gets or sets the legal information.
        /// </summary>
        /// <value>The legal information.</value>
        public string LegalInfo { get; set; }

        /// <summary>
        /// Flag stored with the collection; nothing here enforces a limit on the number of entries
        /// in Titles.
        /// </summary>
        public bool IsTop20 { get; set; }
    }
}
