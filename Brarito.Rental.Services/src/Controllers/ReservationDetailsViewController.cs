/*
 * Shows a reservation pickup summary and moves on when the user presses Okay or a timer expires.
 * ConfigureView keeps the continue action in a static field and builds the view model's text from
 * the account's reservations. When text to speech is on it also adds a speech control, then it
 * binds the model and starts a named timer. The Okay button and the timer both go through
 * ExecuteCallback. ExecuteCallback checks the view model's CallbackExecuted flag under _lock, so
 * the continue action runs once per view model. LeaveView removes the timer by name.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.TextToSpeech;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.Environment.TextToSpeech;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Services.KioskProduct;
using Brarito.Rental.UI.Models;
using Brarito.Rental.UI.Properties;
using Brarito.Rental.UI.Views;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using static Brarito.Rental.Services.Session.Session;

namespace Brarito.Rental.Services.Controllers
{
	public class ReservationDetailsViewController : BaseViewController
	{
		#region Constants

		public class Constants
		{
			/// <summary>
			/// ConfigureView creates the timer under this name and LeaveView removes it under the
			/// same name, so the two uses must match.
			/// </summary>
			public const string ReservationDetailsViewTimer = "reservation_details_view_timer";
			public const string Intro = "Intro";
		}

		#endregion Constants

		/// <summary>
		/// Static, so each ConfigureView call replaces the action that any later callback runs.
		/// </summary>
		private static Action _continueAction;
		private static object _lock = new object();

		public static void ConfigureView(Action continueAction)
		{
			_continueAction = continueAction;
				
			FrameworkElement userControl = GetViewUserControl();

			if (userControl != null)
			{
				OrchestrationService.SetCurrentUICulture();

				ReservationDetailsViewModel reservationDetailsViewModel = new ReservationDetailsViewModel();

				reservationDetailsViewModel.OkayButtonAction += OkayButtonClickedAction;

				PopulateModelText(reservationDetailsViewModel);

				ConfigureTTS(reservationDetailsViewModel);

				userControl.DataContext = reservationDetailsViewModel;

				// In zero touch mode the button is hidden and only the timer advances the view.
				reservationDetailsViewModel.OkayButtonVisibility = Session.Session.Instance.IsInZeroTouchMode ? Visibility.Hidden : Visibility.Visible;
				ITextToSpeechService textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
				// The value is 25000 when text to speech is enabled and 15000 otherwise; zero
				// touch mode replaces either with 5000.
				int timeOutInSeconds = textToSpeechService != null && textToSpeechService.TTSEnabled ? 25000 : 15000;
				if (Session.Session.Instance.IsInZeroTouchMode)
				{
					timeOutInSeconds = 5000;
				}
				// The same value is passed for both timing arguments. If no timer service is
				// registered, no timer is created and only the Okay button can continue.
				ITimer timer = ServiceLocator.Instance.GetService<ITimerService>()?.CreateTimer(
					Constants.ReservationDetailsViewTimer,
					timeOutInSeconds,
					timeOutInSeconds,
					state =>
					{
                        LogHelper.Instance.Log($"{Constants.ReservationDetailsViewTimer} executed");
						// Passes false, so no button-press analytics event is recorded for a
						// timeout.
						ExecuteCallback(false);
					});

				timer?.Start();
			}
		}

		private static void PopulateModelText(ReservationDetailsViewModel reservationDetailsViewModel)
		{
			int discCount = 0;
			int discsPerTitle = 0;
			int numberOfMDVTitles = 0;

			// If this is null, all three counts stay 0 and the text below is formatted with zeros.
			List<IReservation> reservationAccountReservations = ReservationFunctions.GetAccountReservations(false);
			if (reservationAccountReservations != null)
			{
				// Counts every reserved title as a disc. For example, reservations holding 2
				// titles and 1 title give 3.
				discCount = reservationAccountReservations.Sum(x => x.ReservationDetails.ReservedTitles.Count);

				IDataService dataService = ServiceLocator.Instance.GetService<IDataService>();
				if (dataService != null)
				{
					foreach (IReservation reservation in reservationAccountReservations)
					{
						foreach (var reservedTitle in reservation.ReservationDetails.ReservedTitles)
						{
							IKioskProduct kioskProduct = null;
							dataService?.GetProductByBarcode(reservedTitle.Barcode, out kioskProduct);
							// Only disc 1 of a multi disc product counts as a title, so several
							// reserved discs of one set add a single title. discsPerTitle is
							// overwritten each time, so it holds the disc count of the last such
							// product found.
							if (kioskProduct is MDVProduct mdvProduct && mdvProduct.DiscNumber == 1)
							{
								numberOfMDVTitles++;
								discsPerTitle = mdvProduct.TitleProducts.Count;
							}
						}
					}
				}
			}


			#region Set the UI variables

			// The multi disc section is shown only when at least one multi disc title was found.
			reservationDetailsViewModel.MDVVisibility = numberOfMDVTitles > 0 ? Visibility.Visible : Visibility.Collapsed;
			reservationDetailsViewModel.HeaderText = Resources.reservation_pickup_header;
			var discsText = Resources.discs_text?.ToLower();
			//If it's 1, remove the "s" from the word disc.
			if (discCount == 1)
			{
				discsText = discsText.Substring(0, discsText.Length - 1);
			}
			var discCountText = string.Format(discsText, discCount);
			reservationDetailsViewModel.BodyText = string.Format(Resources.reservation_pickup_body, discCountText);
			reservationDetailsViewModel.DiscVendText = $"{discsPerTitle} {Resources.disc_vend}";
			reservationDetailsViewModel.NoteHeaderText = Resources.reservation_pickup_note_header;
			reservationDetailsViewModel.OkayButtonText = Resources.reservation_details_okay;

			string noteBodyStringFormat = string.Empty;
			string returnWarningStringFormat = string.Empty;
			// Exactly one multi disc title selects the singular formats, while zero or several
			// select the plural ones. Both formats receive the title count first and discsPerTitle
			// second.
			if (numberOfMDVTitles == 1)
			{
				noteBodyStringFormat = Resources.reservation_pickup_note_body_single_mdv;
				returnWarningStringFormat = Resources.reservation_pickup_return_warning_single_mdv;
			}
			else
			{
				noteBodyStringFormat = Resources.reservation_pickup_note_body_multiple_mdv;
				returnWarningStringFormat = Resources.reservation_pickup_return_warning_multiple_mdv;
			}

			reservationDetailsViewModel.NoteBodyText = string.Format(noteBodyStringFormat, numberOfMDVTitles, discsPerTitle);
			reservationDetailsViewModel.ReturnWarningText = string.Format(returnWarningStringFormat, numberOfMDVTitles, discsPerTitle);

			#endregion Set the UI variables
		}

		private static void ConfigureTTS(ReservationDetailsViewModel multiDiscVendViewModel)
		{
			//Add tss speech control
			ITextToSpeechService textToSpeechService = ServiceLocator.Instance.GetService<ITextToSpeechService>();
			// Without text to speech or a model, OnGetSpeechControl is left unset and no speech
			// control is offered.
			if (textToSpeechService != null && textToSpeechService.TTSEnabled && multiDiscVendViewModel != null)
			{
				multiDiscVendViewModel.OnGetSpeechControl = () =>
				{
					ISpeechControl speechControl = new SpeechControl
					{
						Name = "tts_reservation_details_view"
					};

					SpeechPart speechPart = new SpeechPart
					{
						Name = Constants.Intro,
						Loop = false,
						StartPause = 250,
						EndPause = 5000
					};

					// Rebuilt on each refresh from the model's current texts, in this order:
					// header, body, note header, note body, return warning.
					speechPart.Refresh = () =>
					{
						speechPart.Clear();

						speechPart.Texts.Add(new TextPart { Text = multiDiscVendViewModel?.HeaderText });
						speechPart.Texts.Add(new TextPart { Text = multiDiscVendViewModel?.BodyText });
						speechPart.Texts.Add(new TextPart { Text = multiDiscVendViewModel?.NoteHeaderText });
						speechPart.Texts.Add(new TextPart { Text = multiDiscVendViewModel?.NoteBodyText });
						speechPart.Texts.Add(new TextPart { Text = multiDiscVendViewModel?.ReturnWarningText });
					};

					speechControl.SpeechParts.Add(speechPart);
					int speechPartCount = 0;
					// Numbers the parts from 0 in list order, so the single Intro part gets
					// sequence 0.
					speechControl.SpeechParts.ForEach(x => x.Sequence = speechPartCount++);

					return speechControl;
				};
			}
		}

		private static string GetNumberSpelledOut(int number)
		{
			string result = number.ToString();

			if (number >= 1 && number <= 5)
			{
				string resourceKey = $"number_{number}";

				result = Capitalize(Resources.ResourceManager.GetString(resourceKey).ToLower());
			}

			return result;
		}

		private static string Capitalize(string textToCapitalize)
		{
			string culture = ServiceLocator.Instance.GetService<IResourceBundleService>()?.Filter["culture"];
			return new CultureInfo(culture, false).TextInfo.ToTitleCase(textToCapitalize);
		}

		private static void OkayButtonClickedAction()
		{
			ExecuteCallback(true);
		}

		private static void ExecuteCallback(bool fromOkayButton)
		{
			// Reads the model bound to the current view; if there is none, the callback does
			// nothing.
			ReservationDetailsViewModel reservationDetailsViewModel = GetViewModel<ReservationDetailsViewModel>();
			if (reservationDetailsViewModel != null)
			{
				LockHelper.TryLockObject(_lock, () =>
				{
					// The flag lives on the view model, so whichever of the timer and the button
					// comes second only writes a log entry.
					if (!reservationDetailsViewModel.CallbackExecuted)
					{
						reservationDetailsViewModel.CallbackExecuted = true;
						if (fromOkayButton)
						{
							AnalyticsService?.AddButtonPressEvent("ReservationDetailsOkay");
						}
						_continueAction?.Invoke();
					}
					else
					{
                        LogHelper.Instance.Log($"{nameof(ReservationDetailsView)}.{nameof(ExecuteCallback)} was already executed.");
					}
				}, $"{nameof(ReservationDetailsView)}.{nameof(ExecuteCallback)}");
			}
		}

		public static void LeaveView()
		{
			// Removes the timer under the name it was created with when the view is left.
			OrchestrationService.RemoveTimer(Constants.ReservationDetailsViewTimer);
		}
	}
}
