// Stand-in for Swashbuckle 5's configuration calls (Swashbuckle.Application; Swashbuckle.Core is not served): the
// calls that 028's APIService makes are accepted, and no documentation or Swagger UI is served.
using System;
using System.Web.Http;

namespace Swashbuckle.Application
{
    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, Action<SwaggerDocsConfig> configure)
        {
            configure?.Invoke(new SwaggerDocsConfig());
            return new SwaggerEnabledConfiguration();
        }
    }

    public class SwaggerDocsConfig
    {
        public void SingleApiVersion(string version, string title)
        {
        }

        public void DescribeAllEnumsAsStrings(bool camelCase = false)
        {
        }

        public void IncludeXmlComments(string filePath)
        {
        }
    }

    public class SwaggerEnabledConfiguration
    {
        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure)
        {
            configure?.Invoke(new SwaggerUiConfig());
        }
    }

    public class SwaggerUiConfig
    {
        public void DisableValidator()
        {
        }

        public void DocExpansion(DocExpansion docExpansion)
        {
        }
    }

    public enum DocExpansion
    {
        None,
        List,
        Full
    }
}
