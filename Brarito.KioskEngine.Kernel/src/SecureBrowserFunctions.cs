/*
 * Opens and closes the secure browser window for scripts. LaunchSecureBrowser turns a Lua array of
 * tables with title and url fields into a title-to-URL dictionary. It then passes that dictionary
 * and the navigation callback to the environment notification service. Closing finds open WinForms
 * forms named SecureBrowser.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using Brarito.Core;

namespace Brarito.KioskEngine.Kernel
{
    internal static class SecureBrowserFunctions
    {
        [KernelFunction(Name = "kernel.launchsecurebrowser")]
        internal static void LaunchSecureBrowser(LuaTable approvedUrls, NavigateUrlCallback navigateUrlCallback)
        {
            IConfigurationService service = ServiceLocator.Instance.GetService<IConfigurationService>();
            bool value1 = false;
            // The field visit form entry is dropped only when the setting was read successfully
            // and is true. If the configuration service or the key is missing, the entry is kept.
            bool flag = service != null && service.TryGetValue<bool>("system", "General", "DisableFieldVisitForm", out value1);
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // Reads keys 1 through Keys.Count, so the table must be a contiguous Lua array. If a
            // title repeats, the later URL replaces the earlier one.
            for (int index = 1; index <= approvedUrls.Keys.Count; ++index)
            {
                LuaTable luaTable = (LuaTable)approvedUrls[index];
                if (!(flag && value1) || !((string)luaTable["title"] == "------------Field Visit Form------------"))
                    dictionary[(string)luaTable["title"]] = (string)luaTable["url"];
            }
            ServiceLocator.Instance.GetService<IEnvironmentNotificationService>().LaunchSecureBrowser(dictionary, navigateUrlCallback);
            // The Lua table is disposed after the launch call, so the script must not use it
            // afterwards.
            approvedUrls.Dispose();
        }

        [KernelFunction(Name = "kernel.closesecurebrowser")]
        internal static void CloseSecureBrowser()
        {
            // Keeps closing until no form with that name remains, so every open instance is
            // closed. Reset closes only the first one found.
            while (Application.OpenForms["SecureBrowser"] != null)
                Application.OpenForms["SecureBrowser"].Close();
        }

        internal static void Reset()
        {
            Form openForm = Application.OpenForms["SecureBrowser"];
            if (openForm == null)
                return;
            openForm.Close();
        }
    }
}
