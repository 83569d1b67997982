using System.Web.Script.Serialization;

namespace Brarito.Core
{
    public class JavaScriptConverterRegistry
    {
        private JavaScriptConverterRegistry()
        {
        }

        public static JavaScriptConverterRegistry Instance
        {
            get { return Singleton<JavaScriptConverterRegistry>.Instance; }
        }

        public JavaScriptSerializer GetSerializer()
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        }
    }
}
