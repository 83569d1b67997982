using System;
using System.Collections.Generic;
using System.Linq;
using DeviceService.ComponentModel;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.KioskEngine.Environment.CardDataReader;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.Transaction;

namespace Brarito.Rental.Services.Session
{
    /// <summary>
    /// Implementation of ISession
    /// </summary>
    public class Session : ISession
    {
        private bool _isInAddProductFlow;

        /// <summary>
        /// Initializes a new instance of the Session class.
        /// </summary>
        public Session()
        {
            KioskSessionId = Guid.NewGuid();
            this.BrowseState = new BrowseState();
            this.HelpState = new HelpState();
            this.UserInfo = new UserInfo();
            // Null, not an empty list, means that no reservations have been validated yet.
            ValidatedReservations = null;
            CardReadAttemptCollection = new CardReadAttemptCollection();
            TransactionData = new TransactionData();
            // Default of 21 hours until a caller overrides it.
            RentalReturnTime = TimeSpan.FromHours(21);
            // Each session starts with an empty list of actions, not the shared Instance
            // catalogue. An empty list means no user interaction yet.
            SessionStartTriggerActions = new SessionStartTriggerActionList();

            LogHelper.Instance.Log($"Created KisokSession with id: {KioskSessionId}");
        }

        /// <summary>
        /// Gets or sets the global (persisted) instance of ISession.
        /// </summary>
        public static ISession Instance { get; set; }

        /// <summary>
        /// A unique id that is generated for each session
        /// </summary>
        public Guid KioskSessionId { get; set; }

        /// <summary>
        /// Gets or sets the IBrowseState object that contains values that are relevant to the view state shown
        /// and how the browse selection is navigated to create search results.
        /// </summary>
        public IBrowseState BrowseState { get; set; }

        /// <summary>
        /// Gets or sets the IHelpState object for Help Pages
        /// </summary>
        public IHelpState HelpState { get; set; }

        /// <summary>
        /// Gets or sets the IPersonalizationSession object that contains values that are relevant to the personalization of the user.
        /// </summary>
        public IPersonalizationSession PersonalizationSession { get; set; }

        /// <summary>
        /// Gets or sets the IEmailConfirmResult object that contains values that are result of a user's UPDATE EMAIL INFO flow after empty EMAIL condition.
        /// </summary>
        public IEmailConfirmResult EmailConfirmResult { get; set; }
        
        /// <summary>
        /// Gets or sets the card information used by the current session
        /// </summary>
        public ITrackData TrackData { get; set; }

        /// <summary>
        /// Gets or sets the user data used by the session
        /// </summary>
        public IUserInfo UserInfo { get; set; }

        /// <summary>
        /// Store the offer to be redeemed
        /// </summary>
        public IPromoOfferState PromoOfferState { get; set; }

        /// <summary>
        /// Cached value of the current users customer profile number
        /// </summary>
        public string CustomerProfileNumber
        {
            get
            {
                string retVal = null;

                // A non-empty personalization profile number takes priority. If it is null or
                // empty, this falls back to UserInfo, which may also be null.
                if (this.PersonalizationSession != null && !string.IsNullOrEmpty(this.PersonalizationSession.CustomerProfileNumber))
                {
                    retVal = this.PersonalizationSession.CustomerProfileNumber;
                }
                else
                {
                    retVal = this.UserInfo?.CustomerProfileNumber;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Attempts to clear the current session track data if present
        /// </summary>
        public void ClearTrackData()
        {
            LogHelper.Instance.Log("Clearing track data for session");
            // Clears the session-level card data and the copy held in every recorded read attempt.
            // The attempts themselves are kept, so attempt counts and statuses stay available.
            TrackData = null;
            if (CardReadAttemptCollection != null)
            {
                foreach (var attempt in CardReadAttemptCollection)
                {
                    attempt.TrackData = null;
                }
            }
        }

        /// <summary>
        /// Stores a list of validated reservations
        /// </summary>
        public List<IReservation> ValidatedReservations { get; set; }

        /// <summary>
        /// CardReadAttempts information
        /// </summary>
        public ICardReadAttemptCollection CardReadAttemptCollection { get; }

        /// <summary>
        /// Returns if the last card read Authorize call was successful
        /// </summary>
        public bool LastCardReadAuthorizeSuccess
        {
            get
            {
                bool retVal = false;
                // With no attempts, or with no authorize result on the latest one, this reports
                // false.
                var lastAttempt = CardReadAttemptCollection?.GetMostRecent();
                if (lastAttempt != null)
                {
                    retVal = lastAttempt.AuthorizeResult?.Success ?? false;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Returns if the last card data read/attempt was successful
        /// </summary>
        public bool LastCardReadAttemptSuccess
        {
            get
            {
                bool retVal = false;
                var lastAttempt = CardReadAttemptCollection?.GetMostRecent();
                if (lastAttempt != null)
                {
                    // Only the most recent attempt counts, so an earlier successful read does not
                    // make this true.
                    retVal = lastAttempt.CardReadAttemptStatus == KioskEngine.ComponentModel.TrackData.CardReadAttemptStatus.Success;
                }

                return retVal;
            }
        }

        /// <summary>
        /// Tracks count of CardReadTechnicalFallbacks attempts
        /// </summary>
        public int CardReadTechnicalFallbackCount { get; set; }

        /// <summary>
        /// Stores the last fallback experienced
        /// </summary>
        public FallbackType? LastFallbackType { get; set; }

        /// <summary>
        /// Determines if the user has interacted with the system since the session was created
        /// </summary>
        public bool HasReceivedUserInteraction
        {
            get
            {
                // True once any action has been recorded, including ones that do not start a timed
                // session.
                return this.SessionStartTriggerActions.Any();
            }
        }

        /// <summary>
        /// Has the user performed an action that will start a timed session
        /// </summary>
        public bool HasReceivedUserInteractionThatStartsTimedSession
        {
            get
            {
                // True only if at least one recorded action has StartedTimedSession set.
                return this.SessionStartTriggerActions.Any(x => x.StartedTimedSession);
            }
        }
        
        /// <summary>
        /// Stores the constant value of the action that started the timed session
        /// </summary>
        public string SessionStartTriggerAction { get; set; }

        /// <summary>
        /// Returns a list of actions that the user performed.  If this list is empty, we know that the
        /// user has not interacted with the kiosk.
        /// </summary>
        public ISessionStartTriggerActionList SessionStartTriggerActions { get; private set; }

        /// <summary>
        /// Does the cardreader need to have it's interface restored
        /// </summary>
        public bool WaitingForCardReaderConnection { get; set; }

        /// <summary>
        /// Stores the result of the last card read
        /// </summary>
        public IPreauthorizeResult PreauthorizeResult { get; set; }

        /// <summary>
        /// High level storage object for transaction data other than payment
        /// </summary>
        public ITransactionData TransactionData { get; set; }

        /// <summary>
        /// The timespan value for the user owned games/ear
        /// </summary>
        public TimeSpan RentalReturnTime { get; set; }

        /// <summary>
        /// True if user "logged" in as zero touch user
        /// </summary>
        public bool IsInZeroTouchMode { get; set; }
        /// <summary>
        /// Flag set when we start a sale transaction
        /// </summary>
        public bool IsVendProcessStarted { get; set; }
        /// <summary>
        /// True if user is in reservation pickup
        /// </summary>
        public bool IsInReservationFlow { get; set; }
        /// <summary>
        /// Gets or sets if the session is in the add
        /// product flow
        /// </summary>
        public bool IsInAddProductFlow
        {
            get { return _isInAddProductFlow; }
            set
            {
                // Writes and logs only on a real change, so setting the same value twice produces
                // one log line.
                if (value != IsInAddProductFlow)
                {
                    _isInAddProductFlow = value;
                    LogHelper.Instance.Log($"IsInAddProductFlow set to {value}");
                }
            }
        }
    }
}
