/*
 * Shows the prompt to take a chip card out of the reader and watches for its removal.
 * ConfigureView stops the idle timer, builds a RemoveCardViewModel with a localized title, a
 * 120000 timeout, two callbacks and a speech control, and binds the model to the view.
 * StartCardRemovedYetCheck asks the device service for the card status. Once the status is
 * Removed, it stops the timeout timer, navigates back and runs the continue action on the UI task
 * scheduler. CardNeverRemovedAction passes an unremoved card to the rental service. Both callbacks
 * share _lockObject and act only while remove_card_view is the top view, so a late callback after
 * navigation does nothing.
 */
using System.Linq;
using System.Windows;
using DeviceService.ComponentModel.Responses;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Services.Session;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Views;
using Brarito.Rental.Model;
using Brarito.Rental.UI.Properties;
using System.Threading.Tasks;
using DeviceService.ComponentModel;

namespace Brarito.Rental.Services.Controllers
{
	public class RemoveCardViewController : BaseViewController
	{
		/// <summary>
		/// Serializes the status check, its asynchronous response and the timeout handler, so the
		/// top-view test and the state changes that follow it happen as one step.
		/// </summary>
		private static object _lockObject = new object();

		public static void ConfigureView(RemoveCardViewParameters removeCardViewParameters)
		{
			// If the current view control is not a RemoveCardViewUserControl, nothing is
			// configured and the idle timer keeps running.
			RemoveCardViewUserControl removeCardViewUserControl = GetViewUserControl() as RemoveCardViewUserControl;

			if (removeCardViewUserControl != null)
			{
				// Stop the idle process until the card is removed.
				OrchestrationService.StopIdleTimer("idle_timer");

				RemoveCardViewModel removeCardViewModel = new RemoveCardViewModel();
				ConfigureText(removeCardViewModel, removeCardViewParameters);
				removeCardViewModel.Timeout = 120000;
				removeCardViewModel.StartCardRemovedYetCheck = StartCardRemovedYetCheck;
				removeCardViewModel.CardNeverRemoved = CardNeverRemovedAction;
				removeCardViewModel.ContinueAction = removeCardViewParameters.ContinueAction;
				removeCardViewUserControl.DataContext = removeCardViewModel;

				removeCardViewModel.OnGetSpeechControl = () =>
				{
					ISpeechControl speechControl = new SpeechControl
					{
						Name = "tts_remove_card_view"
					};

					AddSpeechPartTitle(speechControl, removeCardViewModel);

					// Points each part back to its owning control; the title is the only part
					// added here.
					speechControl.SpeechParts.ForEach(x => x.SpeechControl = speechControl);
					return speechControl;
				};
			}
		}

		private static void CardNeverRemovedAction()
		{
			lock (_lockObject)
			{
				// The timeout may fire after the user has moved on; this test keeps such a late
				// call from reporting an unremoved card.
				if (OrchestrationService.PeekView() == "remove_card_view")
				{
					LogHelper.Instance.Log("RemoveCardView timeout timer expired.");
					IBraritoRental braritoRentalService = ServiceLocator.Instance.GetService<IBraritoRental>();
					braritoRentalService?.HandleUnremovedChipInCardReader();
				}
			}
		}

		private static void StartCardRemovedYetCheck(RemoveCardViewModel removeCardViewModel)
		{
			lock (_lockObject)
			{
				if (OrchestrationService.PeekView() == "remove_card_view")
				{
					if (removeCardViewModel != null && !removeCardViewModel.CardHasBeenRemoved)
					{
						IDeviceServiceClientHelper deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
                        if (deviceServiceClientHelper != null)
						{
							// The status arrives in a callback; a null response event reports
							// nothing back to the view model.
							deviceServiceClientHelper.GetCardInsertedStatus(getCardInsertedStatusResponseEvent =>
							{
								if (getCardInsertedStatusResponseEvent != null)
								{
									bool cardRemoved = false;

									lock (_lockObject)
									{
										// It is possible that the user has already past this view
										// because the chip may have already been removed. Make sure
										// it is still the current screen before executing.
										if (OrchestrationService.PeekView() == "remove_card_view")
										{
											if (getCardInsertedStatusResponseEvent.CardInsertedStatus == InsertedStatus.Removed)
											{
												removeCardViewModel.CardHasBeenRemoved = true;
												// cardRemoved is set inside the lock so the result
												// reported below matches the decision made there.
												cardRemoved = true;
												LogHelper.Instance.Log("Chip card has been removed from the card reader.  Proceeding with post card read functionality...");

												IViewService viewService = ServiceLocator.Instance.GetService<IViewService>();
												// Runs as a task on the view service's UI scheduler.
												// The timeout timer is stopped first so it cannot
												// report the card as never removed, then the view
												// goes back, then ContinueAction runs.
												Task.Factory.StartNew(() =>
												{
													removeCardViewModel?.StopTimeOutTimerAction?.Invoke();
													OrchestrationService.ViewGoBackSafe("chip_card_removed", true);
													removeCardViewModel.ContinueAction();
												}, System.Threading.CancellationToken.None, TaskCreationOptions.None, viewService?.UITaskScheduler);
											}
										}
									}

									removeCardViewModel?.ProcessCardRemovedCheckResult(cardRemoved);

								}
							});
						}
					}
					else
					{
						// Reached when the model is null or the card is already marked removed; in
						// both cases no new status request is made.
						removeCardViewModel?.ProcessCardRemovedCheckResult(false);
					}
				}
				else
				{
					// The screen is no longer shown, so true is reported as if the card had been
					// removed.
					removeCardViewModel?.ProcessCardRemovedCheckResult(true);
				}
			}
		}

		private static void AddSpeechPartTitle(ISpeechControl result, RemoveCardViewModel removeCardViewModel)
		{
			ISpeechPart title = new SpeechPart
			{
				Sequence = 0,
				Name = "Title",
				Loop = false,
				StartPause = 500,
				EndPause = 1000 // Separate this from the next speech part
			};
			title.Refresh = () =>
			{
				// Refresh rebuilds the text each time it runs, so it reads the title that is
				// current at that moment.
				title.Clear();
				GetViewUserControl();
                title.Texts.Add(new TextPart { Text = removeCardViewModel?.TitleText });
			};
			result.SpeechParts.Add(title);
		}

		public static void LeaveView()
		{
		}

		private static void ConfigureText(RemoveCardViewModel removeCardViewModel, RemoveCardViewParameters removeCardViewParameters)
		{
			// Set before reading Resources so the title comes from the resources for the session's
			// UI culture.
			OrchestrationService.SetCurrentUICulture();

			if (removeCardViewModel != null && removeCardViewParameters != null)
			{
				removeCardViewModel.TitleText = removeCardViewParameters.IsQuickChip
					? Resources.remove_card_view_quick_chip_title
					: Resources.remove_card_view_title;
			}
		}
	}
}
