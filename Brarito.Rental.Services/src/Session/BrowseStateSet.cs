using System.Collections.Generic;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Session;

namespace Brarito.Rental.Services.Session
{
    /// <summary>
    /// A group of browse state properties.
    /// </summary>
    public class BrowseStateSet : IBrowseStateSet
    {
        /// <summary>
        /// Plain backing field. The default is the type's default value until something sets it.
        /// </summary>
        private BrowseSelectedSort _browseSelectedSort;
        /// <summary>
        /// Flag that indicates if this browse state set belongs to a persisted view state (but not the browse selection state). 
        /// This flag being true is a nessessary part of having the back button working properly in the non-browse browse selection transitions
        /// such as from movie details back to browse selection.
        /// </summary>
        public bool IsNonBrowseView { get; set; }
        
        /// <summary>
        /// Gets or sets the current browse mode (available or signature)
        /// </summary>
        public BrowseViewFilter BrowseMode { get; set; }
        
        /// <summary>
        /// Gets or sets the current browse title family
        /// </summary>
        public TitleFamily TitleFamily { get; set; }
        
        /// <summary>
        /// Gets or sets the current browse genre filter
        /// </summary>
        public Genres? Genre { get; set; }
        
        /// <summary>
        /// Gets or sets the current browse rating filter
        /// </summary>
        public Ratings? Rating { get; set; }
        
        /// <summary>
        /// Gets or sets the current browse sort by
        /// </summary>
        public BrowseSort? Sort { get; set; }
        
        /// <summary>
        /// Gets or sets the current browse view's page number
        /// </summary>
        public int PageNumber { get; set; }
        
        /// <summary>
        /// Gets or sets the current browse title type
        /// </summary>
        public TitleType TitleType { get; set; }

        /// <summary>
        /// Gets or sets the selected alpha group name from a title rollup in the browse view.
        /// Results could be returned with title names that fall under that title rollup alpha group (STARTS name, ENDS name, CONTAINS name, EQUALS name)
        /// </summary>
        public string SelectedAlphaGroupName { get; set; }
        
        /// <summary>
        /// Gets or sets the primary and last sort options from the sort dropdown
        /// </summary>
        public BrowseSelectedSort BrowseSelectedSort 
        { 
            get { return _browseSelectedSort; }
            set { _browseSelectedSort = value; }
        }
        
        /// <summary>
        /// Gets or sets the last fully loaded list of BrowseItemModels in a browse view with images fully loaded.
        /// Used in the browse selection so that we don't have to use the service to retrieve the browse items for the selected item.
        /// </summary>
        public List<IBrowseItemModel> BrowseItemModels { get; set; }

        /// <summary>
        /// Gets or sets a list of products that were shown in the browse selection
        /// </summary>
        public List<IKioskProduct> BrowseProductsShown { get; set; }

        /// <summary>
        /// Gets or sets a list of browse item models in the case of zero touch text-to-speech popup.  This is the sublist that was read to the user.
        /// </summary>
        public List<IBrowseItemModel> TTSBrowseItemModelsShown { get; set; }
    }
}
