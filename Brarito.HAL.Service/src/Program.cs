using System;
using System.IO;
using System.Threading;
using System.Xml;

namespace Brarito.HAL.Service
{
    internal static class Program
    {
        /// <summary>
        /// Starts the HAL service with the configuration file given (hal.xml beside the program by default)
        /// and serves until the process ends.
        /// </summary>
        private static void Main(string[] args)
        {
            var document = new XmlDocument();
            document.Load(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hal.xml"));
            HalService.Start(document.DocumentElement);
            Console.WriteLine("HAL service listening on " + HalService.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
