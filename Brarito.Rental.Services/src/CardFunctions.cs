/*
 * Handles the result of a card read on the kiosk. It stores the track data on the session and
 * updates the latest card read attempt. It then records an analytics event and either continues
 * the flow or shows an error popup. CardReadComplete ignores responses for a request other than
 * the current attempt, and schedules the rest of its work on the view service's UI task scheduler.
 * That UI work acts only while the expected read view is on top of the view stack. The error
 * popups end by unwinding back to that view and calling the caller's onError.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Brarito.Rental.Services
{
    public class CardFunctions
    {
        /// <summary>
        /// Looked up on each use, so a service registered later is picked up; when none is
        /// registered the analytics calls are skipped.
        /// </summary>
        private static IAnalyticsService AnalyticsService
        {
            get
            {
                return ServiceLocator.Instance.GetService<IAnalyticsService>();
            }
        }

        private static void UpdateCardReadAttempt(CardReadAttemptStatus cardReadAttemptStatus, ITrackData trackData)
        {
            // Works on the most recent attempt only; with no session or no attempts nothing
            // changes.
            ICardReadAttempt mostRecent = Brarito.Rental.Services.Session.Session.Instance?.CardReadAttemptCollection?.GetMostRecent();
            if (mostRecent != null)
            {
                // Null track data leaves any data already on the attempt in place, while the end
                // time and status are still updated.
                if (trackData != null)
                {
                    mostRecent.TrackData = trackData;
                }
                mostRecent.EndDateTime = DateTime.Now;
                mostRecent.CardReadAttemptStatus = cardReadAttemptStatus;
            }
        }

        private static void UpdateCardReadAttemptWithTrackDataResult(ITrackData trackData)
        {
            // A valid read marks the attempt InProgress, not finished; anything else, including
            // null track data, marks it Error.
            CardReadAttemptStatus cardReadAttemptStatus = CardReadAttemptStatus.Error;
            if (trackData != null && trackData.HasValidData())
            {
                cardReadAttemptStatus = CardReadAttemptStatus.InProgress;
            }
            UpdateCardReadAttempt(cardReadAttemptStatus, trackData);
        }

        private static bool QuickChipWasUsedAndCardNotRemovedFromReader(ITrackData trackData, bool chipCardRemovedFromReader)
        {
            bool result = false;
            // True only for EMV track data read by quick chip while the card is still inserted;
            // swiped, contactless and removed cards all give false.
            if (trackData is IEMVTrackData iEMVTrackData && iEMVTrackData.CardSourceType == DeviceService.ComponentModel.CardSourceType.ContactQuickChip && !chipCardRemovedFromReader)
            {
                result = true;
            }
            return result;
        }

        public static void CardReadComplete(SwipeViewType swipeType, ITrackData trackData, bool chipCardRemovedFromReader, Guid? requestId, Action onContinue = null, Action onError = null)
        {
            try
            {
                LogHelper.Instance.Log("Starting CardFunctions.CardReadComplete");
                // A null requestId skips this check. With a requestId, the call is ignored when
                // there is no current attempt or the id differs from that attempt's request id, so
                // a late reply to an earlier read cannot act on the current one.
                if (requestId.HasValue && (Brarito.Rental.Services.Session.Session.Instance?.CardReadAttemptCollection?.GetMostRecent() == null || requestId != Brarito.Rental.Services.Session.Session.Instance?.CardReadAttemptCollection.GetMostRecent().CardReadJobCommandRequestId))
                {
                    LogHelper.Instance.Log($"ViewService Received a response for request Id {requestId} which is not the current read attempt.");
                    return;
                }
                if (Brarito.Rental.Services.Session.Session.Instance != null)
                {
                    // Stored before the view check, so the session holds this track data even when
                    // the view no longer matches and the read is otherwise ignored.
                    Brarito.Rental.Services.Session.Session.Instance.TrackData = trackData;
                }
                IViewService service = ServiceLocator.Instance.GetService<IViewService>();
                // Without a UI scheduler the read is only logged, and neither onContinue nor
                // onError is called.
                if (service?.UITaskScheduler != null)
                {
                    Task.Factory.StartNew(delegate
                    {
                        LogHelper.Instance.Log("Starting UI update in CardFunctions.CardReadComplete");
                        try
                        {
                            UpdateCardReadAttemptWithTrackDataResult(trackData);

                            // Also returns the name of the view to unwind to on error, whether or
                            // not the check passes.
                            if (IsCurrentViewTheCardReadView(swipeType, out string cardReadViewName))
                            {
                                OrchestrationService.SetCurrentUICulture();

                                var cardRead = new CardReadEvent(trackData);

                                // The invalid-read path starts with the generic "card not
                                // recognized" popup and action, and the checks below replace them
                                // with a more specific case.
                                if (trackData == null || !trackData.HasValidData())
                                {
                                    cardRead.CardReadValid = false;
                                    cardRead.Action = "bad_swipe_action";
                                    // By default both popup buttons lead to the same
                                    // unwind-and-onError action.
                                    Action onContinueIsBadRead = delegate
                                    {
                                        ErrorMessageAction(cardReadViewName, cardRead.Action, onError);
                                    };
                                    Action onCancelIsBadRead = delegate
                                    {
                                        ErrorMessageAction(cardReadViewName, cardRead.Action, onError);
                                    };
                                    Action<Action, Action> showMessagePopupView = MessagePopupViewController.ShowMessagePopupViewCardNotRecognized;
                                    // Technical fallback takes priority over the specific error
                                    // checks below. A null trackData defaults to false here, and
                                    // then keeps the generic "card not recognized" popup.
                                    if (trackData?.NextCardReadIsInTechnicalFallback ?? false)
                                    {
                                        cardRead.Action = "technical_fallback";
                                        showMessagePopupView = MessagePopupViewController.ShowMessagePopupViewCardNotRecognizedTechnicalFallback;
                                    }
                                    else if (trackData != null && trackData.HasErrors())
                                    {
                                        if (trackData.HasSwipedCardIsChipEnabledError())
                                        {
                                            cardRead.Action = "swiped_card_is_chip_enabled";
                                            showMessagePopupView = MessagePopupViewController.ShowMessagePopupViewSwipedCardIsChipEnabled;
                                        }
                                        else if (swipeType.IsReservation() && trackData.HasReservationMobileDeviceError())
                                        {
                                            cardRead.Action = "reservation_with_mobile_wallet";
                                            showMessagePopupView = MessagePopupViewController.ShowMessagePopupViewReservationMobileWalletError;
                                        }
                                        else if (trackData.HasTamperedError())
                                        {
                                            cardRead.Action = "tampered_card_reader";
                                            // For a tampered reader, both buttons also put the
                                            // kiosk into maintenance mode after the unwind has
                                            // run.
                                            onContinueIsBadRead = delegate
                                            {
                                                ErrorMessageAction(cardReadViewName, cardRead.Action, onError);
                                                ServiceLocator.Instance.GetService<IBraritoRental>()?.EnterMaintenanceModeBecauseOfTamperedCardReader();
                                            };
                                            onCancelIsBadRead = delegate
                                            {
                                                ErrorMessageAction(cardReadViewName, cardRead.Action, onError);
                                                ServiceLocator.Instance.GetService<IBraritoRental>()?.EnterMaintenanceModeBecauseOfTamperedCardReader();
                                            };
                                            // Reservation and checkout flows get different
                                            // tampered-reader messages but the same follow-up
                                            // actions.
                                            if (swipeType.IsReservation())
                                            {
                                                showMessagePopupView = MessagePopupViewController.ShowMessagePopupViewReservationCardReaderTampered;
                                            }
                                            else
                                            {
                                                showMessagePopupView = MessagePopupViewController.ShowMessagePopupViewCheckoutCardReaderTampered;
                                            }
                                        }
                                        else if (trackData.CardSourceTypeIsEMVContactOrQuickChip())
                                        {
                                            cardRead.Action = "bad_chip_read_action";
                                            showMessagePopupView = MessagePopupViewController.ShowMessagePopupViewBadChipReadError;
                                        }
                                        else if (trackData.CardSourceTypeIsEMVContactlessOrMobileOrMSDContactless())
                                        {
                                            cardRead.Action = "bad_contactless_read_action";
                                            showMessagePopupView = MessagePopupViewController.ShowMessagePopupViewBadContactlessReadError;
                                        }
                                        else if (trackData.WalletTypeIsGoogleAndNotVas())
                                        {
                                            cardRead.Action = "google_not_vas_action";
                                            showMessagePopupView = MessagePopupViewController.ShowMessagePopupViewGoogleNoPassFoundError;
                                        }
                                    }

                                    // The event is recorded before the popup is shown, with the
                                    // action chosen above.
                                    AnalyticsService?.AddViewEvent(cardRead);
                                    // The popup receives the continue action and the cancel
                                    // action, in that order.
                                    showMessagePopupView(onContinueIsBadRead, onCancelIsBadRead);
                                }
                                else
                                {
                                    cardRead.CardReadValid = true;
                                    cardRead.Action = "continue";
                                    AnalyticsService?.AddViewEvent(cardRead);

                                    // A quick-chip card still in the reader must be removed first;
                                    // the remove card view gets onContinue so the flow resumes
                                    // after removal.
                                    if (QuickChipWasUsedAndCardNotRemovedFromReader(trackData, chipCardRemovedFromReader))
                                    {
                                        OrchestrationService.ViewShow("remove_card_view", new RemoveCardViewParameters { IsQuickChip = true, ContinueAction = onContinue });
                                    }
                                    else
                                    {
                                        // If onContinue is null, a valid read ends here after the
                                        // analytics event.
                                        onContinue?.Invoke();
                                    }
                                }
                            }
                            else
                            {
                                // Reached when the user has left the read view before the UI task
                                // ran; the attempt was already updated above.
                                LogHelper.Instance.Log("CardFunctions.CardReadComplete: current view is not " + cardReadViewName + ".  Card read data will not be processed.");
                            }
                        }
                        catch (Exception ex2)
                        {
                            // Exceptions inside the UI task are logged here because the scheduled
                            // task is not awaited.
                            LogHelper.Instance.Log("An unhandled exception was raised in CardFunctions.CardReadComplete.", ex2);
                        }
                    }, CancellationToken.None, TaskCreationOptions.None, service?.UITaskScheduler);
                }
                else
                {
                    LogHelper.Instance.Log("ViewService UITaskScheduler is null in CardFunctions.CardReadComplete");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An unhandled exception was raised in CardFunctions.CardReadComplete.", ex);
            }
        }

        private static bool IsCurrentViewTheCardReadView(SwipeViewType swipeType, out string cardReadViewName)
        {
            // Start reads unwind to start_view; every other swipe type uses swipe_view.
            cardReadViewName = ((swipeType == SwipeViewType.Start) ? "start_view" : "swipe_view");
            bool result = false;
            string text = OrchestrationService.PeekView();
            if (swipeType != SwipeViewType.Start && text == "swipe_view")
            {
                result = true;
            }
            else if (swipeType == SwipeViewType.Start)
            {
                if (text == "start_view")
                {
                    result = true;
                }
                else if (text == "please_wait_view" && OrchestrationService.PeekView(1) == "start_view")
                {
                    result = true;
                }
            }
            return result;
        }

        private static void ErrorMessageAction(string cardReadViewName, string cardReadAction, Action onError)
        {
            // Unwinds first, so onError runs with the read view back on top.
            OrchestrationService.UnwindToSafe(cardReadViewName, true, cardReadAction);
            if (onError != null)
            {
                onError();
            }
        }
    }
}
