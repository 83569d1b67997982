using System.Reflection;

namespace Brarito.Core
{
    public static class AssemblyInfoHelper
    {
        public static string GetProductName(Assembly assembly)
        {
            var attribute = assembly.GetCustomAttribute<AssemblyProductAttribute>();
            return attribute == null ? null : attribute.Product;
        }

        public static string GetVersion(Assembly assembly)
        {
            return assembly.GetName().Version.ToString();
        }

        public static string GetCopyright(Assembly assembly)
        {
            var attribute = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>();
            return attribute == null ? null : attribute.Copyright;
        }
    }
}
