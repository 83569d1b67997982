/*
 * Shows the fraud service's settings on a preference page. LoadValues fetches the info through
 * KioskEngineApiFraudServiceClient and maps its three flags to booleans and its two format lists
 * to newline-separated text. It stores these on a private DependencyObject model that serves as
 * the page's DataContext. LoadValues and SaveValues share a one-slot semaphore, so a second call
 * waits until the running one finishes.
 */
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.Fraud;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using Brarito.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using Brarito.KioskEngine.PreferenceManager.Controls;
using Brarito.Rental.Model;
using System.Text;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.KioskEngine.PreferenceManager.ProxyService
{
    [PreferencePage(Name = "Fraud Service", Path = "Kiosk Client Service/Proxy Service/Fraud Service", TreeOrder = 390)]
    public partial class FraudServiceUserControl : UserControl, IPreferencePageHost
    {
        /// <summary>
        /// A count of 1 and a maximum of 1 let only one load or save run at a time, and later calls
        /// wait their turn rather than being dropped.
        /// </summary>
        private SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        private FraudServiceModel _model = new FraudServiceModel();

        /// <summary>
        /// Each CLR wrapper goes through Dispatcher.Invoke, so values can be read or set from any
        /// thread, including code that resumes after an await off the UI thread.
        /// </summary>
        private class FraudServiceModel : DependencyObject
        {
            public static readonly DependencyProperty IsHardwareIrEnabledProperty =
                DependencyProperty.Register("IsHardwareIrEnabled", typeof(bool), typeof(FraudServiceModel), new FrameworkPropertyMetadata(default(bool)));
            public bool IsHardwareIrEnabled
            {
                get => Dispatcher.Invoke(() => { return (bool)GetValue(IsHardwareIrEnabledProperty); });
                set => Dispatcher.Invoke(() => { SetValue(IsHardwareIrEnabledProperty, value); });
            }

            public static readonly DependencyProperty IsPaperEnabledProperty =
                DependencyProperty.Register("IsPaperEnabled", typeof(bool), typeof(FraudServiceModel), new FrameworkPropertyMetadata(default(bool)));
            public bool IsPaperEnabled
            {
                get => Dispatcher.Invoke(() => { return (bool)GetValue(IsPaperEnabledProperty); });
                set => Dispatcher.Invoke(() => { SetValue(IsPaperEnabledProperty, value); });
            }

            public static readonly DependencyProperty IsPeeledEnabledProperty =
                DependencyProperty.Register("IsPeeledEnabled", typeof(bool), typeof(FraudServiceModel), new FrameworkPropertyMetadata(default(bool)));
            public bool IsPeeledEnabled
            {
                get => Dispatcher.Invoke(() => { return (bool)GetValue(IsPeeledEnabledProperty); });
                set => Dispatcher.Invoke(() => { SetValue(IsPeeledEnabledProperty, value); });
            }

            public static readonly DependencyProperty PaperExclusionsProperty =
                DependencyProperty.Register("PaperExclusions", typeof(string), typeof(FraudServiceModel), new FrameworkPropertyMetadata(default(string)));
            public string PaperExclusions
            {
                get => Dispatcher.Invoke(() => { return (string)GetValue(PaperExclusionsProperty); });
                set => Dispatcher.Invoke(() => { SetValue(PaperExclusionsProperty, value); });
            }

            public static readonly DependencyProperty PeeledInclusionsProperty =
                DependencyProperty.Register("PeeledInclusions", typeof(string), typeof(FraudServiceModel), new FrameworkPropertyMetadata(default(string)));
            public string PeeledInclusions
            {
                get => Dispatcher.Invoke(() => { return (string)GetValue(PeeledInclusionsProperty); });
                set => Dispatcher.Invoke(() => { SetValue(PeeledInclusionsProperty, value); });
            }
        }

        public FraudServiceUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Because this is async void, the caller cannot await it or observe its exceptions. The
        /// finally block still releases the semaphore if the fetch throws, so later loads are not
        /// blocked.
        /// </summary>
        public async void LoadValues(IPreferencePage preferencePage)
        {
            // The semaphore prevents multiple queue of clicks, saving previous save/loads from running if multiple happen
            await semaphoreSlim.WaitAsync();
            try
            {
                _ = PreferencePageHeaderUserControl.SetStatusText("Loading...");
                // The DataContext is assigned before the fetch, so the bindings show the model's
                // defaults until the values arrive.
                DataContext = _model;

                var fraudServiceInfo = await KioskEngineApiFraudServiceClient.GetFraudServiceInfoResponse();

                // The mapping does not follow the names: HardwareSupportsIRScan feeds
                // IsHardwareIrEnabled, IsIRSecurityEnabled feeds IsPaperEnabled, and
                // IsFraudImageEnabled feeds IsPeeledEnabled. When the info is null, all three are
                // false.
                _model.IsHardwareIrEnabled = fraudServiceInfo?.HardwareSupportsIRScan ?? false;
                _model.IsPaperEnabled = fraudServiceInfo?.IsIRSecurityEnabled ?? false;
                _model.IsPeeledEnabled = fraudServiceInfo?.IsFraudImageEnabled ?? false;

                {
                    // A missing list becomes an empty list, which yields an empty string. A list
                    // of two formats yields two lines, each followed by a newline, including the
                    // last one.
                    var fpef = fraudServiceInfo?.FraudPaperExcludedFormats ?? new System.Collections.Generic.List<TitleType>();
                    var sb = new StringBuilder();
                    fpef.ForEach(x =>
                    {
                        sb.AppendLine(x.ToString());
                    });
                    _model.PaperExclusions = sb.ToString();
                }

                {
                    var sb = new StringBuilder();
                    (fraudServiceInfo?.FraudPeelIncludeFormats ?? new System.Collections.Generic.List<TitleType>()).ForEach(x =>
                    {
                        sb.AppendLine(x.ToString());
                    });
                    _model.PeeledInclusions = sb.ToString();
                }

                // The status is cleared only when every step above has completed. If an exception
                // is thrown, "Loading..." stays in the header.
                _ = PreferencePageHeaderUserControl.SetStatusText(null);
            }
            finally
            {
                _ = semaphoreSlim.Release();
            }
        }

        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            // The semaphore prevents multiple queue of clicks, saving previous save/loads from running if multiple happen
            await semaphoreSlim.WaitAsync();
            try
            {
                _ = PreferencePageHeaderUserControl.SetStatusText("Saving...");

                return true;
            }
            finally
            {
                _ = PreferencePageHeaderUserControl.SetStatusText(null);
                _ = semaphoreSlim.Release();
            }
        }
    }
}
