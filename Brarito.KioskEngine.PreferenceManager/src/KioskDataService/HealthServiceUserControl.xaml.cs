/*
 * Preference page that loads and saves four health-service machine settings through the
 * engine-core API client, using a private dependency-object model as DataContext. Two buttons send
 * a test ping and a test alert through the health client. Load and save are serialized by one
 * semaphore. The button handlers do not take it, so a ping or alert can run while a load or save
 * is in progress.
 */
using Newtonsoft.Json.Linq;
using Brarito.KioskEngine.PreferenceManager.Controls;
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient;
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.Health;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Brarito.KioskEngine.PreferenceManager.KioskDataService
{
	[PreferencePage(Name = "Health Service", Path = "Kiosk Data Service/Health Service", TreeOrder = 510)]
	public partial class HealthServiceUserControl : UserControl, IPreferencePageHost
	{
		private KioskDataServiceHealthServiceModel _model = new KioskDataServiceHealthServiceModel();
		private List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();
		/// <summary>
		/// Single slot: a save started during a load waits for the load to finish. The finally
		/// blocks release it even when a call throws.
		/// </summary>
		private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

		public HealthServiceUserControl()
		{
			InitializeComponent();
		}

		#region IPreferencePageHost
		/// <summary>
		/// This is async void, so the caller cannot await completion. The DataContext is assigned
		/// first, so each value appears in the bound controls as soon as it is stored.
		/// </summary>
		public async void LoadValues(IPreferencePage preferencePage)
		{
			await _semaphoreSlim.WaitAsync();
			try
			{
				PreferencePageHeaderUserControl.SetStatusText("Loading...");
				DataContext = _model;

				// The section string holds a single backslash, since "\\" is an escape; every
				// settings call in this class uses the same section.
				var resultBool = await KioskEngineApiEngineCoreClient.GetMachineSettingValue<bool>("Remote Services\\Health Services", "LiveCall", true);
				_model.LiveCall = resultBool;

				// The 300000 passed here equals the registered default of PingPeriodProperty.
				var resultInt = await KioskEngineApiEngineCoreClient.GetMachineSettingValue<int>("Remote Services\\Health Services", "PingPeriod", 300000);
				_model.PingPeriod = resultInt;

				var resultString = await KioskEngineApiEngineCoreClient.GetMachineSettingValue<string>("Remote Services\\Health Services", "SmtpServer", null);
				_model.SmtpServer = resultString;

				resultString = await KioskEngineApiEngineCoreClient.GetMachineSettingValue<string>("Remote Services\\Health Services", "Recipients", null);
				_model.Recipients = resultString;

				PreferencePageHeaderUserControl.SetStatusText(null);
			}
			finally
			{
				_semaphoreSlim.Release();
			}
		}

		public async Task<bool> SaveValues(IPreferencePage preferencePage)
		{
			await _semaphoreSlim.WaitAsync();
			try
			{
				PreferencePageHeaderUserControl.SetStatusText("Saving...");

				await KioskEngineApiEngineCoreClient.SetMachineSettingValue("Remote Services\\Health Services", "LiveCall", _model.LiveCall.ToString());
				// The int and bool values are saved with ToString, so 300000 becomes "300000" and
				// true becomes "True". The string settings are sent as they are, including null.
				await KioskEngineApiEngineCoreClient.SetMachineSettingValue("Remote Services\\Health Services", "PingPeriod", _model.PingPeriod.ToString());
				await KioskEngineApiEngineCoreClient.SetMachineSettingValue("Remote Services\\Health Services", "SmtpServer", _model.SmtpServer);
				await KioskEngineApiEngineCoreClient.SetMachineSettingValue("Remote Services\\Health Services", "Recipients", _model.Recipients);

				// Reached only when every write completed; a failing write throws out of this
				// method instead of returning false.
				return true;
			}
			finally
			{
				// Cleared in finally, so the "Saving..." text is removed after an exception too.
				PreferencePageHeaderUserControl.SetStatusText(null);
				_semaphoreSlim.Release();
			}
		}
		#endregion

		/// <summary>
		/// The handler returns to the UI while the request runs, and the ping result is not shown
		/// on the page.
		/// </summary>
		private async void PingButton_Click(object sender, RoutedEventArgs e)
		{
			await KioskEngineApiHealthClient.SendPing();
		}

		private async void TestKioskAlertButton_Click(object sender, RoutedEventArgs e)
		{
			await KioskEngineApiHealthClient.SendAlert();
		}

		/// <summary>
		/// Each accessor marshals through Dispatcher.Invoke, so the model can be read or set from
		/// any thread. Setting a DependencyProperty notifies the bound controls.
		/// </summary>
		private class KioskDataServiceHealthServiceModel : DependencyObject
		{
			public static readonly DependencyProperty LiveCallProperty = DependencyProperty.Register(nameof(LiveCall), typeof(bool), typeof(KioskDataServiceHealthServiceModel), new FrameworkPropertyMetadata(false));
			public static readonly DependencyProperty PingPeriodProperty = DependencyProperty.Register(nameof(PingPeriod), typeof(int), typeof(KioskDataServiceHealthServiceModel), new FrameworkPropertyMetadata(300000));
			public static readonly DependencyProperty SmtpServerProperty = DependencyProperty.Register(nameof(SmtpServer), typeof(string), typeof(KioskDataServiceHealthServiceModel), new FrameworkPropertyMetadata(null));
			public static readonly DependencyProperty RecipientsProperty = DependencyProperty.Register(nameof(Recipients), typeof(string), typeof(KioskDataServiceHealthServiceModel), new FrameworkPropertyMetadata(null));

			public bool LiveCall
			{
				get { return Dispatcher.Invoke(() => { return (bool)GetValue(LiveCallProperty); }); }
				set { Dispatcher.Invoke(() => { SetValue(LiveCallProperty, value); }); }
			}

			public int PingPeriod
			{
				get { return Dispatcher.Invoke(() => { return (int)GetValue(PingPeriodProperty); }); }
				set { Dispatcher.Invoke(() => { SetValue(PingPeriodProperty, value); }); }
			}

			public string SmtpServer
			{
				get { return Dispatcher.Invoke(() => { return (string)GetValue(SmtpServerProperty); }); }
				set { Dispatcher.Invoke(() => { SetValue(SmtpServerProperty, value); }); }
			}

			public string Recipients
			{
				get { return Dispatcher.Invoke(() => { return (string)GetValue(RecipientsProperty); }); }
				set { Dispatcher.Invoke(() => { SetValue(RecipientsProperty, value); }); }
			}
		}
	}
}
