using System;
using System.IO;
using System.Linq;

namespace Brarito.Core
{
    public static class KaseyaMethods
    {
        /// <summary>
        /// The path of the Kaseya agent's KaseyaD.ini under a Program Files folder, or null when
        /// the agent is not installed.
        /// </summary>
        public static string GetKaseyaIniDPath()
        {
            return new[] { Environment.SpecialFolder.ProgramFilesX86, Environment.SpecialFolder.ProgramFiles }
                .Select(folder => Path.Combine(Environment.GetFolderPath(folder), "Kaseya"))
                .Where(Directory.Exists)
                .SelectMany(folder => Directory.GetFiles(folder, "KaseyaD.ini", SearchOption.AllDirectories))
                .FirstOrDefault();
        }
    }
}
