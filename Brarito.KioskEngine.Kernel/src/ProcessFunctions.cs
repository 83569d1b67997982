/*
 * Exposes process control to Lua scripts as kernel functions: starting programs (optionally
 * hidden, or waiting for exit with a timeout), killing by id, listing processes as Lua tables, and
 * opening task manager and task runner windows whose events call back into Lua. LaunchProcess
 * picks the account to run under: it checks whether the current user is an administrator and, if
 * not, reads the local Administrators group through GetAllAdministrators. LaunchProcessInner then
 * builds the start info and returns the new process id. Failures are logged and reported as -1
 * rather than thrown, and Reset closes any task manager or task runner window left open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Principal;
using System.Windows.Forms;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.IDE;
using Brarito.Lua;
using Brarito.Rental.Model;
using Environment = System.Environment;

namespace Brarito.KioskEngine.Kernel
{
    internal static class ProcessFunctions
    {
        /// <summary>
        /// Returns the id of the started process, or -1 when the launch fails.
        /// </summary>
        [KernelFunction(Name = "kernel.startprocess")]
        internal static int LaunchProcess(string processName, string args, bool hiddenProcess)
        {
            // Compared against lower-cased member names, so this account matches in any
            // capitalisation.
            const string defaultAdmin = "localoperator";
            try
            {
                WindowsIdentity current = WindowsIdentity.GetCurrent();
                WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);
                // A caller who is already an administrator runs the program under its own account,
                // with no credentials supplied.
                if (windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    LogHelper.Instance.Log($"Launch {processName} {args} as user");
                    return LaunchProcessInner(processName, args, null, false, hiddenProcess);
                }
                // An empty list also covers a failed group lookup, because GetAllAdministrators
                // logs the error and returns whatever names it had gathered.
                List<string> all = GetAllAdministrators();
                if (all.Count() < 1)
                {
                    LogHelper.Instance.Log("No Admin Accounts Dectected - Launching with reduced privileges.");
                    return LaunchProcessInner(processName, args, null, false, hiddenProcess);
                }
                // Only this branch passes true for useAdminPassword, so only this branch supplies
                // the stored password.
                if (all.Find(x => x.ToLower() == defaultAdmin) != null)
                {
                    LogHelper.Instance.Log($"Launch {processName} {args} as {defaultAdmin}");
                    return LaunchProcessInner(processName, args, defaultAdmin, true, hiddenProcess);
                }
                LogHelper.Instance.Log($"Launch {processName} {args} as {all[0]}");
                // Falls back to the first member found; LaunchProcessInner applies a user name
                // only when useAdminPassword is true.
                return LaunchProcessInner(processName, args, all[0], false, hiddenProcess);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Error in Kernel Function LaunchProcess.", ex);
            }
            return -1;
        }

        /// <summary>
        /// Runs the program hidden and blocks for up to timeout milliseconds, where a negative
        /// value waits without limit. Returns the exit code, or -1 on timeout or error, so a
        /// program that itself exits with -1 reads the same as a failure.
        /// </summary>
        [KernelFunction(Name = "kernel.startprocesswaitforexit")]
        internal static int StartProcessWaitForExit(string process, string arguments, int timeout)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = process,
                    Arguments = arguments,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true
                };
                Process process1 = new Process
                {
                    StartInfo = startInfo
                };
                LogHelper.Instance.Log("Launching {0}, args={1}, timeout={2}.", process, arguments, timeout);
                process1.Start();
                // When the wait times out, the process is left running and only the -1 result
                // reports it.
                process1.WaitForExit(timeout);

                if (process1.HasExited)
                {
                    LogHelper.Instance.Log("Launched successfully, ExitCode={0}.", process1.ExitCode);
                    return process1.ExitCode;
                }
                LogHelper.Instance.Log("HasExited=false, possible timeout.");
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("An unhandled exception was raised in ProcessFunctions.StartProcessWaitForExit.", ex);
            }
            return -1;
        }

        /// <summary>
        /// Goes through LaunchProcess, so taskkill runs under the same account choice as any other
        /// launch. For id 4312 the arguments are "/f /pid 4312", and the id of the taskkill process
        /// is discarded.
        /// </summary>
        [KernelFunction(Name = "kernel.killprocessbyid")]
        internal static void KillProcessById(int processId)
        {
            try
            {
                LaunchProcess("TaskKill.exe", $"/f /pid {processId}", true);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Error in Kernel Function KillProcessId.", ex);
            }
        }

        [KernelFunction(Name = "kernel.starthiddenprocess")]
        internal static int LaunchHiddenProcess(string processName, string args)
        {
            try
            {
                // The id from LaunchProcess is passed on; -1 when the launch fails.
                return LaunchProcess(processName, args, true);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Error in Kernel Function LaunchProcess.", ex);
            }
            return -1;
        }

        [KernelFunction(Name = "kernel.listrunningprocesses")]
        internal static LuaTable ListRunningProcesses()
        {
            // Keys start at 0 here, unlike the 1-based tables built elsewhere in this file.
            var count = 0;
            LuaTable processTable = new LuaTable(KernelService.Instance.LuaRuntime);
            foreach (Process process in Process.GetProcesses())
            {
                LuaTable table = new LuaTable(KernelService.Instance.LuaRuntime);
                table["id"] = process.Id;
                table["name"] = process.ProcessName;
                // The working set is divided by 1000, not 1024, and printed with group separators,
                // so 52,428,800 bytes becomes "52,428K". Anything under 1000 bytes prints as just
                // "K", because "#,###" prints nothing for 0.
                table["memory"] = $"{process.WorkingSet64 / 1000L:#,###}K";
                processTable[count] = table;
                ++count;
            }
            return processTable;
        }

        [KernelFunction(Name = "kernel.listpidrundll32s")]
        internal static LuaTable ListRunningRunDLL32Processes()
        {
            int count = 0;
            var table = new LuaTable(KernelService.Instance.LuaRuntime);
            const string rundll32 = "rundll32";
            foreach (var process in Process.GetProcesses())
            {
                // Compares only the first eight characters of the lower-cased name, so this is a
                // prefix match: "rundll32" matches, and so would any name starting with it.
                if (string.CompareOrdinal(process.ProcessName.ToLower(), 0, rundll32, 0, rundll32.Length) != 0)
                    continue;
                table[count++] = process.Id;
            }
            return table;
        }

        /// <summary>
        /// The ignore list is copied onto the form as strings. The form is shown without blocking,
        /// and the handler below runs each time the form raises Kill.
        /// </summary>
        [KernelFunction(Name = "kernel.showtaskmanager")]
        internal static void ShowTaskManager(LuaTable processNamesToIgnore, KillHandler killHandler)
        {
            var form = new TaskManagerForm();
            if (processNamesToIgnore != null)
                form.ProcessNamesToIgnore = processNamesToIgnore.ToList<string>();
            form.Kill += (sender, args) =>
            {
                var list = new LuaTable(KernelService.Instance.LuaRuntime);
                // The selected processes go into a 1-based list, each as a table of pid, window
                // title, name, start time and memory.
                int count = 1;
                foreach (Process selectedProcess in form.SelectedProcesses)
                {
                    var properties = new LuaTable(KernelService.Instance.LuaRuntime);
                    properties["pid"] = selectedProcess.Id;
                    properties["window_title"] = selectedProcess.MainWindowTitle;
                    properties["process_name"] = selectedProcess.ProcessName;
                    properties["start_time"] = selectedProcess.StartTime.ToString();
                    properties["memory"] = $"{selectedProcess.WorkingSet64 / 1000L:#,###}K";
                    list[count++] = properties;
                }
                // The form's list refreshes only when a handler exists and returns true.
                if (killHandler != null && killHandler(list))
                    form.RefreshList();
            };
            form.Show();
        }

        [KernelFunction(Name = "kernel.showtaskrunner")]
        internal static void ShowTaskRunner(LuaFunction runProcessHandler)
        {
            // Each Run event passes the form's ProcessToRun to the Lua function; with no function
            // the event does nothing.
            var form = new TaskRunnerForm();
            form.Run += (sender, args) =>
            {
                if (runProcessHandler == null) return;
                runProcessHandler.Call(form.ProcessToRun);
            };
            form.Show();
        }

        /// <summary>
        /// Looks up open forms by the names "TaskManagerForm" and "TaskRunnerForm" and closes
        /// whichever are found.
        /// </summary>
        internal static void Reset()
        {
            var form = Application.OpenForms["TaskManagerForm"];
            if (form != null)
                form.Close();
            var tr = Application.OpenForms["TaskRunnerForm"];
            if (tr != null)
                tr.Close();
        }

        /// <summary>
        /// userName and the stored password are applied only when useAdminPassword is true;
        /// otherwise the program starts under the calling account. Returns the new process id, or
        /// -1 when Process.Start returns null or throws.
        /// </summary>
        private static int LaunchProcessInner(string programPath, string args, string userName, bool useAdminPassword, bool hiddenProcess)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = programPath,
                    Arguments = args,
                    WindowStyle = hiddenProcess ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal,
                    CreateNoWindow = hiddenProcess
                };
                Process process;
                if (useAdminPassword)
                {
                    startInfo.UserName = userName;
                    SecureString pass = new SecureString();
                    AdminPassword.ForEach(x => pass.AppendChar(x));
                    startInfo.Password = pass;
                    // Process.Start rejects a user name and password unless UseShellExecute is
                    // false.
                    startInfo.UseShellExecute = false;

                    // A bare name gets ".exe" added, so "TaskKill" becomes "TaskKill.exe".
                    if (string.IsNullOrEmpty(Path.GetExtension(startInfo.FileName)))
                        startInfo.FileName = startInfo.FileName + ".exe";
                    // WorkingDirectory is still at its default here, so this checks the name
                    // against the current directory. If the file isn't there, the SystemRoot
                    // folder (or c:\windows when that variable is unset) is tried next, and the
                    // name is left unchanged when neither location holds the file.
                    if (!File.Exists(Path.Combine(startInfo.WorkingDirectory, startInfo.FileName)))
                    {
                        string folder = Environment.GetEnvironmentVariable("SystemRoot");
                        if (string.IsNullOrEmpty(folder))
                            folder = @"c:\windows";
                        var newPath = Path.Combine(folder, startInfo.FileName);
                        if (File.Exists(newPath))
                            startInfo.FileName = newPath;
                    }
                }


                process = Process.Start(startInfo);
                if (process != null)
                    return process.Id;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Error in Kernel Function LaunchProcess.", ex);
            }
            return -1;
        }

        /// <summary>
        /// Reads the local Administrators group through the WinNT directory provider and keeps only
        /// members whose schema class is User, so nested groups are skipped. Duplicates are removed
        /// by exact, case-sensitive match. On any error the names gathered so far are returned,
        /// which may be none.
        /// </summary>
        private static List<string> GetAllAdministrators()
        {
            var results = new List<string>();
            try
            {
                DirectoryEntry d = new DirectoryEntry("WinNT://" + Environment.MachineName);
                DirectoryEntry localAdmin = d.Children.Find("administrators", "group");
                foreach (var admin in (IEnumerable)localAdmin.Invoke("members", null))
                {
                    DirectoryEntry d2 = new DirectoryEntry(admin);
                    if (d2.SchemaClassName == "User")
                        results.Add(d2.Name);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("Failed to get list of administrators", ex, LogEntryType.Error);
            }
            return results.Distinct().ToList();
        }

        /// <summary>
        /// Appended character by character to a SecureString when LaunchProcessInner runs with
        /// useAdminPassword.
        /// </summary>
        private static readonly char[] AdminPassword = "ADMIN_PASSWORD_PLACEHOLDER".ToCharArray();
    }
}
