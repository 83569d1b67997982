/*
 * Preference page that loads four store-related values through the engine-core API client into a
 * private dependency-object model, and writes them back on save. That model is the page's
 * DataContext. LoadValues and SaveValues share one single-slot semaphore, so a save waits until a
 * running load has finished, and the reverse. The store number is edited as text and is written
 * back only when it parses to a nonzero integer.
 */
using Brarito.KioskEngine.PreferenceManager.Controls;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient;

namespace Brarito.KioskEngine.PreferenceManager.EngineCore
{
	[PreferencePage(Name = "Store", Path = "Engine Core/Store", TreeOrder = 100)]
	public partial class StoreUserControl : UserControl, IPreferencePageHost
	{
		private StoreServicesModel _model = new StoreServicesModel();
		/// <summary>
		/// Allows one load or save at a time. Both methods release it in finally, so an exception
		/// from an API call cannot leave the page locked.
		/// </summary>
		private SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

		public StoreUserControl()
		{
			InitializeComponent();
		}

		#region IPreferencePageHost
		/// <summary>
		/// This is async void, so callers cannot await its completion. The DataContext is assigned
		/// before the reads, so each value appears in the bound controls as soon as its model
		/// property is set.
		/// </summary>
		public async void LoadValues(IPreferencePage preferencePage)
		{
			await semaphoreSlim.WaitAsync();
			try
			{
				PreferencePageHeaderUserControl.SetStatusText("Loading...");
				DataContext = _model;

				var resultString = await KioskEngineApiEngineCoreClient.GetMachineSettingValue<string>("Store", "ID", null);
				_model.StoreNumber = resultString;

				var resultBool = await KioskEngineApiEngineCoreClient.GetMachineSettingValue<bool>("Store", "RunInitialSync", false);
				_model.RunInitialSync = resultBool;

				resultString = await KioskEngineApiEngineCoreClient.GetMachineSettingValue<string>("Store", "InitialSyncType", null);
				_model.InitialSyncType = resultString;

				resultBool = await KioskEngineApiEngineCoreClient.GetApplicationStateValue<bool>("IsStandAlone", false);
				_model.IsStandAlone = resultBool;

				PreferencePageHeaderUserControl.SetStatusText(null);
			}
			finally
			{
				semaphoreSlim.Release();
			}
		}

		public async Task<bool> SaveValues(IPreferencePage preferencePage)
		{
			await semaphoreSlim.WaitAsync();
			try
			{
				PreferencePageHeaderUserControl.SetStatusText("Saving...");

				// Text that does not parse gives 0, which skips the ID write and keeps the stored
				// value. For example "0042" is saved as "42", while "abc" or an empty box writes
				// nothing for the ID.
				int possibleStoreNumber = GetStoreNumberFromString(_model.StoreNumber);
				if (possibleStoreNumber != 0)
				{
					await KioskEngineApiEngineCoreClient.SetMachineSettingValue("Store", "ID", possibleStoreNumber.ToString());
				}

				// bool.ToString writes "True" or "False".
				await KioskEngineApiEngineCoreClient.SetMachineSettingValue("Store", "RunInitialSync", _model.RunInitialSync.ToString());
				await KioskEngineApiEngineCoreClient.SetMachineSettingValue("Store", "InitialSyncType", _model.InitialSyncType);
				await KioskEngineApiEngineCoreClient.SetApplicationStateValue("IsStandAlone", _model.IsStandAlone.ToString());

				// Reached only when every write returned without throwing; a failure comes out as
				// an exception, not as false.
				return true;
			}
			finally
			{
				// Cleared here in finally, so the "Saving..." text is removed even when a write
				// throws.
				PreferencePageHeaderUserControl.SetStatusText(null);
				semaphoreSlim.Release();
			}
		}
		#endregion

		/// <summary>
		/// int.TryParse leaves 0 for null, blank, non-numeric or out-of-range input, so 0 doubles
		/// as "no valid number". "-7" parses to -7 and counts as valid.
		/// </summary>
		public int GetStoreNumberFromString(string storeNumberString)
		{
			int storeNumber = 0;
			int.TryParse(storeNumberString, out storeNumber);
			return storeNumber;
		}

		/// <summary>
		/// Each property wraps GetValue and SetValue in Dispatcher.Invoke because a
		/// DependencyObject may only be touched on the thread that created it. The call runs the
		/// access on that thread and waits, so the accessors work from any thread.
		/// </summary>
		private class StoreServicesModel : DependencyObject
		{
			public static readonly DependencyProperty StoreNumberProperty = DependencyProperty.Register(nameof(StoreNumber), typeof(string), typeof(StoreServicesModel), new FrameworkPropertyMetadata(null));
			public static readonly DependencyProperty RunInitialSyncProperty = DependencyProperty.Register(nameof(RunInitialSync), typeof(bool), typeof(StoreServicesModel), new FrameworkPropertyMetadata(false));
			public static readonly DependencyProperty InitialSyncTypeProperty = DependencyProperty.Register(nameof(InitialSyncType), typeof(string), typeof(StoreServicesModel), new FrameworkPropertyMetadata(null));
			public static readonly DependencyProperty IsStandAloneProperty = DependencyProperty.Register(nameof(IsStandAlone), typeof(bool), typeof(StoreServicesModel), new FrameworkPropertyMetadata(false));

			public string StoreNumber
			{
				get { return Dispatcher.Invoke(() => { return (string)GetValue(StoreNumberProperty); }); }
				set { Dispatcher.Invoke(() => { SetValue(StoreNumberProperty, value); }); }
			}

			public bool RunInitialSync
			{
				get { return Dispatcher.Invoke(() => { return (bool)GetValue(RunInitialSyncProperty); }); }
				set { Dispatcher.Invoke(() => { SetValue(RunInitialSyncProperty, value); }); }
			}

			public string InitialSyncType
			{
				get { return Dispatcher.Invoke(() => { return (string)GetValue(InitialSyncTypeProperty); }); }
				set { Dispatcher.Invoke(() => { SetValue(InitialSyncTypeProperty, value); }); }
			}
			public bool IsStandAlone
			{
				get { return Dispatcher.Invoke(() => { return (bool)GetValue(IsStandAloneProperty); }); }
				set { Dispatcher.Invoke(() => { SetValue(IsStandAloneProperty, value); }); }
			}
		}
	}
}
