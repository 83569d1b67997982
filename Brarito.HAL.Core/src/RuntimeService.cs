using System.IO;
using System.Reflection;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// Gives the directory of the assembly that holds this class, as a base for finding files
    /// stored beside it.
    /// </summary>
    public class RuntimeService
    {
        public static RuntimeService Instance
        {
            get { return Singleton<RuntimeService>.Instance; }
        }

        public string AssemblyDirectory
        {
            get { return Path.GetDirectoryName(typeof(RuntimeService).Assembly.Location); }
        }
    }
}
