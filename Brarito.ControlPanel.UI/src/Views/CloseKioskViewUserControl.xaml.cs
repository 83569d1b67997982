/*
 * A two-step confirmation dialog marks every disc the kiosk hardware reports as removed, and only
 * starts once the user types "close". Each Yes click is handled by whichever of three handlers is
 * currently attached: Handle1 shows the typed-confirmation prompt, Handle2 checks the word and
 * starts the work, and Handle3 closes the view after success. The work is a chain of callbacks.
 * UpdateInventory starts a hardware soft sync, and its status callback sends a snapshot to the
 * inventory service. The snapshot's result reaches ResultSetter, which clears the hardware
 * inventory and updates the view. ProcessFunctions.kioskItemsCount carries the disc count from the
 * sync callback to ResultSetter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using System.Windows.Threading;
using Brarito.KioskEngine.ComponentModel.KioskServices;

namespace Brarito.ControlPanel.UI.Views
{
	/// <summary>
	/// Interaction logic for CloseKioskViewUserControl.xaml
	/// </summary>
	[ThemedControl(ThemeName = "Brarito Classic", ControlName = "CloseKioskViewUserControl")]
	public partial class CloseKioskViewUserControl : UserControl
    {
		public CloseKioskViewUserControl()
		{
			this.InitializeComponent();
			ResetCloseKioskView();
		}

		private void ButtonNoClick(object sender, RoutedEventArgs e)
		{
			ResetCloseKioskView();
			this.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Detaching all three Yes handlers before attaching Handle1 leaves exactly one handler
		/// attached whatever step the view was in, because removing a handler that is not attached
		/// does nothing.
		/// </summary>
		private void ResetCloseKioskView()
		{
			this.header_textbox.Text = "Warning!";
			this.message_text.Text = "Clicking Yes will mark ALL known kiosk inventory as removed.\n\nAre you sure you want to continue?";
			this.confirm_textbox.Visibility = Visibility.Hidden;
			this.Spinner.Visibility = Visibility.Hidden;
			this.confirm_textbox.Visibility = Visibility.Hidden;
			this.confirm_textbox.Text = "";
			this.button_yes.IsEnabled = true;
			this.button_yes.Click -= YesButtonClickHandle2;
			this.button_yes.Click -= YesButtonClickHandle3;
			this.button_yes.Click -= YesButtonClickHandle1;
			this.button_yes.Click += YesButtonClickHandle1;
			this.button_yes.Foreground = System.Windows.Media.Brushes.White;
			this.button_yes.Content = "Yes";
			this.button_no.Visibility = Visibility.Visible;
		}


		/// <summary>
		/// Yes is disabled here and stays disabled until ConfirmTextBoxTextChanged sees the word.
		/// Handle1 swaps itself for Handle2, so the next enabled click validates the text.
		/// </summary>
		public void YesButtonClickHandle1(object sender, RoutedEventArgs e)
		{
			this.header_textbox.Text = "Are You Sure?";
			this.message_text.Text = "Clicking Yes again will mark ALL known kiosk inventory as removed. This action is not reversible.\n\nTo continue, enter 'close' into the textbox below.";
			this.confirm_textbox.Visibility = Visibility.Visible;
			this.confirm_textbox.IsEnabled = true;
			this.confirm_textbox.TextAlignment = TextAlignment.Left;
			this.confirm_textbox.Focus();
			this.button_yes.IsEnabled = false;
			this.button_yes.Foreground = System.Windows.Media.Brushes.Gray;
			this.button_yes.Click -= YesButtonClickHandle1;
			this.button_yes.Click += YesButtonClickHandle2;
		}

		public void YesButtonClickHandle2(object sender, RoutedEventArgs e)
		{
			// The text is trimmed and upper-cased before comparing, so " Close " passes.
			if (this.confirm_textbox.Text.Trim().ToUpper() == "CLOSE")
			{
				// Detaching Handle2 at once keeps a second click from starting another timer and
				// sync while this one runs.
				this.button_yes.Click -= YesButtonClickHandle2;
				int tickcounter = 0;
				// The first tick, after one second, switches the view to the spinner. The second
				// tick, one second later, stops the timer and runs UpdateInventory on the UI
				// thread. This lets the busy view be shown before the update starts.
				var timer = new System.Windows.Threading.DispatcherTimer();
				timer.Interval = TimeSpan.FromSeconds(1);
				// The first tick only comes one interval after Start, so the Tick handler attached
				// below is in place in time.
				timer.Start();

				timer.Tick += (s, args) =>
				{
					if (tickcounter == 0)
					{
						this.confirm_textbox.Visibility = Visibility.Hidden;
						this.Spinner.Visibility = Visibility.Visible;
						this.header_textbox.Text = "Updating Inventory...";
						this.message_text.Visibility = Visibility.Hidden;
						this.button_yes.Visibility = Visibility.Hidden;
						this.button_no.Visibility = Visibility.Hidden;
						this.Spinner.IsAnimated = true;
						tickcounter++;
					}
					else
					{
						timer.Stop();
						UpdateInventory();
					}
				};
			}
			else
			{
				MessageBox.Show("word 'close' is the expected value!", "Brarito Kiosk Engine", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		public void YesButtonClickHandle3(object sender, RoutedEventArgs e)
		{
			ResetCloseKioskView();
			this.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// The outcome arrives through ProcessUpdateAfterSoftSync. Errors returned here are logged
		/// and the view shows the error state.
		/// </summary>
		private void UpdateInventory()
		{
			try
			{
				// The sync reports its job status through this handler. The reported outcome, not
				// the return value here, drives the rest of the process.
				HardwareStatusChangeHandler handler = new HardwareStatusChangeHandler(ProcessUpdateAfterSoftSync);

				ErrorList list = null;

				// With no hardware service the view goes straight to the error state, where Yes
				// re-attaches Handle1 and lets the user retry.
				if (Brarito.Core.ServiceLocator.Instance.GetService<IHardwareService>() == null)
				{
					ShowUpdateError();
					return;
				}

				// Passing a null event handler means only status changes are subscribed to. A null
				// or empty list means the sync started without errors.
				list = HardwareSoftSync(null, handler);

				if ((list != null) && (list.Count() > 0))
				{
					ProcessFunctions.LogErrorsFromList(list);
					ShowUpdateError();
					return;
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged and shown in a message box.
				LogHelper.Instance.Log("Unexpected exception in UpdateInventory function, Close Kiosk Processing. ", ex.Message);
				MessageBox.Show("Unexpected error updating inventory: " + ex.Message, "Error");
			}
		}

		/// <summary>
		/// Only a "COMPLETED" status, in any case, continues; a job that ends otherwise (aborted,
		/// cancelled or completed with error) shows the error state, and running statuses are ignored.
		/// </summary>
		private void ProcessUpdateAfterSoftSync(string jobid, string status)
		{
			// ResultSetter receives the outcome of the snapshot sent below.
			RemoteServiceCallback resultDelegate = new RemoteServiceCallback(ResultSetter);

			// Statuses that match neither branch, such as a running status, are ignored, so the
			// view keeps waiting for a later call.
			if (status.ToUpper() == "COMPLETED")
			{
				var slotResults = ProcessFunctions.HardwareGetProgramResults(jobid);

				if (slotResults != null)
				{
					// Placeholder IDs (unknown, brarito, empty, undefined, in any case) and deck
					// or slot 0 are skipped. Every remaining disc is reported as "Removed".
					var slots = slotResults.Where(v => !string.IsNullOrEmpty(v.ItemID) &&
											v.ItemID.ToLower() != "unknown" &&
											v.ItemID.ToLower() != "brarito" &&
											v.ItemID.ToLower() != "empty" &&
											v.ItemID.ToLower() != "undefined" &&
											v.Deck != 0 &&
											v.Slot != 0).Select(item => new ProcessFunctions.Item
											{
												barcode = item.ItemID,
												deck = item.Deck,
												slot = item.Slot,
												status = "Removed"
											}).ToList();

					// For example, a disc with ItemID "EMPTY" at deck 3 slot 5 is dropped, and so
					// is "ABC123" at deck 0. "ABC123" at deck 2 slot 7 becomes an Item with
					// barcode ABC123, deck 2, slot 7 and status Removed. The count is kept for
					// ResultSetter's message and its audit event.
					ProcessFunctions.kioskItemsCount = slots.Count();

					// The kiosk id is sent as the store number.
					SnapshotImmediate(ProcessFunctions.kioskId.ToString(), slots, resultDelegate);
				}
			}
			else if (status.ToUpper() == "ABORTED" || status.ToUpper() == "CANCELLED" || status.ToUpper() == "COMPLETEDWITHERROR")
			{
				ShowUpdateError();
			}
		}

		/// <summary>
		/// The list items2 starts empty and is filled through InnerSnapshot before a read-only view
		/// of it goes to the service, which reports through callBackDelegate. When the service is
		/// missing the method only logs and returns, so the view is not changed.
		/// </summary>
		private void SnapshotImmediate(string storeNumber, List<ProcessFunctions.Item> items, RemoteServiceCallback callBackDelegate)
		{
			try
			{
				List<IInventoryItem> items2 = new List<IInventoryItem>();

				IInventoryService service = Brarito.Core.ServiceLocator.Instance.GetService<IInventoryService>();

				if (service == null)
				{
					LogHelper.Instance.Log("Unexpected exception in SnapshotImmidiate, Unable to connect to Inventory Service IInventoryService");
					return;
				}

				ProcessFunctions.InnerSnapshot(storeNumber, items, items2);

				service.Snapshot(storeNumber, items2.AsReadOnly(), callBackDelegate);
			}
			catch (Exception ex)
			{
				LogHelper.Instance.Log("Unexpected exception in SnapshotImmidiate, Close Kiosk Processing. ", ex.Message);
				ShowUpdateError();
			}
		}

		/// <summary>
		/// Puts the view back into a retryable state. Because Handle1 is re-attached, Yes goes
		/// straight to the typed-confirmation step rather than the first warning.
		/// </summary>
		private void ShowUpdateError()
		{
			this.confirm_textbox.Text = "";
			this.header_textbox.Text = "Error";
			this.message_text.Visibility = Visibility.Visible;
			this.message_text.Text = "An error occurred while trying to update the inventory.\n\nWould you like to try again ?";
			this.button_no.Visibility = Visibility.Visible;
			this.button_yes.Visibility = Visibility.Visible;
			this.button_yes.IsEnabled = true;
			this.button_yes.Content = "Yes";
			this.button_yes.Foreground = System.Windows.Media.Brushes.White;
			this.Spinner.IsAnimated = false;
			this.Spinner.Visibility = Visibility.Hidden;
			this.button_yes.Click -= YesButtonClickHandle2;
			this.button_yes.Click -= YesButtonClickHandle1;
			this.button_yes.Click += YesButtonClickHandle1;
		}

		/// <summary>
		/// Returns null when the hardware service is missing. The job id is discarded here, because
		/// the status handler receives it with each status change.
		/// </summary>
		private ErrorList HardwareSoftSync(HardwareEventHandler eventHandler, HardwareStatusChangeHandler statusChangeHandler)
		{
			string jobId = null;

			IHardwareService service = Brarito.Core.ServiceLocator.Instance.GetService<IHardwareService>();

			if (service == null)
			{
				return null;
			}

			return service.SoftSync(eventHandler, statusChangeHandler, out jobId);
		}

		/// <summary>
		/// Runs with the snapshot result. On success it clears the hardware inventory, deletes two
		/// local data files, shows the count, sends an audit event and attaches Handle3 so that
		/// Continue closes the view. On failure it restores the error state and logs any errors.
		/// </summary>
		private void ResultSetter(IRemoteServiceResult result)
		{
			HardwareImmediateExecutionHandler handler = new HardwareImmediateExecutionHandler(ProcessUpdateAfterHardwareExec);

			if (result.Success)
			{
				// The command's returned list is not checked. Its handler only logs errors, and
				// the view does not wait for the command to finish.
				HardwareExecuteImmediate("INVENTORY CLEARALL", handler, false);

				ProcessFunctions.DeleteFileFromRelativePath("data\\cache.data");

				ProcessFunctions.DeleteFileFromRelativePath("data\\local.data");

				this.header_textbox.Text = "Inventory Removed";

				this.message_text.Visibility = Visibility.Visible;

				this.message_text.Text = "Inventory successfully marked as removed for this kiosk.\n\n" + ProcessFunctions.kioskItemsCount.ToString() + " Inventory Record(s) Updated.\n\nYou may continue the process of closing the kiosk.";

				var controlPanelService = Brarito.Core.ServiceLocator.Instance.GetService<IControlPanelService>();

				// With no control panel service, lastUpdatedBy is null.
				string lastUpdatedBy = controlPanelService?.LoggedInUser.CheckNotAvailable();

				ProcessFunctions.InnerSendAuditEvent(ProcessFunctions.kioskId.ToString(), "CP_CloseKiosk", lastUpdatedBy, "CP Bundle", "Marked " + ProcessFunctions.kioskItemsCount.ToString() + " barcode(s) as removed.");

				// Handle2 was detached when the sync started.
				this.button_yes.Click -= YesButtonClickHandle2;

				// Handle3 resets the view and hides it.
				this.button_yes.Click += YesButtonClickHandle3;

				this.Spinner.IsAnimated = false;

				this.Spinner.Visibility = Visibility.Hidden;

				this.button_yes.Content = "Continue";

				this.button_yes.Visibility = Visibility.Visible;
			}
			else
			{
				this.confirm_textbox.Text = "";

				this.header_textbox.Text = "Error";

				this.message_text.Visibility = Visibility.Visible;

				this.message_text.Text = "An error occurred while trying to update the inventory.\n\nWould you like to try again ?";

				this.button_no.Visibility = Visibility.Visible;

				this.button_yes.Visibility = Visibility.Visible;

				this.button_yes.IsEnabled = true;

				this.button_yes.Content = "Yes";

				this.button_yes.Foreground = System.Windows.Media.Brushes.White;

				this.Spinner.IsAnimated = false;

				this.Spinner.Visibility = Visibility.Hidden;

				this.button_yes.Click -= YesButtonClickHandle2;

				this.button_yes.Click += YesButtonClickHandle1;


				// Errors are logged after the view has been reset.
				if ((result.Errors != null) && (result.Errors.Count > 0))
				{
					ProcessFunctions.LogErrorsFromList(result.Errors);
				}
			}
		}

		/// <summary>
		/// Returns null when no hardware service is registered. Otherwise it passes the command and
		/// clearStack to ExecuteImmediate with a null final argument.
		/// </summary>
		public ErrorList HardwareExecuteImmediate(string command, HardwareImmediateExecutionHandler eventHandler, bool clearStack)
		{
			var service = Brarito.Core.ServiceLocator.Instance.GetService<IHardwareService>();

			if (service == null)
			{
				return null;
			}

			return service.ExecuteImmediate(command, eventHandler, clearStack, null);
		}

		/// <summary>
		/// The errors object is cast to ErrorList before logging.
		/// </summary>
		public void ProcessUpdateAfterHardwareExec(string command, bool success, object stack, object errors)
		{
			if (errors != null)
			{
				ProcessFunctions.LogErrorsFromList((ErrorList)errors);
			}
		}


		/// <summary>
		/// Yes is enabled only while the trimmed, upper-cased text equals CLOSE. For example,
		/// "close " enables it and "clos" disables it.
		/// </summary>
		private void ConfirmTextBoxTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			if (this.confirm_textbox.Text.Length >= 5 && this.confirm_textbox.Text.Trim().ToUpper() == "CLOSE")
			{
				this.button_yes.IsEnabled = true;
				this.button_yes.Foreground = System.Windows.Media.Brushes.White;
			}
			else
			{
				this.button_yes.IsEnabled = false;
				this.button_yes.Foreground = System.Windows.Media.Brushes.Gray;
			}
		}

	}
}
