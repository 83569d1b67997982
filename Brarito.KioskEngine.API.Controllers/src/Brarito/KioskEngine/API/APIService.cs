/*
 * Starts a self-hosted Web API server at the base URL read from the configuration service, mapping
 * attribute-routed controllers and serving generated Swagger documentation with a browsable UI.
 * Initialize builds the whole configuration first, then opens the server on a thread-pool task, so
 * the caller returns before the server is listening.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.SelfHost;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Swashbuckle.Application;

namespace Brarito.KioskEngine.API
{
    public class APIService : IApiService
    {
        #region Methods

        public void Initialize()
        {
            // If the service locator or the configuration service is null, the URL is null and is
            // passed on unchanged to the host configuration.
            var kioskEngineApiServiceBaseUrl = ServiceLocator.Instance?.GetService<IConfiguration>()?.KioskEngineApiServiceBaseUrl;
            LogHelper.Instance.Log($"Starting APIService: {kioskEngineApiServiceBaseUrl}");
            var config = new HttpSelfHostConfiguration(kioskEngineApiServiceBaseUrl);
            // No conventional route table is registered, so only controllers that declare [Route]
            // attributes, such as the shopping cart endpoint, are reachable.
            config.MapHttpAttributeRoutes();
            
            // Below uses https://www.nuget.org/packages/Swashbuckle/ to expose the /swagger/ UI
            config.EnableSwagger(c =>
            {
                c.SingleApiVersion("v1", "Brarito.KioskEngine.API");
                c.DescribeAllEnumsAsStrings(false);
                var location = Assembly.GetExecutingAssembly()?.Location;
                // The comments file is looked for beside the assembly with the extension swapped,
                // e.g. Brarito.KioskEngine.API.dll becomes Brarito.KioskEngine.API.xml; when it is
                // absent the docs just lack descriptions.
                var commentsFile = Path.ChangeExtension(location, ".xml");
                if (File.Exists(commentsFile))
                {
                    c.IncludeXmlComments(commentsFile);
                }
            }).EnableSwaggerUi(x =>
            {
                x.DisableValidator();
                x.DocExpansion(DocExpansion.List);
            });
            
            // Non-blocking start since HttpSelfHostServer.OpenAsync blocks until the server starts
            Task.Run(async () =>
            {
                // The success message is logged only after OpenAsync completes.
                await new HttpSelfHostServer(config).OpenAsync();
                LogHelper.Instance.Log("API Service started successfully");
            });
        }
      
        #endregion
    }
}
