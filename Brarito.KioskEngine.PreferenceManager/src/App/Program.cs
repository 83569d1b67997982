using System;
using System.Net.Http;
using System.Windows;
using Brarito.Core;
using Brarito.Rental.Services.App;

namespace Brarito.KioskEngine.PreferenceManager
{
    /// <summary>
    /// The preference manager's start: the HTTP service the pages' clients call the engine API (9002) and the
    /// kiosk client service (9001) through, and the window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            ServiceLocator.Instance.AddService(typeof(IHttpService), new HttpService(LogHelper.Instance, new HttpClient()));
            new Application().Run(new PreferenceManagerWindow());
        }
    }
}
