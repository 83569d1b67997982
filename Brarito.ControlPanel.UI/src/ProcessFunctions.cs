using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceProcess;
using System.Xml;
using Microsoft.Win32;
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.IDE;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Health;
using ErrorList = Brarito.KioskEngine.ComponentModel.ErrorList;

namespace Brarito.ControlPanel.UI
{
   /// <summary>
   /// Functions for direct IO like accessing files, command lines, and
   /// messaging other applications/services.
   /// </summary>
   internal static class ProcessFunctions
   {
      private const string User32Dll = "user32.dll";
      private delegate bool EnumWindowsDelegate( IntPtr hwnd, IntPtr lParam );

      [DllImport( User32Dll )]
      private static extern bool EnumWindows( EnumWindowsDelegate lpEnumFunc, IntPtr lParam );

      [DllImport( User32Dll )]
      private static extern uint RealGetWindowClass( IntPtr hwnd, System.Text.StringBuilder pszType, uint cchType );

      [DllImport( User32Dll )]
      private static extern IntPtr GetWindowThreadProcessId( IntPtr hWnd, out IntPtr lpdwProcessId );

      private const uint WM_CLOSE = 0x0010;
      [DllImport( User32Dll )]
      private static extern IntPtr SendMessage( IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam );

      /// <summary>
      /// Launch the specified process (adding a .exe if necessary)
      /// either with the current user or as an administrator.
      /// </summary>
      /// <param name="processName">Path to the command to run.</param>
      /// <param name="args">Arguments for the preceding command.</param>
      /// <param name="hiddenProcess"></param>
      /// <returns>PID for the application or -1 if the app failed to launch.</returns>
      internal static int LaunchProcess( string processName, string args, bool hiddenProcess )
      {
         string defaultAdmin = "kioskadmin";
         try
         {
            var principal = new WindowsPrincipal( currentUser );
            bool isAdmin = principal.IsInRole( WindowsBuiltInRole.Administrator );

            // An administrator already has the needed rights, so the process starts under the
            // current token.
            if( isAdmin )
            {
               LogHelper.Instance.Log( "Launch {0} {1} as user", processName, args );
               return LaunchProcessInner( processName, args, null, false, hiddenProcess );
            }

            //Retrieve the account we will use to launch. 
            var admins = GetAllAdministrators();
            // GetAllAdministrators returns an empty list when the directory lookup fails, so
            // failure also ends up here.
            if( admins.Count() < 1 )
            {
               LogHelper.Instance.Log( "No Admin Accounts Dectected - Launching with reduced privileges." );
               return LaunchProcessInner( processName, args, null, false, hiddenProcess );
            }

            // The name match ignores case. Only this account gets the stored password. The other
            // branches pass useAdminPassword false, and LaunchProcessInner reads userName only
            // when that flag is true.
            if( admins.Find( x => x.ToLower() == defaultAdmin ) != null )
            {
               LogHelper.Instance.Log( "Launch {0} {1} as {2}", processName, args, defaultAdmin );
               return LaunchProcessInner( processName, args, defaultAdmin, true, hiddenProcess );
            }

            LogHelper.Instance.Log( "Launch {0} {1} as {2}", processName, args, admins[ 0 ] );
            return LaunchProcessInner( processName, args, admins[ 0 ], false, hiddenProcess );
         }
         catch( Exception ex )
         {
            LogHelper.Instance.Log( "Error in Kernel Function LaunchProcess.", ex );
         }

         return -1;
      }

      /// <summary>
      /// Start the specified process and wait until it exits.
      /// </summary>
      /// <param name="process">Process to start.</param>
      /// <param name="arguments">Arguments for the process.</param>
      /// <param name="timeout">Time to wait for the process to complete in milliseconds.</param>
      /// <returns>The exit code of the process (-1 if timeout).</returns>
      internal static int StartProcessWaitForExit( string process, string arguments, int timeout )
      {
         try
         {
            var startInfo = new ProcessStartInfo
            {
               FileName = process,
               Arguments = arguments,
               WindowStyle = ProcessWindowStyle.Hidden,
               CreateNoWindow = true
            };

            var p = new Process { StartInfo = startInfo };
            LogHelper.Instance.Log( "Launching {0}, args={1}, timeout={2}.", process, arguments, timeout );
            p.Start();
            // WaitForExit(timeout) returns once the timeout passes, even if the process is still
            // running. In that case the process is left running and -1 is returned.
            p.WaitForExit( timeout );
            if( p.HasExited )
            {
               LogHelper.Instance.Log( "Launched successfully, ExitCode={0}.", p.ExitCode );
               return p.ExitCode;

            }
            LogHelper.Instance.Log( "HasExited=false, possible timeout." );
         }
         catch( Exception ex )
         {
            LogHelper.Instance.Log( "An unhandled exception was raised in ProcessFunctions.StartProcessWaitForExit.", ex.Message );
         }

         return -1;
      }

      /// <summary>
      /// Attempt to terminate the specified process.
      /// </summary>
      /// <param name="processIds">The PIDs to be terminated.</param>
      /// <returns>True if the process is successfully killed.</returns>
      internal static bool KillProcesses( List<int> processIds )
      {
         LogHelper.Instance.Log( string.Format( "Killing {0} processes.", processIds?.Count() ?? 0 ) );
         foreach( int pid in processIds )
         {
            try
            {
               // A PID that has already exited lands in the catch below and is still counted as
               // killed.
               KillProcessById( pid );
            }
            catch( Exception ex )
            {
               // If the process isn't currently running, we probably just finished an unload pass.  Go ahead and return
               // because we've still successfully killed the process.
               if( !ex.Message.Contains( "is not running" ) )
               {
                  LogHelper.Instance.Log( "Error in KillProcesses Function KillProcessId.", ex );
                  // Stops at the first real failure, so the remaining PIDs in the list are not
                  // attempted.
                  return false;
               }
            }
         }

         return true;
      }

      /// <summary>
      /// Get a collection of all processes known by the OS.
      /// </summary>
      /// <returns>A dictionary (PID vs process name).</returns>
      internal static Dictionary<int, string> GetRunningProcessIds()
      {
         var returnList = new Dictionary<int, string>();

         foreach( Process proc in Process.GetProcesses() )
         {
            // Process ids are unique within one snapshot, so Add does not collide here.
            returnList.Add( proc.Id, proc.ProcessName );
         }

         return returnList;
      }

      internal static Dictionary<int, ProcessDetails> GetRunningProcesses()
      {
         var returnList = new Dictionary<int, ProcessDetails>();
         ProcessDetails processDetails = new ProcessDetails();
         foreach( Process proc in Process.GetProcesses() )
         {
            processDetails.Name = proc.ProcessName;
            // Bytes are divided by 1000, not 1024. For example, 2,048,000 bytes shows as "2,048K".
            // The "#,###" format prints nothing for zero, so zero shows as just "K".
            processDetails.Memory = string.Format( "{0:#,###}K", proc.WorkingSet64 / 1000 );
            processDetails.WindowTitle = "";
            processDetails.StartTime = "";
            processDetails.Pid = proc.Id;

            returnList.Add( proc.Id, processDetails );
         }

         return returnList;
      }

      internal struct Item
      {
         /// <summary>
         /// The item's barcode.
         /// </summary>
         public string barcode;
         /// <summary>
         /// The deck the item lives on.
         /// </summary>
         public int deck;
         /// <summary>
         /// The "slot" the item appears in.
         /// </summary>
         public int slot;
         /// <summary>
         /// The item's status.
         /// </summary>
         public string status;

         public Item( string p1, int p2, int p3, string p4 ) : this()
         {
            barcode = p1;
            deck = p2;
            slot = p3;
            status = p4;
         }
      }

      internal static int kioskItemsCount = 0;

      /// <summary>
      /// Show a list of currently running tasks.
      /// </summary>
      /// <param name="processNamesToIgnore">A collection of process names that should be ignored.</param>
      internal static void ShowTaskManager( List<string> processNamesToIgnore, KillHandler killHandler )
      {
         string KilledProcesses = "The following processes were killed: ";
         var taskManager = new TaskManagerForm();
         if( processNamesToIgnore != null )
         {
            taskManager.ProcessNamesToIgnore = processNamesToIgnore;
         }

         taskManager.Kill += ( sender, args ) =>
         {
            var processList = new Dictionary<int, ProcessDetails>();
            ProcessDetails processDetails = new ProcessDetails();
            foreach( Process process in taskManager.SelectedProcesses )
            {
               processDetails.Name = process.ProcessName;
               KilledProcesses = KilledProcesses + process.ProcessName + ", ";
               processDetails.Memory = string.Format( "{0:#,###}K", process.WorkingSet64 / 1000 );
               processDetails.WindowTitle = process.MainWindowTitle;
               processDetails.StartTime = process.StartTime.ToString();

               processList.Add( process.Id, processDetails );
            }

            List<int> processes = processList.Keys.ToList();
            // The audit event is sent and the list refreshed only when the handler reports
            // success. A null handler means nothing is audited.
            if( killHandler != null && killHandler( processes ) )
            {
               // The message lists every process name added to KilledProcesses so far.
               InnerSendAuditEvent( kioskId.ToString(), "CP_Process_Killed", ServiceLocator.Instance.GetService<IControlPanelService>()?.LoggedInUser.CheckNotAvailable(), "CP Bundle", KilledProcesses );
               taskManager.RefreshList();
            }
         };

         taskManager.Show();
      }

      /// <summary>
      /// Get the path for a Windows installed which has been installed as a service.
      /// </summary>
      /// <param name="serviceName">The (display) name of the service.</param>
      /// <returns>The path as string or NULL if the service is not found.</returns>
      internal static object GetServicePath( string serviceName )
      {
         // This uses the service's key name under HKLM\System\CurrentControlSet\Services.
         string registryPath = string.Format( "{0}\\{1}", @"System\CurrentControlSet\Services", serviceName );
         RegistryKey key = null;

         try
         {
            key = Registry.LocalMachine.OpenSubKey( registryPath );
            if( key == null )
            {
               return null;
            }

            // ImagePath may be quoted, so the quotes are stripped before taking the directory. For
            // example, "\"C:\Svc\svc.exe\"" gives "C:\Svc". A missing ImagePath throws, the
            // exception is logged, and the method returns null.
            return Path.GetDirectoryName( ( (string)key.GetValue( "ImagePath" ) ).TrimStart( new char[ 1 ] { '"' } ).TrimEnd( new char[ 1 ] { '"' } ) );
         }
         catch( Exception ex )
         {
            LogHelper.Instance.Log( string.Format( "Caught an exception reading service information: {0}", ex.Message ) );
         }
         finally
         {
            // The key is closed on every path, including the early null return.
            key?.Close();
         }

         return null;
      }

      /// <summary>
      /// Return the fully qualified path if it exists on the file system.
      /// </summary>
      /// <param name="path">The path to the file system element.</param>
      /// <returns>The fully qualified path or Null.</returns>
      internal static string GetFullPath( string path )
      {
         if( InvalidPath( path ) )
         {
            return null;
         }

         return Path.GetFullPath( path );
      }

      /// <summary>
      /// Get the final filename from a path.
      /// </summary>
      /// <param name="path">The path.</param>
      /// <returns>The final filename or Null.</returns>
      internal static string GetFileName( string path )
      {
         if( InvalidPath( path ) )
         {
            return null;
         }

         return Path.GetFileName( path );
      }

      /// <summary>
      /// Replace all occurrences of the regex pattern in a file with a new string value.
      /// </summary>
      /// <param name="filePath">The path of the file.</param>
      /// <param name="pattern">The regex pattern to match.</param>
      /// <param name="token">The "token" to replace.</param>
      /// <param name="newvalue">The new value for the token.</param>
      internal static void ReplaceInFile( string filePath, string pattern, string token, string newvalue )
      {
         if( !File.Exists( filePath ) )
         {
            return;
         }

         // Back-up the original file before performing in-place replacements.
         var replacer = new RegExFileEditor( filePath, true, "saved" );
         replacer.Replace( pattern, token, newvalue );
      }

      /// <summary>
      /// Get a value from the machine settings file.
      /// </summary>
      /// <param name="path">The path to the key.</param>
      /// <param name="key">The key.</param>
      /// <param name="defaultValue">The default value for the Get.</param>
      /// <returns>The value of the key or the default if no such key exists.</returns>
      internal static string GetMachineSettingValue( string path, string key, string defaultValue )
      {
         var xmlFile = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
         return xmlFile.GetValue( path, key, defaultValue );
      }

      /// <summary>
      /// Set a value in the machine settings file.
      /// </summary>
      /// <param name="path">The path to the key.</param>
      /// <param name="key">The key.</param>
      /// <param name="value">The value for the key.</param>
      internal static void SetMachineSettingValue( string path, string key, string value )
      {
         var xmlFile = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
         xmlFile.SetValue( path, key, value );
      }

      /// <summary>
      /// Notify outside entities (hardware/store connect) that we're
      /// going into/out of maintenance mode
      /// </summary>
      /// <param name="goingIntoMM">If true, we're going into maintenance, otherwise we're out of it.</param>
      internal static ErrorList HardwareNotifyMaintModeState( bool goingIntoMM )
      {
         var service = ServiceLocator.Instance.GetService<Brarito.HardwareServices.Proxy.ComponentModel.IHardwareService>();
         return service?.NotifyMaintModeState( goingIntoMM );
      }

      /// <summary>
      /// Record a statistic using the KIOSK Service.
      /// </summary>
      /// <param name="name">The name of the statistic.</param>
      /// <param name="value">The value for the statistic.</param>
      internal static void EnqueueStatistic( string name, string value )
      {
         var healthService = ServiceLocator.Instance.GetService<IHealthServices>();
         if( healthService == null )
         {
            return;
         }

         healthService.EnqueueStatistic( name, value );
      }

      /// <summary>
      /// Query the status of a Windows service.
      /// </summary>
      /// <param name="serviceName">The service name (i.e., "HardwareService").</param>
      /// <returns>The status of a service or Null.</returns>
      internal static string GetServiceStatus( string serviceName )
      {
         try
         {
            using( var serviceController = new ServiceController( serviceName ) )
            {
               // Reading Status on an unknown service throws InvalidOperationException. The catch
               // below turns that into a null result.
               return serviceController?.Status.ToString();
            }
         }
         catch( Exception ex )
         {
            LogHelper.Instance.Log( "An unexpected exception was raised in Win32ServiceFunctions.GetServiceStatus.", ex );
         }
         return null;

      }

      /// <summary>
      /// Determine whether or not a file exists.
      /// </summary>
      /// <param name="path">The path to the file.</param>
      /// <returns>True if the file exists, false otherwise.</returns>
      internal static bool DoesFileExist( string path )
      {
         if( InvalidPath( path ) )
         {
            return false;
         }
         return File.Exists( path );
      }

      /// <summary>
      /// Start a Windows service.
      /// </summary>
      /// <param name="serviceName">The (display) name of a Windows service (i.e., "HardwareService").</param>
      /// <returns>True if the service is started, false otherwise.</returns>
      internal static bool StartService( string serviceName )
      {
         try
         {
            using( var serviceController = new ServiceController( serviceName ) )
            {
               // Start sends the request without waiting for the Running state. True only means
               // the request was accepted.
               serviceController.Start();
               return true;
            }
         }
         catch( Exception ex )
         {
            LogHelper.Instance.Log( "An unexpected exception was raised in Win32ServiceFunctions.StartService.", ex );
            return false;
         }
      }

      /// <summary>
      /// Stop a Windows Service.
      /// </summary>
      /// <param name="serviceName">The (display) name of a Windows service (i.e., "HardwareService").</param>
      /// <returns>True if the service has been stopped, false otherwise.</returns>
      internal static bool StopService( string serviceName )
      {
         try
         {
            using( var serviceController = new ServiceController( serviceName ) )
            {
               // Stop does not wait for the Stopped state either. True only means the request was
               // accepted.
               serviceController.Stop();
               return true;
            }
         }
         catch( Exception ex )
         {
            LogHelper.Instance.Log( "An unexpected exception was raised in Win32ServiceFunctions.StopService.", ex );
            return false;
         }
      }

      /// <summary>
      /// Remove a timer from the current collection of timers.
      /// </summary>
      /// <param name="name">The name of the timer being managed.</param>
      internal static void RemoveTimer( string name )
      {
         var timerService = ServiceLocator.Instance.GetService<ITimerService>();
         timerService.RemoveTimer( name );
      }

      public delegate void TimerFiredHandler();
      /// <summary>
      /// Create an instance of a timer and start it.
      /// </summary>
      /// <param name="name">The name of the timer being managed.</param>
      /// <param name="dueTime">Amount of time to wait (in ms) before the callback is executed.</param>
      /// <param name="period">Amount of time between calls to the callback method.</param>
      /// <param name="timerHandler">The function to execute when the timer callback occurs</param>
      internal static void CreateTimer( string name, object dueTime, object period, TimerFiredHandler timerHandler )
      {
         var timerService = ServiceLocator.Instance.GetService<ITimerService>();
         int? dueTimeInt = null;
         int? periodInt = null;

         if( dueTime != null )
         {
            // A null argument leaves the value unset. Non-numeric or out-of-range values make
            // Convert.ToInt32 throw, and the exception reaches the caller.
            dueTimeInt = Convert.ToInt32( dueTime );
         }

         if( period != null )
         {
            periodInt = Convert.ToInt32( period );
         }

         // The timer's state argument is dropped, so the handler is called with no arguments.
         timerService.CreateTimer( name, dueTimeInt, periodInt, ( o ) => timerHandler() );
      }

      /// <summary>
      /// Stop a timer that exists in the collection of timers.
      /// </summary>
      /// <param name="name">The name of the timer to stop.</param>
      internal static void StopTimer( string name )
      {
         var timerService = ServiceLocator.Instance.GetService<ITimerService>();
         var timer = timerService.GetTimer( name );
         // An unknown timer name is ignored.
         timer?.Stop();
      }

      /// <summary>
      /// Start a timer that exists in the list of locatable timers.
      /// </summary>
      /// <param name="name">The name of the timer to start.</param>
      internal static void StartTimer( string name )
      {
         var timerService = ServiceLocator.Instance.GetService<ITimerService>();
         var timer = timerService.GetTimer( name );
         // An unknown timer name is ignored.
         timer?.Start();
      }

      /// <summary>
      /// Return whether or not the directory we're given exists.
      /// </summary>
      /// <param name="path">The path to test.</param>
      /// <returns>True if the directory exists.</returns>
      internal static bool DoesDirectoryExist( string path )
      {
         if( InvalidPath( path ) )
         {
            return false;
         }
         return Directory.Exists( path );
      }

      /// <summary>
      /// Combine two paths into a single path.
      /// </summary>
      /// <param name="first">First path element.</param>
      /// <param name="second">Second path element.</param>
      /// <returns>The combined path, or null.</returns>
      internal static string CombinePaths( string first, string second )
      {
         if( InvalidPath( first ) || InvalidPath( second ) )
         {
            return null;
         }
         return Path.Combine( first, second );
      }

      /// <summary>
      /// Performs a toggle on the current state of the touch screen.
      /// </summary>
      internal static void ToggleTouchScreen()
      {
         var environmentService = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
         try
         {
            environmentService.ToggleTouchScreen();
         }
         catch( Exception ex )
         {
            LogHelper.Instance.Log( "An exception was thrown in ToggleTouchScreen.", ex );
         }
      }

      /// <summary>
      /// Returns the current state of the touch screen as a string.
      /// </summary>
      /// <returns>Enabled, if the touch screen is currently enabled, Disabled otherwise.</returns>
      internal static string TouchScreenStatus()
      {
         var environmentService = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
         TouchScreenState touchScreenStatus;

         try
         {
            touchScreenStatus = environmentService.TouchScreenStatus();
            return touchScreenStatus.ToString();
         }
         catch( Exception ex )
         {
            LogHelper.Instance.Log( "An exception was thrown in TouchScreenStatus.", ex );
         }

         //if we get here an exception was thrown and the status is either NotPresent or Unknown
         touchScreenStatus = TouchScreenState.Unknown;
         return touchScreenStatus.ToString();
      }

      /// <summary>
      /// Returns the current properties of the touch screen driver as a string.
      /// </summary>
      /// <returns>Returns a string containing the IDs for the touch screen driver.</returns>
      internal static string TouchScreenDriver()
      {
         var environmentService = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();

         try
         {
            return environmentService.TouchScreenDriver();
         }
         catch( Exception ex )
         {
            LogHelper.Instance.Log( "An exception was thrown in TouchScreenDriver.", ex );
         }

         return string.Empty;
      }

      /// <summary>
      /// Launch a secure browser
      /// </summary>
      /// <param name="approvedUrls">A collection of approved Urls to access.</param>
      /// <param name="navigateUrlCallback">Callback to be called when the Uri changes.</param>
      internal static void LaunchSecureBrowser( Dictionary< string, object > approvedUrls, NavigateUrlCallback navigateUrlCallback )
      {
         var configService = ServiceLocator.Instance.GetService<IConfigurationService>();
         bool IsDisabled = false;
         // True only when the setting exists and parses as true. A missing service or key leaves
         // the Field Visit Form enabled.
         bool disableField = configService?.TryGetValue( "system", "General", "DisableFieldVisitForm",
                                ref IsDisabled ) == true && IsDisabled;

         var newUrls = new Dictionary< string, string >();

         for( int i = 0; i <= approvedUrls.Keys.Count - 1; ++i )
         {
            var keyValuePair = approvedUrls.ElementAt( i );
            // When the form is disabled, its entry is left out of the browser list entirely.
            if( disableField && keyValuePair.Key == "------------Field Visit Form------------" )
               continue;

            // Only the two header entries get "${StoreNumber}" replaced with the kiosk id. For
            // example, id 1234 turns "...?s=${StoreNumber}" into "...?s=1234". A null kiosk id
            // becomes an empty string. Any other value must already be a string, or the cast
            // throws.
            string url = keyValuePair.Key == "------------Field Visit Form------------" ||
                         keyValuePair.Key == "------------Install Check List------------"
               ? keyValuePair.Value.ToString().Replace( "${StoreNumber}", kioskId.ToString() )
               : (string)keyValuePair.Value;
            newUrls[ keyValuePair.Key ]               = url;
         }

         var environmentService = ServiceLocator.Instance.GetService<IEnvironmentNotificationService>();
         environmentService.LaunchSecureBrowser( newUrls, navigateUrlCallback );
      }

      /// <summary>
      /// Get a resource table from the Resource Bundle.
      /// </summary>
      /// <param name="name">The name of the table to fetch.</param>
      /// <returns>The items in the table as a key/value collection.</returns>
      internal static Dictionary<string, object> GetTable( string name )
      {
         var bundle = ServiceLocator.Instance.GetService<IResourceBundleService>();
         var node = bundle.GetXml( name );
         if( node == null )
         {
            return null;
         }

         var rows = node.SelectNodes( "row" );
         if( rows == null )
         {
            return null;
         }

         var returnValue = new Dictionary<string, object>();

         // There are only ever title/url pairs in
         // use for table fetches.
         foreach( var row in rows )
         {
            var columns = ( (XmlNode)row ).SelectNodes( "column" );
            if( columns != null )
            {
               string title = string.Empty;
               // A row with no "url" column keeps a plain object as its value. A row with no
               // "title" column is stored under "".
               object url = new object();

               foreach( XmlNode column in columns )
               {
                  string attribute = column.GetAttributeValue<string>( "name" );
                  if( attribute == "title" )
                     title = column.GetNodeValue<string>( string.Empty );
                  if( attribute == "url" )
                     url = column.GetNodeValue<string>( string.Empty );

                  string typeAttribute = column.GetAttributeValue<string>( "type" );
                  if( !String.IsNullOrEmpty( typeAttribute ) )
                  {
                     var type = typeAttribute.ToType();
                     if( type != null )
                     {
                        // The "type" attribute converts whatever the url holds at that point in
                        // the column scan. Column order therefore matters.
                        url = ConversionHelper.ChangeType( url, type );
                     }
                  }
               }

               // Add throws ArgumentException if two rows share a title.
               returnValue.Add( title, url );
            }
         }

         return returnValue;
      }

      internal static void SendAudit( string browseType, string url )
      {
         var userName = ServiceLocator.Instance.GetService<IControlPanelService>()?.LoggedInUser.CheckNotAvailable();
         InnerSendAuditEvent( kioskId.ToString(), browseType, userName, "CP_SecureBrowser", url );
      }

      /// <summary>
      /// Send an audit event.
      /// </summary>
      /// <param name="storeNumber">The store number.</param>
      /// <param name="eventType">The event type.</param>
      /// <param name="userName">The user name.</param>
      /// <param name="source">The source.</param>
      /// <param name="message">The message.</param>
      internal static void SendAuditEvent( string storeNumber, string eventType, string userName, string source, string message )
      {
         InnerSendAuditEvent( storeNumber, eventType, userName, source, message );
      }

      /// <summary>
      /// Change the computer name.  A reboot is required.
      /// </summary>
      /// <param name="name">Name to change the computer to.</param>
      internal static void RenameComputer( string name )
      {
         using( var managementClass = new ManagementClass( "Win32_ComputerSystem" ) )
         {
            using( var managementObjectsCollection = managementClass.GetInstances() )
            {
               foreach( ManagementObject item in managementObjectsCollection )
               {
                  using( var methodParams = item.GetMethodParameters( "Rename" ) )
                  {
                     methodParams.SetPropertyValue( "Name", name );
                     // The new name takes effect only after a reboot. Any WMI error reaches the
                     // caller.
                     item.InvokeMethod( "Rename", methodParams, new InvokeMethodOptions() );
                  }
               }
            }
         }
      }

      internal static void GetOpsMarket( string storeNumber, RemoteServiceCallback completeCallback )
      {
         var storeService = ServiceLocator.Instance.GetService<IStoreServices>();
         if( storeService == null )
         {
            return;
         }

         if( ServiceLocator.Instance.GetService<ICallbackService>() == null )
         {
            return;
         }

         storeService.GetOpsMarket( storeNumber, completeCallback );
      }

      /// <summary>
      /// Returns a dictionary of IHardwareResults for the job ID passed in
      /// </summary>
      /// <param name="jobId">The jobId.</param>
      /// <returns>A list of IHardwareResults associated with the jobId that is passed in.</returns>
      internal static List<IHardwareResult> HardwareGetProgramResults( string jobId )
      {
         var service = ServiceLocator.Instance.GetService<Brarito.HardwareServices.Proxy.ComponentModel.IHardwareService>();

         if( service == null )
         {
            return null;
         }

         ReadOnlyCollection<IHardwareResult> readOnlyResults = null;
         List<IHardwareResult> results = null;
         service.GetProgramResults( jobId, out readOnlyResults );
         if( readOnlyResults != null )
         {
            results = readOnlyResults.ToList();
         }

         return results;
      }


      /// <summary>
      /// Deletes a file from the relative path.
      /// </summary>
      /// <param name="relativeFilePath">The relative file path.</param>
      internal static void DeleteFileFromRelativePath( string relativeFilePath )
      {
         var macroService = ServiceLocator.Instance.GetService<IMacroService>();
         if( macroService == null )
         {
            return;
         }

         // The path is resolved against the parent of the running directory. A missing file is
         // skipped silently.
         string targetPath = Path.Combine( macroService.ExpandProperties( @"${RunningPath}\..\" ), relativeFilePath );
         if( !File.Exists( targetPath ) )
         {
            return;
         }

         File.Delete( targetPath );
      }

      /// <summary>
      /// Logs errors from the error list parameter
      /// </summary>
      /// <param name="errors">The error list.</param>
      internal static void LogErrorsFromList( ErrorList errors )
      {
         if( errors == null )
         {
            return;
         }

         foreach( var error in errors )
         {
            LogHelper.Instance.Log( error.Description );
         }
      }

      /// <summary>
      /// Creates inventory items for the given kiosk items and adds them to the inventory item collection.
      /// </summary>
      /// <param name="storeNumber">The store number of this kiosk.</param>
      /// <param name="items">A collection of items to be converted.</param>
      /// <param name="inventoryItems">The collection receiving the created inventory items.</param>
      internal static void InnerSnapshot( string storeNumber, List<Item> items, List<IInventoryItem> inventoryItems )
      {
         var inventoryService = ServiceLocator.Instance.GetService<IInventoryService>();
         if( inventoryService == null || items == null )
         {
            return;
         }

         int skipped = 0;
         foreach( Item item in items )
         {
            int deck = item.deck;
            int? deckNumber = null;
            deckNumber = Convert.ToInt32( deck );

            int slot = item.slot;
            int? slotNumber = null;
            slotNumber = Convert.ToInt32( slot );

            string barcode = item.barcode;

            // Sanity check :)
            if( string.IsNullOrEmpty( barcode ) )
            {
               LogHelper.Instance.Log( string.Format( "A null or empty barcode was passed into InventoryFunctions.Snapshot where deck = {0} and slot = {1}; skipping this item.",
                                                      deckNumber,
                                                      slotNumber ), LogEntryType.Warning );
               ++skipped;
               continue;
            }

            // An unparsable or empty status defaults to Occupied.
            InventoryItemStatus status = Enum<InventoryItemStatus>.ParseIgnoringCase( item.status, InventoryItemStatus.Occupied );
            inventoryItems.Add( inventoryService.CreateInventoryItem( barcode, deckNumber, slotNumber, status ) );
            ++skipped;
         }
      }

      internal static List<IState> tableStates = new List<IState>();
      internal static List<IBanner> tableBanners = new List<IBanner>();
      internal static void GetPendingStates()
      {
         var storeService = ServiceLocator.Instance.GetService<IStoreServices>();
         if( storeService == null )
         {
            LogHelper.Instance.Log( "Unexpected error, unable to get StoreServices!" );
            return;
         }

         RemoteServiceCallback remoteServiceCallback = GetPendingStateResult;
         storeService.GetPendingStates( remoteServiceCallback );
      }

      public static void GetPendingStateResult( IRemoteServiceResult result )
      {
         // The cast throws if "states" is missing or holds a different type.
         tableStates = (List<IState>)result.Properties[ "states" ];

         if( tableStates.Count() == 0 )
         {
            LogHelper.Instance.Log( "No Pending States were returned!" );
            return;
         }

         // The stored list is replaced with a copy sorted by state name.
         tableStates = tableStates.OrderBy( x => x.Name ).ToList();
      }

      internal static void GetPendingBanners( int stateId, RemoteServiceCallback resultCallback )
      {
         var storeService = ServiceLocator.Instance.GetService<IStoreServices>();
         if( storeService == null )
         {
            LogHelper.Instance.Log( "No Pending Banners were returned, unable to get StoreServices!" );
            return;
         }

         storeService.GetPendingBanners( stateId, resultCallback );
      }

      internal static void GetPendingStores( int bannerId, int stateId, RemoteServiceCallback resultCallback )
      {
         var storeService = ServiceLocator.Instance.GetService<IStoreServices>();
         if( storeService == null )
         {
            LogHelper.Instance.Log( "No Stores were returned, unable to get StoreServices!" );
            return;
         }

         storeService.GetPendingStores( bannerId, stateId, resultCallback );
      }

      #region Not Exposed Classes!

      /// <summary>
      /// TaskKill.exe will kill a process regardless of who owns it.
      /// </summary>
      /// <param name="processId"></param>
      private static void TaskKill( int processId )
      {
         try
         {
            // "/f" forces termination and "/pid" selects the process by id. For example, PID 4321
            // gives "/f /pid 4321".
            LaunchProcess( "TaskKill.exe", string.Format( "/f /pid {0}", processId ), true );
         }
         catch( Exception ex )
         {
            LogHelper.Instance.Log( "Error in Function KillProcessById.", ex );
         }
      }

      /// <summary>
      /// Kill the process with the specified (system process) ID (fails if process is not owned by the application).
      /// </summary>
      /// <param name="processId">The system process ID.</param>
      private static void KillProcessById( int processId )
      {
         // GetProcessById throws ArgumentException when the PID is not running. Its message
         // contains "is not running", and KillProcesses relies on that text to treat the kill as a
         // success.
         using( var process = Process.GetProcessById( processId ) )
         {
            if( process != null && !process.HasExited )
            {
               try
               {
                  process.Kill();
                  process.WaitForExit();
               }
               catch( Exception )
               {
                  // Kill fails, for example, on processes owned by another account. The fallback
                  // launches "taskkill /f", possibly under an administrator account, and does not
                  // wait for it to finish.
                  TaskKill( processId );
               }
            }
         }
      }

      /// <summary>
      /// Launch a Windows application.
      /// </summary>
      /// <param name="programPath">The path and/or command to launch.</param>
      /// <param name="args">The arguments for the program.</param>
      /// <param name="userName">The userid to launch with the process.</param>
      /// <param name="useAdminPassword">If true, use the admin password to start the Process.</param>
      /// <returns>The PID of the application or -1 if the start failed.</returns>
      private static int LaunchProcessInner( string programPath, string args, string userName, bool useAdminPassword, bool hiddenProcess )
      {
         try
         {
            var processStart = new ProcessStartInfo
            {
               FileName = programPath,
               Arguments = args,
               WindowStyle = hiddenProcess ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal,
               CreateNoWindow = hiddenProcess
            };

            if( useAdminPassword )
            {
               processStart.UserName = userName;

               // The password is copied character by character into a SecureString, because
               // ProcessStartInfo.Password only accepts that type.
               var pass = new System.Security.SecureString();
               AdminPassword.ForEach( x => pass.AppendChar( x ) );
               processStart.Password = pass;

               // Process.Start requires UseShellExecute to be false when UserName and Password are
               // set.
               processStart.UseShellExecute = false;

               // A bare command gets ".exe" appended, e.g. "TaskKill" becomes "TaskKill.exe".
               // Names that already have an extension are left alone.
               if( string.IsNullOrEmpty( Path.GetExtension( processStart.FileName ) ) )
                  processStart.FileName += ".exe";

               // WorkingDirectory is empty unless it is set, so this checks the file name against
               // the current directory. If the file is not found there, a file of the same name
               // directly under SystemRoot is used instead, but only if it exists.
               if( !File.Exists( Path.Combine( processStart.WorkingDirectory, processStart.FileName ) ) )
               {
                  string WinDir = Environment.GetEnvironmentVariable( "SystemRoot" );
                  // This default is used only when the SystemRoot variable is missing or empty.
                  if( string.IsNullOrEmpty( WinDir ) )
                     WinDir = "c:\\windows";

                  string String = Path.Combine( WinDir, processStart.FileName );
                  if( File.Exists( String ) )
                     processStart.FileName = String;
               }
            }

            // Disposing the Process object only releases the handle. The started program keeps
            // running.
            using( var process = Process.Start( processStart ) )
            {
               if( process != null )
               {
                  return process.Id;
               }
            }
         }
         catch( Exception ex )
         {
            LogHelper.Instance.Log( "Error in Kernel Function LaunchProcess.", ex );
         }

         return -1;
      }

      /// <summary>
      /// Get a list of all local administrator accounts
      /// </summary>
      /// <returns></returns>
      private static List<string> GetAllAdministrators()
      {
         var admins = new List<string>();

         try
         {
            var machine = new System.DirectoryServices.DirectoryEntry( "WinNT://" + Environment.MachineName );
            var directoryEntry = machine.Children.Find( "administrators", "group" );

            // If enumeration throws partway through, the names collected so far are still
            // returned.
            foreach( var item in (System.Collections.IEnumerable)directoryEntry.Invoke( "members", null ) )
            {
               var x = new System.DirectoryServices.DirectoryEntry( item );
               // Group members can themselves be groups. Only entries whose schema class is "User"
               // are collected.
               if( x.SchemaClassName == "User" )
               {
                  admins.Add( x.Name );
               }
            }
         }
         catch( Exception ex )
         {
            LogHelper.Instance.Log( "Failed to get list of administrators", ex, LogEntryType.Warning );
         }

         // Duplicates are removed, so each account name appears once.
         return admins.Distinct().ToList();
      }

      /// <summary>
      /// Determine whether or not a path has invalid characters in it.
      /// </summary>
      /// <param name="path">The path to test.</param>
      /// <returns>If true, the path is invalid, false otherwise.</returns>
      /// <remarks>A more sophisticated version of this function is available in .NET 3.0 relating to UNC support.  If this code needs
      /// to run on a later type of operating system we should strongly consider enhancing this method.</remarks>
      private static bool HasInvalidChars( string path )
      {
         foreach( char c in Path.GetInvalidPathChars() )
         {
            // Any single invalid path character is enough to reject the whole path.
            if( path.IndexOf( c ) >= 0 )
            {
               return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Determine whether or not a path is valid.
      /// </summary>
      /// <param name="path">The path under tests.</param>
      /// <returns>True if the path is invalid, false otherwise.</returns>
      private static bool InvalidPath( string path )
      {
         // A null or empty path counts as invalid, so callers return null or false instead of
         // throwing.
         return string.IsNullOrEmpty( path ) || HasInvalidChars( path );
      }

      /// <summary>
      /// Sends the audit event without performing an activity log first.
      /// </summary>
      /// <param name="storeNumber">The store number.</param>
      /// <param name="eventType">The event type.</param>
      /// <param name="userName">The user name.</param>
      /// <param name="source">The source.</param>
      /// <param name="message">The message.</param>
      internal static void InnerSendAuditEvent( string storeNumber, string eventType, string userName, string source, string message )
      {
         var healthService = ServiceLocator.Instance.GetService<IHealthServices>();
         // With no health service the event is dropped silently. The timestamp is local time.
         healthService?.SendAuditEvent( storeNumber, eventType, DateTime.Now, userName, message, source );
      }

      private static readonly char[] AdminPassword = "<ADMIN_PASSWORD>".ToCharArray();

      /// <summary>
      /// This is read once when the class is first used. It is null if the store manager is
      /// unavailable, and ToString on a null value gives "".
      /// </summary>
      internal static long? kioskId = ServiceLocator.Instance.GetService<IStoreManager>()?.KioskId;
      /// <summary>
      /// The identity is captured once when the class is first used and is reused for every later
      /// admin check.
      /// </summary>
      internal static WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
      internal static DateTime timeOfCPStart;
      /// <summary>
      /// Log a control panel action and send an audit event for it.
      /// </summary>
      internal static void PerformActivityLogAndSendAuditEvent( string tag )
      {
         string userName = ServiceLocator.Instance.GetService<IControlPanelService>()?.LoggedInUser.CheckNotAvailable();
         LogHelper.Instance.LogTo( "ControlPanelActionLog", tag );
         // The event is logged locally first, then sent as an audit event with the same tag as its
         // event type.
         InnerSendAuditEvent( kioskId.ToString(), tag, userName, "CP Bundle", "Activate Control Panel function." );
      }

      private static bool EnumWindowsCallback( IntPtr hwnd, IntPtr lParam )
      {
         IntPtr intPtr;
         GetWindowThreadProcessId( hwnd, out intPtr );

         // The out parameter receives the id of the process that owns the window. The return value
         // is the thread id and is ignored.
         var process = Process.GetProcessById( intPtr.ToInt32() );
         if( process.ProcessName == "explorer" )
         {
            // The capacity of 255 matches the cchType passed below. Longer class names are cut off
            // and will not match.
            var sb = new System.Text.StringBuilder( 255 );
            RealGetWindowClass( hwnd, sb, 255 );

            // Only folder windows of class "CabinetWClass" get WM_CLOSE. The desktop and taskbar
            // are also owned by explorer but have other window classes, so they stay open.
            if( sb.ToString().Equals( "CabinetWClass" ) )
               SendMessage( hwnd, WM_CLOSE, System.IntPtr.Zero, System.IntPtr.Zero );
         }

         // Returning true makes EnumWindows go on to the next top-level window. Returning false
         // would stop the enumeration early.
         return true;
      }

      internal static void CloseExploreWindows()
      {
         // This runs synchronously and calls EnumWindowsCallback once for each top-level window
         // before it returns.
         EnumWindows( EnumWindowsCallback, IntPtr.Zero );
      }
      #endregion
   }
}
