/*
 * Drives a kiosk's maintenance control panel: a WPF user control whose buttons open system tools,
 * toggle settings held in the machine settings store, and start or stop the HAL service. The
 * constructor snapshots the running process ids, reads each setting into its button, and starts a
 * one-second timer. Each tick refreshes the clock and closes the panel ten minutes after opening,
 * unless an MSHALTESTER process is running. Tools started through the private LaunchProcess
 * wrapper have their ids kept in a static list. CloseControlPanel and the field-maintenance
 * handler combine that list, the name-based close list and the startup snapshot to kill what the
 * session opened. Toggle buttons show the action they will take, so their text swaps "On" and
 * "Off" against the current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Security.Principal;
using System.Globalization;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.Rental.Model;

namespace Brarito.ControlPanel.UI.Views
{
    //enables theme support with ability to swap-in alternate visual controls
    [ThemedControl(ThemeName = "Brarito Classic", ControlName = "ControlPanelViewUserControl")]
    public partial class ControlPanelViewUserControl
    {
        /// <summary>
        /// Cached maintenance flag. GetMaintenanceMode loads it from settings, the toggle handler
        /// flips it and SetMaintenanceMode writes it back, so it must match the stored value
        /// between those calls.
        /// </summary>
        private bool _maintenancemodestate;
        /// <summary>
        /// Croatian culture formats. The "T" long-time pattern used for lblTime comes from here, so
        /// the clock layout does not follow the machine's culture.
        /// </summary>
        private readonly DateTimeFormatInfo _fmt = new CultureInfo("hr-HR").DateTimeFormat;
        /// <summary>
        /// Snapshot of process ids and names taken at construction. KillRunningProcesses kills a
        /// rundll32 process only if its id is absent here, so rundll32 processes that existed
        /// before the panel opened survive. Because the field is static, each new instance replaces
        /// the snapshot.
        /// </summary>
        private static Dictionary<int, string> _priorExistingProcesses = null;
        /// <summary>
        /// Ids of processes started through LaunchProcess; KillRunningProcesses appends
        /// name-matched ids to this same list and passes it to KillProcesses.
        /// AcquireExistingProcesses must run before any launch, or the Add in LaunchProcess would
        /// hit a null list.
        /// </summary>
        private static List<int> _pidList = null;
        /// <summary>
        /// Ticks run on the dispatcher thread at background priority, so UpdateTime can set labels
        /// directly; both close paths stop this timer.
        /// </summary>
        private readonly DispatcherTimer _idleTimer = new DispatcherTimer(DispatcherPriority.Background); //one second

        /// <summary>
        /// Order matters here. The process snapshot and id list are set first so later launches and
        /// kills have them. UpdateHalServiceStatus runs after UpdateCloseKioskStatus, so its
        /// IsEnabled choice for the close-kiosk button wins, while the gray or white foreground
        /// from the earlier call stays.
        /// </summary>
        public ControlPanelViewUserControl()
        {
            InitializeComponent();

            AcquireExistingProcesses();
            UpdateEloPcapStatus();
            UpdateWatchDogStatus();
            SetInfoLabel();
            GetMaintenanceMode();
            UpdateCloseKioskStatus();
            UpdateTouchScreenStatus();
            SetOutOfOrderMode();
            UpdateHalServiceStatus();

            // The timer is enabled before the Tick handler below is attached. No tick is lost,
            // because a DispatcherTimer fires on this thread only after the constructor returns.
            _idleTimer.Interval = TimeSpan.FromSeconds(1);
            _idleTimer.IsEnabled = true;

            // Removing the control panel close button from keyboard tab order.
            close_button.Focusable = false;

            // Focus is deferred to Loaded because an element cannot take keyboard focus before it
            // is part of the visual tree.
            this.Loaded += (o, e) =>
            {
                start_kiosk_button.Focus();
            };

            // Start of the ten-minute window that UpdateTime checks. It is held in
            // ProcessFunctions, not in this instance.
            ProcessFunctions.timeOfCPStart = DateTime.Now;

            _idleTimer.Tick += (s, e) => UpdateTime();
        }

        /// <summary>
        /// Called once from the constructor. Besides taking the snapshot, it starts a fresh
        /// tracked-id list, dropping ids recorded by any earlier instance.
        /// </summary>
        private void AcquireExistingProcesses()
        {
            _priorExistingProcesses = ProcessFunctions.GetRunningProcessIds();
            _pidList = new List<int>();
        }

        /// <summary>
        /// Starts a process and records its id so it can be killed on exit. Only ids above zero are
        /// kept, and duplicates are skipped. The exact, case-sensitive name "explorer.exe" is never
        /// recorded, because explorer windows are handled by CloseExploreWindows instead. Handlers
        /// that call ProcessFunctions.LaunchProcess directly (reboot, touchscreen driver, tester)
        /// bypass this list.
        /// </summary>
        private static int LaunchProcess(string processName, string args, bool hiddenProcess)
        {
            int pid = ProcessFunctions.LaunchProcess(processName, args, hiddenProcess);

            if (!processName.Equals("explorer.exe"))
            {
                if ((pid > 0) && (!_pidList.Contains(pid)))
                {
                    _pidList.Add(pid);
                }
            }

            return pid;
        }

        /// <summary>
        /// Process names grouped for the close logic. KillRunningProcesses kills any running
        /// process whose name matches a CloseOnlyList entry, whether or not the panel launched it.
        /// </summary>
        private static class ProcessNames
        {
            public const string CMD = "cmd.exe";
            public const string CONTROL = "control.exe";
            public const string EXPLORER = "explorer.exe";
            public const string MMC = "mmc.exe";
            public const string NOTEPAD = "notepad.exe";
            public const string HAL = "halsvc-win32";
            public const string UpadateManager = "updatemgrd";

            /// <summary>
            /// Groups the shell, the HAL process and the update manager. KillProcessButtonClick
            /// builds its own one-item exclusion list rather than reading this one.
            /// </summary>
            public static readonly List<string> ExclusionList = new List<string>
            {
                ProcessNames.EXPLORER,
                ProcessNames.HAL,
                ProcessNames.UpadateManager
            };

            public static readonly List<string> CloseOnlyList = new List<string>
            {
                ProcessNames.CMD,
                ProcessNames.CONTROL,
                ProcessNames.MMC,
                ProcessNames.NOTEPAD
            };
        }

        /// <summary>
        /// Tears the session down in a fixed order. It closes the secure browser form, then kills
        /// every MSHALTESTER process (name matched ignoring case). Next it hides the close-kiosk
        /// overlay, stops the timer and activates the default resource bundle. Last, it kills
        /// tracked and listed processes. A failure in the overlay, timer or bundle step is logged,
        /// and KillRunningProcesses still runs. This is reached from the start-kiosk button, the
        /// close button and the ten-minute timeout.
        /// </summary>
        private void CloseControlPanel()
        {
            // OpenForms looks forms up by Name. Only the first match is closed here, unlike the
            // loop in StartFieldMaintenanceButtonClick.
            System.Windows.Forms.Form form = System.Windows.Forms.Application.OpenForms["SecureBrowser"];

            if (form != null)
            {
                form.Close();
            }

            Dictionary<int, ProcessDetails> processes = ProcessFunctions.GetRunningProcesses();
            List<int> kiosk_engine_pids = processes
                .Where(x => 0 == string.Compare(x.Value.Name, "MSHALTESTER", true))
                .Select(x => x.Value.Pid).ToList();

            if (kiosk_engine_pids != null && kiosk_engine_pids.Any())
            {
                ProcessFunctions.KillProcesses(kiosk_engine_pids);
            }

            try
            {
                CloseKiosk.Visibility = Visibility.Collapsed;
                var bundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
                // Stopping the timer ends the ten-minute check, so UpdateTime cannot call
                // CloseControlPanel again after this.
                _idleTimer?.Stop();
                bundleService.ActivateDefaultBundle();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Unexpected exception closing Control Panel window. ", ex.Message);
            }

            KillRunningProcesses();
        }

        /// <summary>
        /// Builds the kill list and hands it to KillProcesses, closing explorer windows first. A
        /// running process is added when its name equals, ignoring case, a CloseOnlyList entry
        /// passed through RemoveString(".exe"). A rundll32 process is added only if its id is not
        /// in the startup snapshot. Example: a notepad opened by hand and a rundll32 started after
        /// construction are both killed, while a rundll32 already running at construction is left
        /// alone.
        /// </summary>
        private void KillRunningProcesses()
        {
            ProcessFunctions.CloseExploreWindows();

            // This is the same list object as _pidList, not a copy, so the ids added below remain
            // in the static list after the kill.
            var pidList = _pidList;

            foreach (KeyValuePair<int, ProcessDetails> processItem in ProcessFunctions.GetRunningProcesses())
            {
                if (ProcessNames.CloseOnlyList.Any(x => String.Compare(processItem.Value.Name, x.RemoveString(".exe"), true) == 0) ||
                    (String.Compare(processItem.Value.Name, "rundll32", true) == 0 && !_priorExistingProcesses.ContainsKey(processItem.Key)))
                {
                    LogHelper.Instance.Log($"Killing {processItem.Value.Name}");
                    pidList.Add(processItem.Key);
                }
            }
            if (pidList != null && pidList.Any())
            {
                ProcessFunctions.KillProcesses(pidList);
            }
        }

        /// <summary>
        /// Fills the header labels once. A null kiosk id prints as an empty label, because
        /// Nullable&lt;long&gt;.ToString returns an empty string when no value is set. The date
        /// uses the machine culture's short pattern, while the time uses the Croatian long pattern
        /// in _fmt.
        /// </summary>
        private void SetInfoLabel()
        {
            long? kiosk_id = ProcessFunctions.kioskId;
            lblKioskId.Content = kiosk_id.ToString();

            lblDate.Content = DateTime.Today.ToShortDateString();

            // Setting the time zone
            string dt = System.TimeZone.CurrentTimeZone.IsDaylightSavingTime(System.DateTime.Now) ? System.TimeZone.CurrentTimeZone.DaylightName : System.TimeZone.CurrentTimeZone.StandardName;
            // The zone name depends on daylight saving at this moment: the daylight name in
            // summer, the standard name otherwise. The label is set only here, so the timer never
            // updates it.
            dt = GetTzAbbreviation(dt);
            lblTimeZone.Content = dt;

            lblTime.Content = DateTime.Now.ToString("T", _fmt);
        }

        /// <summary>
        /// Timer tick. More than ten minutes after timeOfCPStart, the panel closes unless an
        /// MSHALTESTER process is running; in that case the window restarts from now. Example:
        /// opened at 09:00, a tick at 09:10:01 sees about 10.02 minutes. With no tester it calls
        /// CloseControlPanel; with the tester it moves the start to 09:10:01 and checks again after
        /// 09:20:01. The test is strictly greater than ten.
        /// </summary>
        private void UpdateTime()
        {
            DateTime now = DateTime.Now;
            // If it has been 10 minutes since Control Panel has opened and MsHalTester isn't running close CP
            if (now.Subtract(ProcessFunctions.timeOfCPStart).TotalMinutes > 10)
            {
                // If MsHalTester is running, don't kill, but reset time
                if (!ProcessFunctions.GetRunningProcesses().Any(x => 0 == string.Compare(x.Value.Name, "MSHALTESTER", true)))
                {
                    // CloseControlPanel stops the timer, so this branch runs at most once per
                    // timer run.
                    CloseControlPanel();
                }
                else
                {
                    ProcessFunctions.timeOfCPStart = DateTime.Now;
                }
            }

            lblTime.Content = DateTime.Now.ToString("T", _fmt);
        }

        /// <summary>
        /// Loads the flag from the Field Maintenance group. bool.TryParse ignores case and leaves
        /// false when the value is missing or not a boolean, so an unset store reads as off. The
        /// button then names the opposite action. Replace swaps every occurrence, so the label must
        /// contain "On" or "Off" only where it should change.
        /// </summary>
        private void GetMaintenanceMode()
        {
            var setting_store = ServiceLocator.Instance.GetService<IMachineSettingsStore>();

            const string group = "Field Maintenance";
            const string section = "MaintenanceMode";
            bool maint;

            bool.TryParse(setting_store.GetValue<string>(group, section), out maint);
            var btn_txt = toggle_maintenance_mode_button.Content.ToString();

            _maintenancemodestate = maint;

            if (_maintenancemodestate)
            {
                btn_txt = btn_txt.Replace("On", "Off");
            }
            else
            {
                btn_txt = btn_txt.Replace("Off", "On");
            }

            toggle_maintenance_mode_button.Content = btn_txt;
        }

        /// <summary>
        /// Writes the cached flag as lowercase "true" or "false", the form GetMaintenanceMode reads
        /// back, then swaps the button text the same way. Callers must flip _maintenancemodestate
        /// before calling.
        /// </summary>
        private void SetMaintenanceMode()
        {
            var setting_store = ServiceLocator.Instance.GetService<IMachineSettingsStore>();

            const string group = "Field Maintenance";
            const string section = "MaintenanceMode";
            var maint = _maintenancemodestate;

            setting_store.SetValue(group, section, maint.ToString().ToLower());
            var btn_txt = toggle_maintenance_mode_button.Content.ToString();

            if (maint)
            {
                btn_txt = btn_txt.Replace("On", "Off");
            }
            else
            {
                btn_txt = btn_txt.Replace("Off", "On");
            }

            toggle_maintenance_mode_button.Content = btn_txt;

        }

        /// <summary>
        /// Reads Store/OutOfOrder, defaulting to "false", and compares exactly with "true", so a
        /// stored "True" counts as off. When on, the button offers "Off" and the out-of-order
        /// message is shown.
        /// </summary>
        private void SetOutOfOrderMode()
        {
            const string group = "Store";
            const string section = "OutOfOrder";

            var btn_txt = toggle_out_of_order_button.Content.ToString();

            if (ProcessFunctions.GetMachineSettingValue(group, section, "false") == "true")
            {
                toggle_out_of_order_button.Content = btn_txt.Replace("On", "Off");
                out_of_order_message.Visibility = Visibility.Visible;
            }
            else
            {
                toggle_out_of_order_button.Content = btn_txt.Replace("Off", "On");
                out_of_order_message.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Flips Store/OutOfOrder based on the stored value, not the button text, and tells the
        /// hardware layer the new state. Turning it on first queues a MinutesInMaintenance
        /// statistic of "0". SetOutOfOrderMode then re-reads the store, so the UI shows what was
        /// actually written.
        /// </summary>
        private void ToggleOutOforder()
        {
            const string group = "Store";
            const string section = "OutOfOrder";

            if (ProcessFunctions.GetMachineSettingValue(group, section, "false") == "true")
            {
                ProcessFunctions.SetMachineSettingValue(group, section, "false");
                ProcessFunctions.HardwareNotifyMaintModeState(false);
            }
            else
            {
                ProcessFunctions.EnqueueStatistic("MinutesInMaintenance", "0"); // Reset this value
                ProcessFunctions.SetMachineSettingValue(group, section, "true");
                ProcessFunctions.HardwareNotifyMaintModeState(true);
            }

            SetOutOfOrderMode();
        }

        /// <summary>
        /// The gray foreground marks the disabled state. UpdateHalServiceStatus changes only
        /// IsEnabled, so the color can differ from the enabled state it sets.
        /// </summary>
        private void EnableCloseKioskButton(bool enable)
        {
            if (enable)
            {
                close_kiosk_button.Foreground = Brushes.White;
                close_kiosk_button.IsEnabled = true;
            }
            else
            {
                close_kiosk_button.Foreground = Brushes.Gray;
                close_kiosk_button.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enables Close Kiosk only while a process named exactly halsvc-win32 is running. The ==
        /// comparison is case-sensitive, unlike the name checks in the close path.
        /// </summary>
        private void UpdateCloseKioskStatus()
        {
            Dictionary<int, ProcessDetails> processes = ProcessFunctions.GetRunningProcesses();
            bool halRunning = processes.Any(rp => (rp.Value.Name == ProcessNames.HAL));

            EnableCloseKioskButton(halRunning);
        }

        /// <summary>
        /// Any status other than the three known strings leaves the button text unchanged.
        /// </summary>
        private void UpdateTouchScreenStatus()
        {
            string status = ProcessFunctions.TouchScreenStatus();
            if (status == "Enabled")
            {
                toggle_touch_screen_button.Content = "Turn Off\nTouchscreen";
            }
            else if (status == "Disabled")
            {
                toggle_touch_screen_button.Content = "Turn On\nTouchscreen";
            }
            else if (status == "Unavailable")
            {
                toggle_touch_screen_button.Content = "Touchscreen\nUnavailable";
            }
        }

        /// <summary>
        /// Maps the service status to the toggle and close-kiosk buttons, and also serves as the
        /// hal_status_timer callback. A settled Running or Stopped state stops and removes that
        /// timer, ending the polling. StartPending or StopPending keeps the timer running with both
        /// buttons disabled. Any other string disables both buttons and leaves the timer alone.
        /// </summary>
        private void UpdateHalServiceStatus()
        {
            const string serviceName = "halsvc$default";
            var status = ProcessFunctions.GetServiceStatus(serviceName);

            if (status == "Running")
            {
                ProcessFunctions.StopTimer("hal_status_timer");
                ProcessFunctions.RemoveTimer("hal_status_timer");
                toggle_hal_service_button.Content = "Stop HAL\nService";
                toggle_hal_service_button.IsEnabled = true;
                close_kiosk_button.IsEnabled = true;
            }
            else if (status == "Stopped")
            {
                ProcessFunctions.StopTimer("hal_status_timer");
                ProcessFunctions.RemoveTimer("hal_status_timer");
                toggle_hal_service_button.Content = "Start HAL\nService";
                toggle_hal_service_button.IsEnabled = true;
                close_kiosk_button.IsEnabled = false;
            }
            else if (status == "StartPending")
            {
                toggle_hal_service_button.Content = "Starting HAL\nService";
                toggle_hal_service_button.IsEnabled = false;
                close_kiosk_button.IsEnabled = false;
            }
            else if (status == "StopPending")
            {
                toggle_hal_service_button.Content = "Stopping HAL\nService";
                toggle_hal_service_button.IsEnabled = false;
                close_kiosk_button.IsEnabled = false;
            }
            else
            {
                toggle_hal_service_button.IsEnabled = false;
                close_kiosk_button.IsEnabled = false;
            }
        }

        /// <summary>
        /// Collapsing first keeps the driver button hidden when the path is empty or the file is
        /// missing; it becomes visible only when both checks pass.
        /// </summary>
        private void UpdateEloPcapStatus()
        {
            elo_pcap_control_button.Visibility = Visibility.Collapsed;
            var driver_file_path = ProcessFunctions.TouchScreenDriver();
            if (!string.IsNullOrEmpty(driver_file_path) && ProcessFunctions.DoesFileExist(driver_file_path))
            {
                elo_pcap_control_button.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Store/WatchDogEnabled defaults to "true", so a missing setting shows the watchdog as on.
        /// bool.TryParse accepts "True" and "true", which covers the values
        /// WatchDogToggleButtonClick writes. Any other value reads as off.
        /// </summary>
        private void UpdateWatchDogStatus()
        {
            var btn_txt = watch_dog_toggle_button.Content.ToString();

            bool watchDogEnabled;
            bool.TryParse(ProcessFunctions.GetMachineSettingValue("Store", 
                "WatchDogEnabled", "true"), out watchDogEnabled);

            if (watchDogEnabled)
            {
                watch_dog_toggle_button.Content = btn_txt.Replace("On", "Off");
            }
            else
            {
                watch_dog_toggle_button.Content = btn_txt.Replace("Off", "On");
            }
        }

        /// <summary>
        /// Builds an abbreviation from the first letter of each space-separated word, keeping any
        /// word that starts with '(' whole. Example: "Pacific Standard Time (Mexico)" gives P, S,
        /// T, then "(Mexico)", producing "PST(Mexico)".
        /// </summary>
        private string GetTzAbbreviation(string timeZoneName)
        {
            string outputString = string.Empty;

            foreach (var sub in timeZoneName.Split(' '))
            {
                if (sub[0] != '(')
                {
                    outputString += sub[0];
                }
                else
                {
                    outputString += sub;
                }
            }

            return outputString;
        }

        /// <summary>
        /// A null list is skipped, and each error is logged by its description only.
        /// </summary>
        private void LogErrorsFromList(ErrorList errors)
        {
            if (null != errors)
                foreach (Error error in errors)
                    LogHelper.Instance.Log(error.Description);
        }

        #region Event Handlers
        /// <summary>
        /// The audit event is sent before the prompt, so a declined reboot is still recorded. Only
        /// Yes restarts: shutdown -r -t 0 restarts immediately. The call goes straight to
        /// ProcessFunctions, so its id is not tracked.
        /// </summary>
        private void RebootButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("reboot");
            try
            {
                MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure you want to reboot the kiosk?", "Brarito Control Panel", MessageBoxButton.YesNo, MessageBoxImage.Question);
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        ProcessFunctions.LaunchProcess("shutdown.exe", "-r -t 0", false);
                        break;
                }
            }
            catch (Exception ex)
            {   // just log the error
                LogHelper.Instance.Log("Unexpected exception in Control Panel, Reboot Kiosk Button click. ", ex);
            }
        }

        private void OpenCdriveButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("open_c_drive");

            // This is to avoid it holding virtual focus after closing an explorer window
            open_c_drive_button.Focus();

            // explorer.exe ids are never recorded by LaunchProcess; this window is closed through
            // CloseExploreWindows on exit.
            LaunchProcess("explorer.exe", "C:\\", false);
        }

        private void OpenCommandPromptButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("command_prompt");
            // /K keeps the console open after the cd. The cmd id is tracked, and cmd is also on
            // the close-only list, so it is killed on exit either way.
            LaunchProcess("cmd.exe", "/K cd c:\\program files", false);
        }

        private void BraritoFolderButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("brarito_directory");
            LaunchProcess("explorer.exe", "C:\\Program Files\\Brarito", false);
        }

        private void NotepadButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("notepad");
            // notepad is on the close-only list, so any notepad running at exit is killed,
            // including copies not started here.
            LaunchProcess("notepad.exe", null, false);
        }

        private void OpenHalServiceLogsButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("open_hal_service_logs");
            LaunchProcess("explorer.exe", "C:\\Program Files\\Brarito\\KioskLogs", false);
        }

        private void ComputerManagementButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("computer_management");
            // The snap-in path is built from the system directory rather than a fixed drive
            // letter.
            string sys_dir = Environment.SystemDirectory;
            // Launch the Computer Management console
            LaunchProcess(ProcessNames.MMC, sys_dir + "\\compmgmt.msc", false);
        }

        private void DeviceManagementButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("device_manager");
            string sys_dir = Environment.SystemDirectory;
            // Launch the Device Manager snap-in in a MMC
            LaunchProcess(ProcessNames.MMC, sys_dir + "\\devmgmt.msc", false);
        }

        private void KioskEngineLogsFolderButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("kiosk_engine_logs_folder");
            LaunchProcess("explorer.exe", "C:\\Program Files\\Brarito\\REDS\\Kiosk Engine\\logs", false);
        }

        private void DateTimeButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("date_time");
            // control.exe is on the close-only list, so it is also found by name at exit.
            LaunchProcess(ProcessNames.CONTROL, "timedate.cpl", false);
        }

        private void ControlPanelButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("control_panel");
            LaunchProcess(ProcessNames.CONTROL, "", false);
        }

        /// <summary>
        /// Wired to the configure overlay's buttons so focus returns to the button that opened it.
        /// </summary>
        public void SetConfigureButtonFocus(object sender, RoutedEventArgs e)
        {
            configure_kiosk_button.Focus();
        }

        /// <summary>
        /// Shows the configure overlay, reset to its starting state, and hooks its cancel and close
        /// buttons so focus returns here afterwards.
        /// </summary>
        private void ConfigureKioskButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("configure_kiosk");

            try
            {
                ConfigureKiosk.Visibility = Visibility.Visible;
                ConfigureKiosk.ResetConfigureKiosk();

                ConfigureKiosk.cancel_button.Click += SetConfigureButtonFocus;
                ConfigureKiosk.close_button.Click += SetConfigureButtonFocus;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Unexpected Error starting Configure Kiosk module. ", ex.Message);
                var mb = System.Windows.MessageBox.Show("Unexpected Error starting Configure Kiosk module. " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Wired to the close-kiosk overlay's No button so focus returns to the button that opened
        /// it.
        /// </summary>
        public void SetCloseButtonFocus(object sender, RoutedEventArgs e)
        {
            close_kiosk_button.Focus();
        }

        /// <summary>
        /// Shows the close-kiosk confirmation overlay. CloseControlPanel collapses it again on
        /// exit.
        /// </summary>
        private void CloseKioskButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("close_kiosk");

            try
            {
                CloseKiosk.Visibility = Visibility.Visible;
                CloseKiosk.button_no.Click += SetCloseButtonFocus;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Unexpected Error starting Close Kiosk module. ", ex.Message);
                var mb = System.Windows.MessageBox.Show("Unexpected Error starting Close Kiosk module. " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Suspends all jobs when turning maintenance on and resumes suspended jobs when turning it
        /// off. If the hardware service is missing, the method returns with the flag unchanged. Job
        /// errors are only logged and shown; the flag still flips and is saved. The error count is
        /// read directly, so both hardware calls must return a list.
        /// </summary>
        private void ToggleMaintenanceModeButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("toggle_maintenance_mode");

            IHardwareService hardwareService = ServiceLocator.Instance.GetService<IHardwareService>();
            if (null == hardwareService)
            {
                LogHelper.Instance.Log("Unexpected Error toggling maintenance mode. Unable to instantiate Hardware Service!");
                var mb = System.Windows.MessageBox.Show("Error toggling maintenance mode. Unable to instantiate Hardware Service!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (false == _maintenancemodestate)
            {
                ErrorList errorList = hardwareService.SuspendAllJobsForMaintenance();
                if (errorList.Count > 0)
                {
                    LogErrorsFromList(errorList);
                    var mb = System.Windows.MessageBox.Show("Error turning on maintenance mode, Suspending jobs, Please check the log file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                ErrorList errorList = hardwareService.ResumeAllMaintenanceSuspendedJobs();
                if (errorList.Count > 0)
                {
                    LogErrorsFromList(errorList);
                    var mb = System.Windows.MessageBox.Show("Error resuming maintenance mode, Resuming jobs, Please check the log file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            

            // The flip must happen before SetMaintenanceMode, which persists the cached value.
            _maintenancemodestate = !_maintenancemodestate;

            SetMaintenanceMode();
        }

        /// <summary>
        /// Same teardown as the close button; only the audit name differs.
        /// </summary>
        private void StartKioskButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("start_kiosk");
            CloseControlPanel();
        }

        /// <summary>
        /// Finds the video folder one level above the path GetServicePath reports for
        /// HalSvc$Default, resolved through GetFullPath. A missing service path or an empty result
        /// is logged and shown; other exceptions are only logged.
        /// </summary>
        private void CameraFolderButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("open_camera_directory");

            try
            {
                var halServicePath = ProcessFunctions.GetServicePath("HalSvc$Default");
                if (halServicePath != null)
                {
                    string videoPath = ProcessFunctions.GetFullPath(halServicePath + @"\..\video");
                    if (!String.IsNullOrEmpty(videoPath))
                    {
                        LaunchProcess("explorer.exe", videoPath.ToString(), false);
                    }
                    else
                    {
                        LogHelper.Instance.Log("Unexpected error: Could not find path to video directory: " + halServicePath);
                        var mb = System.Windows.MessageBox.Show("Could not build path to video directory.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    LogHelper.Instance.Log("Unexpected error: Unable to locate HAL install path.");
                    var mb = System.Windows.MessageBox.Show("Unable to locate HAL install path.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Unexpected error In Control Panel, Camera Folder Button Click: " + ex.Message);
            }
        }

        /// <summary>
        /// Passes the approved_urls table to the browser, along with SendAudit as its audit
        /// callback.
        /// </summary>
        private void StartSecureBrowserButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("secure_browser");
            try
            {
                Dictionary<string, object> values = ProcessFunctions.GetTable("approved_urls");
                ProcessFunctions.LaunchSecureBrowser(values, ProcessFunctions.SendAudit);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Unexpected Error  starting Secure Browser. ", ex.Message);
                var mb = System.Windows.MessageBox.Show("Unexpected error starting Secure Browser:" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens the configuration path returned by the helper in notepad, tracking its id. An
        /// empty path is logged and reported instead.
        /// </summary>
        private void OpenKaseyaConfigButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("open_kaseya_config");
            string kaseyaFolder = KaseyaMethods.GetKaseyaIniDPath();

            if (!String.IsNullOrEmpty(kaseyaFolder))
            {
                LaunchProcess("notepad.exe", kaseyaFolder, false);
            }
            else
            {
                LogHelper.Instance.Log("Unexpected Error:  Unable to locate Kaseya directory.");
                var mb = System.Windows.MessageBox.Show("Unable to locate Kaseya directory. Please also check the log file for errors.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Uses the in-app Display overlay when IsWindows10 is true, and the desk.cpl applet
        /// otherwise.
        /// </summary>
        private void DisplayButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("display");
            if (IsWindows10())
            {
                ShowWindows10Display();
            }
            else 
            {
                ShowWindows7Display();
            }
        }

        /// <summary>
        /// Same teardown as the start-kiosk button, audited as a logout.
        /// </summary>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("logout");
            CloseControlPanel();
        }

        private void NetworkButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("network");
            LaunchProcess(ProcessNames.CONTROL, "ncpa.cpl", false);
        }

        private void AddRemoveProgramsButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("add_remove_programs");
            LaunchProcess(ProcessNames.CONTROL, "appwiz.cpl", false);
        }

        private void EventViewerButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("event_viewer");
            string sys_dir = Environment.SystemDirectory;
            LaunchProcess(ProcessNames.MMC, sys_dir + "\\eventvwr.msc", false);
        }

        /// <summary>
        /// Opens the task view with only the HAL process name excluded, and passes KillProcesses as
        /// the kill callback.
        /// </summary>
        private void KillProcessButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("kill_process");
            List<string> exclusionList = new List<string>();
            exclusionList.Add(ProcessNames.HAL);
            KillHandler h = ProcessFunctions.KillProcesses;
            ProcessFunctions.ShowTaskManager(exclusionList, h);
        }

        private void ToggleOutOfOrderButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("toggle_out_of_order");
            ToggleOutOforder();
        }

        /// <summary>
        /// Launches the driver file with its file name as the process name and its full path as the
        /// argument. The call goes straight to ProcessFunctions, so the id is not tracked.
        /// </summary>
        private void EloPcapControlButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("elo_pcap");
            string driver_file_path = ProcessFunctions.TouchScreenDriver();
            if (!string.IsNullOrEmpty(driver_file_path))
            {
                string driver_name = ProcessFunctions.GetFileName(driver_file_path);
                ProcessFunctions.LaunchProcess(driver_name, driver_file_path, false);
            }
        }

        /// <summary>
        /// Reads the setting with a case-insensitive compare against "true", flips it, and writes
        /// bool.ToString(), which is "True" or "False". UpdateWatchDogStatus then re-reads the
        /// store. Example: stored "true" reads as true, "False" is written, and the button then
        /// offers "On".
        /// </summary>
        private void WatchDogToggleButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("toggle_watch_dog");
            try
            {
                bool watchDogEnabled = ProcessFunctions.GetMachineSettingValue("Store",
                                "WatchDogEnabled", "true").ToUpper() == "true".ToUpper();
                watchDogEnabled = !watchDogEnabled;
                ProcessFunctions.SetMachineSettingValue("Store",
                                "WatchDogEnabled", watchDogEnabled.ToString());
                UpdateWatchDogStatus();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Control Panel, Toggle WatchDog  button click has unexpected exception.", ex);
                var mb = System.Windows.MessageBox.Show("Unexpected exception on Watch Dog Toggle. " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Hands the kiosk to the field maintenance application. It closes every secure browser
        /// form, stops the timer so the ten-minute close cannot fire, activates the bundle, then
        /// kills tracked and listed processes. Unlike CloseControlPanel, it does not kill
        /// MSHALTESTER or activate the default bundle.
        /// </summary>
        private void StartFieldMaintenanceButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("start_field_maintanence_application");

            // kill SecureBrowser if it's running
            System.Windows.Forms.Form form = System.Windows.Forms.Application.OpenForms["SecureBrowser"];
            // OpenForms is queried again after each close because the lookup returns one form at a
            // time; the loop ends when none is left.
            while (form != null)
            {
                form.Close();
                form = System.Windows.Forms.Application.OpenForms["SecureBrowser"];
            }

            // stop update timer, finish launching field maintenance, and kill OS shell.
            _idleTimer?.Stop();
            try
            {
                var bundle_service = ServiceLocator.Instance.GetService<IResourceBundleService>();
                bundle_service.Activate("Field Maintenance Application", "*");
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Control Panel, Start Field Maintenance button click has unexpected exception.", ex);
                var mb = System.Windows.MessageBox.Show("Unexpected exception starting Field Maintenance. " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

             // Runs even if activation threw, so the launched tools close either way.
             KillRunningProcesses();
        }

        /// <summary>
        /// Stops the service when it is Running and starts it when it is Stopped, setting Close
        /// Kiosk to match before the status actually changes. Any other status changes nothing. In
        /// every case a hal_status_timer is created and started, and UpdateHalServiceStatus then
        /// polls until the status settles and removes the timer.
        /// </summary>
        private void ToggleHalServiceButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("toggle_hal_service");
            try
            {
                string halStatus = ProcessFunctions.GetServiceStatus("halsvc$default");
                if (halStatus == "Running")
                {
                    ProcessFunctions.StopService("halsvc$default");
                    EnableCloseKioskButton(false);
                }
                else if (halStatus == "Stopped")
                {
                    ProcessFunctions.StartService("halsvc$default");
                    EnableCloseKioskButton(true);
                }

                var timerProc = new ProcessFunctions.TimerFiredHandler(this.UpdateHalServiceStatus);
                // The fixed name lets UpdateHalServiceStatus stop and remove this timer by name.
                ProcessFunctions.CreateTimer("hal_status_timer", 100, 100, timerProc);
                ProcessFunctions.StartTimer("hal_status_timer");
            }
            catch (Exception ex)
            {
                var mb = System.Windows.MessageBox.Show("Unexpected exception on HAL Service Toggle. " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Launches the tester from a fixed folder in secure mode with the logged-in user. Its id
        /// is not tracked, but UpdateTime and CloseControlPanel find it by the MSHALTESTER name.
        /// </summary>
        private void MsHalTesterButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("ms_hal_tester");
            string exeFolder = @"C:\Program Files\Brarito\MS HAL Tester\bin";
            if (!ProcessFunctions.DoesDirectoryExist(exeFolder))
            {
                LogHelper.Instance.Log("Unexpected error: Could not find MS HAL Tester directory!");
                var mb = System.Windows.MessageBox.Show("Could not find MSHALTester directory.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var exePath = ProcessFunctions.CombinePaths(exeFolder, "mshaltester.exe");
            var host_service = ServiceLocator.Instance.GetService<IControlPanelService>();
            // Double quotes are stripped so the name stays inside the quoted --username value. If
            // the service is missing, the chain yields null, which interpolates as an empty name.
            var user = host_service?.LoggedInUser.CheckNotAvailable()?.Replace("\"", string.Empty);
            ProcessFunctions.LaunchProcess(exePath, $"--secure --username:\"{user}\"", false);
        }

        /// <summary>
        /// The button text is re-read from the driver status after the toggle rather than flipped
        /// locally.
        /// </summary>
        private void ToggleTouchScreenButtonClick(object sender, RoutedEventArgs e)
        {
            ProcessFunctions.PerformActivityLogAndSendAuditEvent("toggle_touch_screen");
            try
            {
                ProcessFunctions.ToggleTouchScreen();
                UpdateTouchScreenStatus();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Unexpected exception on Touch Screen Toggle. " + ex.Message);
                var mb = System.Windows.MessageBox.Show("Unexpected exception on Touch Screen Toggle. " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reads CurrentMajorVersionNumber under HKLM. A missing key or value leaves the result
        /// false, which sends DisplayButtonClick to desk.cpl.
        /// </summary>
        private bool IsWindows10()
        {
            bool isWindows10 = false;
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            if (rk != null)
            {
                //Currently the installed registry version for Windows 10 for CurrentMajorVersionNumber is 10.
                var currentMajorVersionNumber = rk.GetValue("CurrentMajorVersionNumber");
                if (currentMajorVersionNumber != null)
                {
                    isWindows10 = (Convert.ToInt32(currentMajorVersionNumber) == 10);
                }

                rk.Close();
            }
              
            return isWindows10;
        }

        private void ShowWindows7Display()
        {
            LaunchProcess("control.exe", "desk.cpl", false);
        }

        /// <summary>
        /// Only makes the Display overlay visible; a failure is logged and shown.
        /// </summary>
        private void ShowWindows10Display()
        {
            try
            {
                Display.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Unexpected Error starting Display Settings view. ", ex.Message);
                var mb = System.Windows.MessageBox.Show("Unexpected Error starting Display Settings view. " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}
