using System;
using System.IO;
using System.Windows.Forms;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;

namespace Brarito.KioskEngine
{
    internal static class Program
    {
        /// <summary>
        /// Runs the Lua script file given on the command line, or with none the default bundle's application (the
        /// exit code is 1 after a script error), or with --preferences shows the preference pages of the engine's
        /// extensions.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length > 1)
            {
                Console.Error.WriteLine("Usage: Brarito.KioskEngine.exe [<script.lua> | --preferences]");
                return 2;
            }
            Engine engine = Engine.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"), true);
            if (args.Length == 1 && args[0] == "--preferences")
            {
                // A dialog: OK saves the opened pages and closes it, Cancel closes it without saving.
                using (var window = new PreferenceWindow((PreferenceService)ServiceLocator.Instance.GetService<IPreferenceService>()))
                    window.ShowDialog();
                engine.ShutDown();
                return 0;
            }
            return engine.Run(args.Length == 1 ? args[0] : null, Console.Error);
        }
    }
}
