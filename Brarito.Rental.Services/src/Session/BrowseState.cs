using System.Collections.Generic;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Session;

namespace Brarito.Rental.Services.Session
{
    /// <summary>
    /// Implementation of IBrowseState
    /// </summary>
    public class BrowseState : IBrowseState
    {
        private IKioskProduct _browseSelectionSelectedProduct;
        /// <summary>
        /// Each entry holds one level of browse history. The setters and getters below that forward
        /// to Peek act on the top entry only, so pushing a set hides earlier values until it is
        /// popped.
        /// </summary>
        private Stack<IBrowseStateSet> _browseStateSetStack = new Stack<IBrowseStateSet>();

        /// <summary>
        /// Initializes a new instance of the BrowseState class.
        /// </summary>
        public BrowseState()
        {
            // The stack must never be empty, because every forwarding property calls Peek, which
            // throws on an empty stack. This base entry is kept by PopBrowseStateSet and
            // UnwindBrowseStateSetStack.
            this.PushBrowseStateSet();
            // SignupFlowState has a private setter and is created here once, so signup flags last
            // for the whole BrowseState and are not part of the stack history.
            this.SignupFlowState = new SignupFlowState();
        }

        /// <summary>
        /// Gets or sets the name of the view that an item was added from.
        /// Should be one of the constants in Brarito.Rental.Model.Session.BrowseViewName
        /// </summary>
        public string ItemAddedFromView { get; set; }

        /// <summary>
        /// Gets or sets the name of the view that the product detail was shown from.
        /// Should be one of the constants in Brarito.Rental.Model.Session.BrowseViewName
        /// </summary>
        public string ProductDetailShownFromView { get; set; }

        /// <summary>
        /// Gets or sets the selected product
        /// </summary>
        public IKioskProduct BrowseSelectionSelectedProduct
        {
            get { return _browseSelectionSelectedProduct; }
            set { _browseSelectionSelectedProduct = value; }
        }

        /// <summary>
        /// Gets or sets the item in the middle of the center carousel
        /// </summary>
        public IKioskProduct CenterCarouselProduct { get; set; }

        /// <summary>
        /// Gets or sets a list of products that were shown in the browse selection
        /// </summary>
        public List<IKioskProduct> BrowseProductsShown
        {
            // A new BrowseStateSet leaves this list null, so callers must handle null after a
            // push.
            get { return _browseStateSetStack.Peek().BrowseProductsShown; }
            set { _browseStateSetStack.Peek().BrowseProductsShown = value; }
        }

        /// <summary>
        /// Gets or sets a list of browse item models in the case of zero touch text-to-speech popup.  This is the sublist that was read to the user.
        /// </summary>
        public List<IBrowseItemModel> TTSBrowseItemModelsShown
        {
            get { return _browseStateSetStack.Peek().TTSBrowseItemModelsShown; }
            set { _browseStateSetStack.Peek().TTSBrowseItemModelsShown = value; }
        }

        /// <summary>
        /// True if any item in center carousel has been selected
        /// </summary>
        public bool ProductSelectedFromCarousel { get; set; }

        /// <summary>
        /// True if a 'quick add' from the center carousel has been done
        /// </summary>
        public bool ProductAddedFromCarousel { get; set; }

        /// <summary>
        /// Gets or sets if the mature movie warning is displayed
        /// </summary>
        public bool MovieMatureWarningShown { get; set; }

        /// <summary>
        /// Gets or sets if the 4K warning is displayed
        /// </summary>
        public bool _4kWarningShown { get; set; }

        /// <summary>
        /// Gets or sets if subscription has been removed from cart
        /// </summary>
        public bool SubscriptionRemoved { get; set; }
        /// <summary>
        /// Gets or sets if the mature game warning is displayed
        /// </summary>
        public bool MatureGameWarningShown { get; set; }
        /// <summary>
        /// Gets or sets if the shopping cart full popup is open
        /// </summary>
        public bool IsShoppingCartFullMessagesOpen { get; set; }
        /// <summary>
        /// Gets or sets if the shopping cart full popup has been displayed
        /// </summary>
        public bool ShoppingCartFullMessagesShown { get; set; }
        /// <summary>
        /// True if we've alerted the user about a full cart on the browse selection page
        /// </summary>
        public bool ReturnVisitIneligibleCartWarningShown { get; set; }
        /// <summary>
        /// Gets or sets the user signup flow state
        /// </summary>
        public ISignupFlowState SignupFlowState { get; private set; }
        /// <summary>
        /// Gets or sets the number of times that the browse view paddle has been clicked.
        /// </summary>
        public int PaddleClickCount { get; set; }
        /// <summary>
        /// Gets or sets the price range filter on the browse view (not to be confused with the displayed browse view filter).
        /// </summary>     
        public BrowsePriceRangeParameter BrowsePriceRangeFilter { get; set; }
        /// <summary>
        /// Gets or sets the current browse mode (available or signature)
        /// </summary>
        public BrowseViewFilter BrowseMode
        {
            // Values held per stack entry (mode, family, genre, rating, sort, page, type, alpha
            // group, selected sort, item lists, non-browse flag) go back to their earlier values
            // on pop. Plain auto-properties here, such as BrowseStudio and BrowsePriceRangeFilter,
            // are not restored.
            get { return _browseStateSetStack.Peek().BrowseMode; }
            set { _browseStateSetStack.Peek().BrowseMode = value; }
        }

        /// <summary>
        /// Gets or sets the current browse title family
        /// </summary>
        public TitleFamily TitleFamily
        {
            get { return _browseStateSetStack.Peek().TitleFamily; }
            set { _browseStateSetStack.Peek().TitleFamily = value; }
        }

        /// <summary>
        /// Gets or sets the current browse genre filter
        /// </summary>
        public Genres? Genre
        {
            get { return _browseStateSetStack.Peek().Genre; }
            set { _browseStateSetStack.Peek().Genre = value; }
        }

        /// <summary>
        /// Gets or sets the current browse rating filter
        /// </summary>
        public Ratings? Rating
        {
            get { return _browseStateSetStack.Peek().Rating; }
            set { _browseStateSetStack.Peek().Rating = value; }
        }

        /// <summary>
        /// Gets or sets the current browse sort by
        /// </summary>
        public BrowseSort? Sort
        {
            get { return _browseStateSetStack.Peek().Sort; }
            set { _browseStateSetStack.Peek().Sort = value; }
        }

        /// <summary>
        /// Gets or sets the current browse studioName filter (Universal, Warner, etc)
        /// </summary>
        public string BrowseStudio { get; set; }

        /// <summary>
        /// Gets or sets the current browse view's page number
        /// </summary>
        public int PageNumber
        {
            get { return _browseStateSetStack.Peek().PageNumber; }
            set { _browseStateSetStack.Peek().PageNumber = value; }
        }

        /// <summary>
        /// Gets or sets the current browse title type
        /// </summary>
        public TitleType TitleType
        {
            get { return _browseStateSetStack.Peek().TitleType; }
            set { _browseStateSetStack.Peek().TitleType = value; }
        }

        /// <summary>
        /// Gets or sets the selected alpha group name from a title rollup in the browse view.
        /// Results could be returned with title names that fall under that title rollup alpha group (STARTS name, ENDS name, CONTAINS name, EQUALS name)
        /// </summary>
        public string SelectedAlphaGroupName
        {
            get { return _browseStateSetStack.Peek().SelectedAlphaGroupName; }
            set { _browseStateSetStack.Peek().SelectedAlphaGroupName = value; }
        }

        /// <summary>
        /// Gets or sets the primary and last sort options from the sort dropdown
        /// </summary>
        public BrowseSelectedSort BrowseSelectedSort
        {
            get { return _browseStateSetStack.Peek().BrowseSelectedSort; }
            set { _browseStateSetStack.Peek().BrowseSelectedSort = value; }
        }

        /// <summary>
        /// Gets or sets the last fully loaded list of BrowseItemModels in a browse view with images fully loaded.
        /// Used in the browse selection so that we don't have to use the service to retrieve the browse items for the selected item.
        /// </summary>
        public List<IBrowseItemModel> BrowseItemModels
        {
            get { return _browseStateSetStack.Peek().BrowseItemModels; }
            set { _browseStateSetStack.Peek().BrowseItemModels = value; }
        }

        /// <summary>
        /// Adds a new empty IBrowseStateSet to the stack, 
        /// which becomes the object to which all of the other setters called on this instance are persisted.
        /// </summary>
        public void PushBrowseStateSet()
        {
            // The new set starts with default values, for example PageNumber 0 and null lists,
            // until a caller fills it in.
            _browseStateSetStack.Push(new BrowseStateSet());
        }

        public bool CollectionsPopupShown { get; set; }

        public bool IsStarzTermsAcceptanceCheckMarkChecked { get; set; }

        /// <summary>
        /// The browse view of this version has no collection mode: the set pushed for the collections
        /// (or one collection) keeps the stack in step with the views shown, so going back pops it.
        /// </summary>
        public void PushCollectionsBrowseStateSet()
        {
            PushBrowseStateSet();
        }

        public void PushCollectionBrowseStateSet(ICollectionProduct collectionProduct)
        {
            PushBrowseStateSet();
        }


        /// <summary>
        /// Removes the top IBrowseStateSet off of the BrowseStateSet stack.
        /// Simulates going back in the browse view, overwriting the current IBrowseStateSet.        
        /// </summary>
        /// <returns>The removed IBrowseStateSet object</returns>
        public IBrowseStateSet PopBrowseStateSet()
        {
            IBrowseStateSet retVal = null;
            
            // At least one set must stay on the stack. With only the base set left, this returns
            // null and leaves the stack unchanged.
            if (_browseStateSetStack.Count > 1) // Don't allow pop the initial  first stateset, it will ruin the state on the Browse items.
            {
                retVal = _browseStateSetStack.Pop();
            }

            return retVal;
        }

        /// <summary>
        /// Pushes a new cleared IBrowseStateSet object onto the browse view state set stack
        /// </summary>        
        public void PushNonBrowseViewBrowseStateSet()
        {
            // The push must come first so that the resets below go into the new top set and leave
            // the saved browse view state unchanged.
            this.PushBrowseStateSet();
            this.IsNonBrowseView = true;

            // Unlike SetDefaultBrowseStateSet, this leaves the price range filter and studio
            // alone, since those are stored outside the stack.
            this.PageNumber = 1;
            this.TitleFamily = TitleFamily.Any;
            this.TitleType = TitleType.Both;
            this.BrowseMode = BrowseViewFilter.None;
            this.BrowseSelectedSort = BrowseSelectedSort.None;            
            this.SelectedAlphaGroupName = null;
            this.Genre = null;
            this.Rating = null;
            this.Sort = null;
        }

        /// <summary>
        /// Remove the IBrowseStateSets out of the stack except of the first one, which keeps track of the browse view's data.
        /// </summary>
        public void UnwindBrowseStateSetStack()
        {
            // Leaves exactly the base set. On a stack of four sets, three are removed. Does
            // nothing if only the base set remains.
            while (_browseStateSetStack.Count > 1)
            {
                _browseStateSetStack.Pop();
            }
        }

        /// <summary>
        /// The "Is Non-Browse View" flag is used to verify if the search was from the browse view or some other view like movie details or
        /// promotion zone games banner.  Functionality for the back button in the browse selection depends on this flag.
        /// </summary>
        public bool IsNonBrowseView
        {
            get { return _browseStateSetStack.Peek().IsNonBrowseView; }
            set { _browseStateSetStack.Peek().IsNonBrowseView = value; }
        }

        /// <summary>
        /// Sets the browse state set to its "initialized" state
        /// </summary>
        public void SetDefaultBrowseStateSet()
        {
            // Resets only the current top set plus the state held outside the stack. Sets lower in
            // the stack are kept as they were.
            this.IsNonBrowseView = false;

            this.PageNumber = 1;
            this.TitleFamily = TitleFamily.Any;
            this.TitleType = TitleType.Both;
            this.BrowseMode = BrowseViewFilter.None;
            this.BrowseSelectedSort = BrowseSelectedSort.None;
            this.SelectedAlphaGroupName = null;
            this.Genre = null;
            this.Rating = null;
            this.Sort = null;
            // These two live outside the stack set, so they are cleared here directly.
            this.BrowsePriceRangeFilter = null;
            this.BrowseStudio = null;
        }
        /// <summary>
        /// Gets if the user is in the return flow
        /// </summary>
        public bool InReturnFlow { get; set; }
        /// <summary>
        /// Gets or sets if the marketing confirm screen needs to be shown
        /// </summary>
        public bool NeedMarketingConfirm { get; set; }
        /// <summary>
        /// Gets or sets is the browse message popup is enabled
        /// </summary>
        public bool EnableBrowseMessagePopup { get; set; }
        /// <summary>
        /// Gets or sets the browse message popup duration
        /// </summary>
        public int BrowseMessagePopupDuration { get; set; }
        /// <summary>
        /// Gets or sets if the browse message popup should be shown
        /// </summary>
        public bool ShowBrowseMessagePopup { get; set; }
        /// <summary>
        /// Gets or sets if the browse message popup is currently visible
        /// </summary>
        public bool ShowingBrowseMessagePopup { get; set; }
        /// <summary>
        /// Gets or sets if the brarito+ gold logo tooltip needs to be shown
        /// </summary>
        public bool ShowBraritoPlusTooltip { get; set; }
        /// <summary>
        /// Gets or sets if the user has checked the box to accept brarito+ terms
        /// </summary>
        public bool IsBraritoPlusTermsAcceptanceCheckMarkChecked { get; set; }
    }
}
