using System;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.Rental.Model;
using DeviceService.ComponentModel;

namespace Brarito.Rental.Services.Controllers
{
    /// <summary>
    /// The swipe view: while it shows, the card reader reads a card for the flow that showed it (checkout, perks
    /// pass sign-in). The flow's immediate action takes the read first and is handed the continue action;
    /// without one, the read goes to CardFunctions.CardReadComplete, which continues or cancels.
    /// </summary>
    public class SwipeViewController : BaseViewController
    {
        public const string ViewName = "swipe_view";

        private static Action _cancelAction;
        private static Action _continueAction;
        private static SwipeViewType _swipeViewType;
        private static Action<CardReadRequestInfo, CardReadCompleteDetails, Action> _cardReadImmediateAction;

        public static void SetSwipeViewParameters2(Action cancelAction, Action continueAction, SwipeViewType swipeViewType, Action<CardReadRequestInfo, CardReadCompleteDetails, Action> cardReadImmediateAction)
        {
            _cancelAction = cancelAction;
            _continueAction = continueAction;
            _swipeViewType = swipeViewType;
            _cardReadImmediateAction = cardReadImmediateAction;
        }

        /// <summary>
        /// The scripts' form: the swipe view type by name (Cart when the name is unknown), with no immediate action.
        /// </summary>
        public static void SetSwipeViewParameters(Action cancelAction, Action continueAction, string swipeViewType)
        {
            SetSwipeViewParameters2(cancelAction, continueAction, Brarito.Core.Enum<SwipeViewType>.ParseIgnoringCase(swipeViewType, SwipeViewType.Cart), null);
        }

        public static void ConfigureSwipeView()
        {
            SetCurrentUICulture();
            StartIdleTimer();
            var trackDataService = ServiceLocator.Instance.GetService<ITrackDataService>();
            if (trackDataService == null)
            {
                Log("SwipeViewController.ConfigureSwipeView - no track data service, the read is cancelled");
                _cancelAction?.Invoke();
                return;
            }
            var request = new CardReadRequestInfo
            {
                Timeout = 60000,
                InputType = DeviceInputType.MagStripe | DeviceInputType.EMV | DeviceInputType.Contactless,
                SessionId = RentalShoppingCartService?.CurrentRentalShoppingCart?.ShoppingSessionId ?? Guid.Empty
            };
            var attempt = new KioskEngine.Environment.CardDataReader.CardReadAttempt { DeviceInputType = request.InputType, StartDateTime = DateTime.Now };
            Session.Session.Instance?.CardReadAttemptCollection?.Add(attempt);
            trackDataService.StartCardRead(request, job => attempt.CardReadJobCommandRequestId = job.RequestId, requestId => { }, OnCardReadComplete);
        }

        public static void LeaveSwipeView(IViewFrameInstance viewFrameInstance)
        {
            StopIdleTimer();
            ServiceLocator.Instance.GetService<ITrackDataService>()?.StopCardRead(CancelReason.ZeroTouchReset);
        }

        /// <summary>
        /// The read's outcome is handled on the UI thread.
        /// </summary>
        private static void OnCardReadComplete(CardReadRequestInfo request, CardReadCompleteDetails details)
        {
            Task.Factory.StartNew(() =>
            {
                if (_cardReadImmediateAction != null)
                    _cardReadImmediateAction(request, details, _continueAction);
                else
                    CardFunctions.CardReadComplete(_swipeViewType, details?.TrackData, details?.CardRemoved ?? false, details?.RequestId, _continueAction, _cancelAction);
            }, CancellationToken.None, TaskCreationOptions.None, GetViewService()?.UITaskScheduler ?? TaskScheduler.Default);
        }
    }
}
