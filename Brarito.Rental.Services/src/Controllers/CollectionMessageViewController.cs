/*
 * Decides whether to show the collections popup and, if so, builds and shows it.
 * CheckCollectionsPopup gates on the orchestration setting.
 * ConfigureCollectionMessageViewController then records the reason, flags the browse state,
 * suspends the screen idle timer and resets the application idle timeout. It asks
 * GetDisplayCollectionModels for two collections. Only if it gets at least two does it push
 * "collection_message_view" and attach a CollectionMessageModel whose callbacks update the shared
 * browse state and view stack.
 */
using System.Linq;
using System.Windows.Input;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Browse;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using Brarito.Core;
using Brarito.Rental.Services.KioskProduct;
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Services.Controllers
{
    public class CollectionMessageViewController : BaseViewController
    {
        /// <summary>
        /// This is the main method to call to check for the collections popup
        /// </summary>
        public static void CheckCollectionsPopup(string reason)
        {
            // Nothing at all happens when the popup is disabled: no analytics, no idle-timer
            // change and no view push.
            if (OrchestrationService.IsCollectionsPopupEnabled())
            {
                ConfigureCollectionMessageViewController(reason);
            }
        }

        /// <summary>
        /// Called by CheckCollectionsPopup when the collections popup is enabled
        /// </summary>
        public static void ConfigureCollectionMessageViewController(string reason)
        {
            // Track in analytics
            AnalyticsService?.AddData(new NameValueData("CollectionsPopupReason", reason) as IAnalyticsData);

            // The flag is set before the collection count is checked, so it is true even when the
            // popup ends up not being shown.
            IBrowseState browseState = Session.Session.Instance?.BrowseState;
            if (browseState != null)
            {
                browseState.CollectionsPopupShown = true;
            }

            // The timer named "idle_timer" is looked up each call; if the service or timer is
            // missing, the popup still proceeds without suspending anything.
            var idleTimer = ServiceLocator.Instance.GetService<IIdleTimerService>()?.GetIdleTimer("idle_timer");

            // Shut off screen idle
            if (idleTimer != null)
            {
                idleTimer.Suspend();
            }

            // Reset the application idle timer timeout before displaying the popup
            OrchestrationService.ResetApplicationIdleTimerTimeout();
            // Get the collections to be displayed
            List<DisplayCollectionModel> displayCollectionModels = GetDisplayCollectionModels();

            // We need at least two display collections
            if (displayCollectionModels != null && displayCollectionModels.Count > 1)
            {
                // The model is attached only after the view is pushed and shown, and only if
                // GetViewUserControl then yields a CollectionMessageViewUserControl.
                var viewService = ServiceLocator.Instance.GetService<IViewService>();
                if (viewService != null)
                {
                    viewService.Push("collection_message_view");
                    viewService.Show();

                    CollectionMessageViewUserControl collectionMessageViewUserControl = GetViewUserControl() as CollectionMessageViewUserControl;
                    if (collectionMessageViewUserControl != null)
                    {
                        // Only the first two display models are used, so a longer list is simply
                        // truncated; the count check above guarantees indexes 0 and 1 exist.
                        CollectionMessageModel collectionMessageModel = new CollectionMessageModel
                        {
                            Title = Resources.collections_popup_text,
                            SeeAllCollectionsButtonText = Resources.collections_popup_see_all_collections,
                            TimeOut = 15000,
                            DisplayCollectionModel1 = displayCollectionModels[0],
                            DisplayCollectionModel2 = displayCollectionModels[1],
                            OnTimeOut = () =>
                            {
                                // When the popup times out, the session-expiry callback runs
                                // instead of a plain view dismissal.
                                OrchestrationService.InvokeIdleTimerExpireSessionCallback();
                            },
                            OnCancelDialog = () =>
                            {
                                AnalyticsService?.AddButtonPressEvent("CollectionMessageCancel");

                                viewService?.GoBackSafe("collection message view cancelled");
                            },
                            OnSeeAllCollections = () =>
                            {
                                // The browse-state pushes happen while the popup is still on the
                                // view stack, so Peek(1) is compared against "browse_view" before
                                // GoBackSafe removes the popup.
                                AnalyticsService?.AddButtonPressEvent("CollectionMessageSeeAll");

                                // Are we (browse view) on the main view stack?
                                if (viewService.Peek(1) != "browse_view")
                                {
                                    //Reset browse state to non-collection browse state
                                    browseState.PushNonBrowseViewBrowseStateSet();
                                }

                                // Add a browse state that is a collection state
                                browseState.PushCollectionsBrowseStateSet();

                                // After going back, the top is checked again; browse_view is
                                // pushed and shown only when it is not already on top, so it is
                                // never stacked twice.
                                viewService?.GoBackSafe("collection message view cancelled");

                                if (viewService.Peek() != "browse_view")
                                {
                                    viewService?.Push("browse_view");
                                    viewService?.Show();
                                }
                            }
                        };

                        // Selecting a collection follows the same order as See All: optional
                        // non-browse reset, push the single-collection state, go back, then push
                        // browse_view if needed.
                        collectionMessageModel.OnCollectionSelected += (collection, parameter) =>
                        {
                            CollectionProduct collectionProduct = collection?.Data as CollectionProduct;
                            AnalyticsService?.AddButtonPressEvent("CollectionMessageView")?.AddData(new CollectionData(collectionProduct.Id, collectionProduct.ProductName));

                            // Are we (browse view) on the main view stack?
                            if (viewService.Peek(1) != "browse_view")
                            {
                                //Reset browse state to non-collection browse state
                                browseState.PushNonBrowseViewBrowseStateSet();
                            }

                            // Set the Browse State to the collection
                            browseState?.PushCollectionBrowseStateSet(collectionProduct);

                            // Return back to the main view stack and push Browse
                            viewService?.GoBackSafe("collection message collection selected");

                            if (viewService.Peek() != "browse_view")
                            {
                                viewService?.Push("browse_view");
                                viewService?.Show();
                            }
                        };

                        // Setting DataContext is what binds the titles, collections and callbacks
                        // to the control.
                        collectionMessageViewUserControl.DataContext = collectionMessageModel;

                        // now update controls
                        CommandManager.InvalidateRequerySuggested();
                    }
                }
            }
        }

        // Create a list of DisplayCollectionModels to feed the DisplayCollectionControls
        private static List<DisplayCollectionModel> GetDisplayCollectionModels()
        {
            // The service fills the list through an out parameter; the result is then read
            // directly.
            IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();
            List<IKioskProduct> collections = null;
            dataService.GetCollectionProducts(out collections);

            // This grabs the first 2 items from the collections list
            List<IKioskProduct> displayCollections = collections.Take(2).ToList();

            // If we have less that 2, then fill the list with top_20 collections
            if (displayCollections != null && displayCollections.Count() < 2)
            {
                // The filler is the first top-20 collection in the same list. For [X] where X is
                // top-20, the loop adds X again, giving [X, X]. For an empty list, nothing is
                // found and the result stays empty.
                var top20Collection = collections.FirstOrDefault(x => x is ICollectionProduct && (x as ICollectionProduct).IsTop20);
                if (top20Collection != null)
                {
                    while (displayCollections.Count() < 2)
                    {
                        displayCollections.Add(top20Collection);
                    }
                }
            }

            List<DisplayCollectionModel> displayCollectionModels = new List<DisplayCollectionModel>();
            // With fewer than two candidates, no models are built and an empty list is returned,
            // which the caller's Count > 1 check rejects.
            if (displayCollections.Count > 1)
            {
                foreach (var collection in displayCollections)
                {
                    // Items that are not CollectionProduct are cast to null. Any null model is
                    // skipped, so the result can hold fewer than two entries.
                    DisplayCollectionModel displayCollection =
                        BrowseFunctions.CreateDisplayCollectionModelFromCollectionProduct(collection as CollectionProduct);
                    if(displayCollection != null)
                    {
                        displayCollectionModels.Add(displayCollection);
                    }
                }
            }

            return displayCollectionModels;
        }
    }
}
