using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Brarito.HAL.Controller.Framework;
using Brarito.HAL.DataStorage;
using Brarito.HAL.DirectShow.Frame.Plugin;
using Brarito.HAL.ICameraPlugin.Vidcap;
using Brarito.HAL.Script.Framework;
using Brarito.IPC.Framework;

namespace Brarito.HAL.Service
{
    /// <summary>
    /// Sets up the controller framework from the configuration (Controller, Decks and VMZ elements; relative
    /// folders are taken from the program's folder) and the camera plug-in the configuration names, then serves the HAL commands and starts
    /// the scheduler.
    /// </summary>
    public static class HalService
    {
        public const string Url = "rcp://localhost:7001";

        public static void Start(XmlNode config)
        {
            ControllerConfiguration controller = ControllerConfiguration.Instance;
            controller.Load(config.SelectSingleNode("Controller"));
            controller.DataDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, controller.DataDirectory);
            controller.KioskLogsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, controller.KioskLogsPath);
            Directory.CreateDirectory(controller.DataDirectory);
            DecksManager.Instance.Load(config.SelectSingleNode("Decks"));
            VMZ.Instance.Load(config.SelectSingleNode("VMZ"));

            // The counters table comes with an installed database; a new data folder gets it here.
            var counters = new VistaDBHelper(Path.Combine(controller.DataDirectory, "HALCounters.vdb3"), true);
            if (!counters.TableExists("Counters"))
                counters.CreateTable("CREATE TABLE [Counters] ( [Name] VarChar(64) NOT NULL, [Value] INT NOT NULL )");
            CountersDBManager.Instance.CreateTables(Console.Out);
            InventoryManager.UpdateInventoryDatabaseOnUpgrade(Console.Out, false, true);
            // The Camera element names the plug-in (DirectShow: 021, else 004's Vidcap); its other attributes are the
            // plug-in's properties.
            XmlNode camera = config.SelectSingleNode("Camera");
            var properties = new Dictionary<string, object> { { "WorkingPath", controller.DataDirectory } };
            foreach (XmlAttribute attribute in camera?.Attributes ?? (IEnumerable)new XmlAttribute[0])
                properties[attribute.Name] = attribute.Value;
            CameraHelper.Camera = camera?.Attributes["Plugin"]?.Value == "DirectShow" ? (Core.ICameraPlugin)Factory.GetCameraPlugin() : Provider.GetCameraPlugin();
            CameraHelper.Camera.InitWithProperties(properties);

            CommandRepository.AssemblyPatterns = CommandRepository.AssemblyPatterns.Concat(new[] { Path.GetFileName(typeof(HalService).Assembly.Location) }).ToArray();
            IPCServiceHost.Create(IPCProtocol.Parse(Url), "HAL Service", typeof(HalService).Assembly.GetName().Version.ToString(), string.Empty, 1, 8, 4096, 16, 60).Start();
            Scheduler.Instance.Start();
        }
    }
}
