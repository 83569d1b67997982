/*
 * Fills one shared bullet-list popup view with either the app-info text or the perks text, taken
 * from localized resources. Each Configure method finds the current view, stops the idle timer,
 * sets the UI culture, fills the view model and wires its button to log an analytics event and go
 * back. It then binds the model to the view and restarts the timer. The Leave methods only stop
 * the idle timer.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI;
using Brarito.Rental.UI.Models;
using System.Collections.ObjectModel;
using System.Windows;
using Resources = Brarito.Rental.UI.Properties.Resources;


namespace Brarito.Rental.Services.Controllers
{
	/// <summary>
	/// The analytics name is passed along with the button-press event.
	/// </summary>
	public class BulletListPopupParameters : IViewAnalyticsName
	{
		public string ViewAnalyticsName { get; set; }
	}
	public class BulletListPopupViewController : BaseViewController
	{
		public static void ConfigureBrariToAppInfoView(BulletListPopupParameters parameters)
		{
			FrameworkElement viewUserControl = GetViewUserControl();
			// With no view control, the method returns before touching the idle timer or the view
			// model.
			if (viewUserControl == null)
			{
				return;
			}
			StopIdleTimer();
			SetCurrentUICulture();

			BulletListPopupViewModel viewModel = GetViewModel<BulletListPopupViewModel>();
			// An existing view model is reused; a new one is attached to the view only at the
			// DataContext assignment below.
			if (viewModel == null)
			{
				viewModel = new BulletListPopupViewModel();
			}

			viewModel.Title = Resources.app_info_title;
			viewModel.BulletPoints = new ObservableCollection<string> {
					Resources.app_info_bullet_1,
					Resources.app_info_bullet_2,
					Resources.app_info_bullet_3,
					Resources.app_info_bullet_4,
					Resources.app_info_bullet_5
				};
			// The handler captures the parameters, so a null parameters object sends a null view
			// name.
			viewModel.CancelButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), delegate
			{
				AnalyticsService?.AddButtonPressEvent("BulletListPopupReserveOnlineGotit", parameters?.ViewAnalyticsName);
				OrchestrationService.ViewGoBackSafe("Bullet Point popup Back", false);
			}, null);
			viewModel.CancelButtonText = Resources.got_it_button;
			viewUserControl.DataContext = viewModel;
			StartIdleTimer(false);
		}

		internal static void LeavePerksInfoView()
		{
			StopIdleTimer();
		}

		internal static void LeaveBraritoAppInfoView()
		{
			StopIdleTimer();
		}

		/// <summary>
		/// Works like the app-info method, differing only in the title, the bullets and the
		/// analytics event name.
		/// </summary>
		public static void ConfigurePerksInfoView(BulletListPopupParameters parameters)
		{
			FrameworkElement viewUserControl = GetViewUserControl();
			if (viewUserControl == null)
			{
				return;
			}
			StopIdleTimer();
			SetCurrentUICulture();

			BulletListPopupViewModel viewModel = GetViewModel<BulletListPopupViewModel>();
			if (viewModel == null)
			{
				viewModel = new BulletListPopupViewModel();
			}

			viewModel.Title = Resources.perks_info_title;
			viewModel.BulletPoints = new ObservableCollection<string> {
					Resources.perks_info_bullet_1,
					Resources.perks_info_bullet_2,
					Resources.perks_info_bullet_3,
					Resources.perks_info_bullet_4,
					Resources.perks_info_bullet_5
				};
			viewModel.CancelButtonCommand = DynamicRouting.RegisterRoutedCommand(new DynamicRoutedCommand(), delegate
			{
				AnalyticsService?.AddButtonPressEvent("BulletListPopupBraritoPerksGotit", parameters?.ViewAnalyticsName);
				OrchestrationService.ViewGoBackSafe("Bullet Point popup Back", false);
			}, null);
			viewModel.CancelButtonText = Resources.got_it_button;
			viewUserControl.DataContext = viewModel;
			StartIdleTimer(false);
		}
	}
}
