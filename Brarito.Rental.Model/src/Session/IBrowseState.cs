/*
 * Browse state for a session, read and written by the views: what was shown and picked, which
 * one-time warnings and popups have appeared, the signup flow, the popup settings, and the current
 * filters, sort, page and items. PopBrowseStateSet returns an IBrowseStateSet, whose members
 * repeat this interface's from IsNonBrowseView and BrowseMode through the shown item and product
 * lists; these are the values the push, pop, unwind and default methods work with.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.Profile;

namespace Brarito.Rental.Model.Session
{
	public interface IBrowseState
	{
		string ItemAddedFromView { get; set; }
		string ProductDetailShownFromView { get; set; }
		IKioskProduct BrowseSelectionSelectedProduct { get; set; }
		IKioskProduct CenterCarouselProduct { get; set; }
		List<IKioskProduct> BrowseProductsShown { get; set; }
		List<IBrowseItemModel> TTSBrowseItemModelsShown { get; set; }
		bool ProductSelectedFromCarousel { get; set; }
		bool ProductAddedFromCarousel { get; set; }
		bool MovieMatureWarningShown { get; set; }
		/// <summary>
		/// The leading underscore lets the name begin with the digit 4, which a C# identifier
		/// cannot start with.
		/// </summary>
		bool _4kWarningShown { get; set; }
		bool SubscriptionRemoved { get; set; }
		bool MatureGameWarningShown { get; set; }
		bool IsShoppingCartFullMessagesOpen { get; set; }
		bool ShoppingCartFullMessagesShown { get; set; }
		bool ReturnVisitIneligibleCartWarningShown { get; set; }
		/// <summary>
		/// Get-only: the implementation supplies the signup flow state object, and callers change
		/// it through that object's own members.
		/// </summary>
		ISignupFlowState SignupFlowState { get; }
		int PaddleClickCount { get; set; }
		BrowsePriceRangeParameter BrowsePriceRangeFilter { get; set; }
		BrowseViewFilter BrowseMode { get; set; }
		TitleFamily TitleFamily { get; set; }
		/// <summary>
		/// Genre, Rating and Sort are nullable, so null can be told apart from every enum member;
		/// TitleFamily and TitleType are not nullable and read as their zero member when never set.
		/// </summary>
		Genres? Genre { get; set; }
		Ratings? Rating { get; set; }
		BrowseSort? Sort { get; set; }
		string BrowseStudio { get; set; }
		int PageNumber { get; set; }
		TitleType TitleType { get; set; }
		string SelectedAlphaGroupName { get; set; }
		BrowseSelectedSort BrowseSelectedSort { get; set; }
		List<IBrowseItemModel> BrowseItemModels { get; set; }
		/// <summary>
		/// PushBrowseStateSet takes no argument, while PopBrowseStateSet returns an IBrowseStateSet
		/// that carries the browse values listed in that interface.
		/// </summary>
		void PushBrowseStateSet();
		IBrowseStateSet PopBrowseStateSet();
		void PushNonBrowseViewBrowseStateSet();
		/// <summary>
		/// Pushes a set for the view that lists all collections.
		/// </summary>
		void PushCollectionsBrowseStateSet();
		/// <summary>
		/// Pushes a set for browsing the titles of one collection.
		/// </summary>
		void PushCollectionBrowseStateSet(ICollectionProduct collectionProduct);
		bool CollectionsPopupShown { get; set; }
		bool IsStarzTermsAcceptanceCheckMarkChecked { get; set; }
		void UnwindBrowseStateSetStack();
		bool IsNonBrowseView { get; set; }
		void SetDefaultBrowseStateSet();
		bool InReturnFlow { get; set; }
		bool NeedMarketingConfirm { get; set; }
		bool EnableBrowseMessagePopup { get; set; }
		int BrowseMessagePopupDuration { get; set; }
		bool ShowBrowseMessagePopup { get; set; }
		bool ShowingBrowseMessagePopup { get; set; }
		bool ShowBraritoPlusTooltip { get; set; }
		bool IsBraritoPlusTermsAcceptanceCheckMarkChecked { get; set; }
	}
}
