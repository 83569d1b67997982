using System;
using System.IO;

namespace Brarito.KioskEngine
{
    internal static class Program
    {
        /// <summary>
        /// Runs the Lua script file given on the command line; the exit code is 1 after a script error.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: Brarito.KioskEngine.exe <script.lua>");
                return 2;
            }
            return Engine.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"), "http://localhost:9002").Run(args[0], Console.Error);
        }
    }
}
