/*
 * Holds named session-start trigger actions, each marking whether it starts a timed session, and
 * builds one shared, prefilled catalog of them on first use. Session gets its own empty list of
 * this type and reads it with Any. An empty list means the user has not interacted yet, and any
 * entry with StartedTimedSession true means a timed session has begun. FindByName searches
 * whichever list it is called on.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.Session;
using System.Linq;

namespace Brarito.Rental.Services.Session
{
    /// <summary>
    /// Contains a list of ISessionStartTriggerActions
    /// </summary>
    public class SessionStartTriggerActionList: List<ISessionStartTriggerAction>, ISessionStartTriggerActionList
    {
        /// <summary>
        /// Stays null until Instance is first read, then holds the one catalog that every later
        /// read returns.
        /// </summary>
        static private SessionStartTriggerActionList _instance;

        /// <summary>
        /// Finds a session trigger action by name.
        /// </summary>
        /// <param name="name">The name of the session trigger action to look for.</param>
        /// <returns>The session trigger action if found.  Otherwise null.</returns>
        public ISessionStartTriggerAction FindByName(string name)
        {
            // The first entry whose Name equals name by ordinal comparison is returned, so with
            // duplicate names the earlier one wins; no match gives null.
            return this.FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// Maps each known action name to its timed-session flag, for example ShowBrowseView to
        /// true and LanguageButtonClicked to false.
        /// </summary>
        static public SessionStartTriggerActionList Instance
        {
            get
            {
                // Built only on the first read, so changes a caller makes to the returned list
                // stay visible to all later callers.
                if (_instance == null)
                { 
                    // Eighteen entries: twelve start a timed session, and six (burn-in, ADA,
                    // language, title rollup cancel, carousel add button, screen saver start view)
                    // do not.
                    _instance = new SessionStartTriggerActionList()
                    {
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.BluRayBannerClicked, StartedTimedSession = true},
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.GamesBannerClicked, StartedTimedSession = true},
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.CollectionsBannerClicked, StartedTimedSession = true},
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.TurnOffBurnInViewButtonClicked, StartedTimedSession = false},
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.ADAModeButtonClicked, StartedTimedSession = false},
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.LanguageButtonClicked, StartedTimedSession = false},
                        new SessionStartTriggerAction() { Name = SessionStartTriggerActionConstants.TitleRollupOverlayCancelClicked, StartedTimedSession = false },
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.CollectionsCarouselClicked, StartedTimedSession = true},
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.ProductCarouselClicked, StartedTimedSession = true},
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.AddProductCarouselButtonClicked, StartedTimedSession = false},
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.AddProductToCart, StartedTimedSession = true},
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.ShowStartViewFromScreenSaver, StartedTimedSession = false },
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.ShowBrowseView, StartedTimedSession = true },
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.ShowReturnView, StartedTimedSession = true },
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.ShowHelpView, StartedTimedSession = true },
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.SignOut, StartedTimedSession = true },
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.PickupReservation, StartedTimedSession = true },
                        new SessionStartTriggerAction() {Name = SessionStartTriggerActionConstants.ZeroTouch, StartedTimedSession = true }
                    };
                }

                return _instance;
            }
        }
    }
}
