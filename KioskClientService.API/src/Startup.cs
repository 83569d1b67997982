/*
 * Sets up the ASP.NET Core host for the kiosk client API. ConfigureServices runs first and fills
 * the container: MVC with Newtonsoft JSON, a logging wrapper around the automatic 400 response for
 * invalid models, Swagger, bound settings and the kiosk service and job registrations. Configure
 * then receives IApplicationSettings and the kiosk configuration from that container and orders
 * the middleware. It schedules the recurring background jobs through Coravel and ends by logging a
 * chosen set of settings for diagnostics.
 */
using KioskClientService.API.Ads;
using KioskClientService.API.App;
using KioskClientService.API.Models;
using KioskClientService.API.Services;
using KioskClientService.API.Services.Ads;
using KioskClientService.API.Services.Ads.AdServer;
using KioskClientService.API.Services.Analytics;
using KioskClientService.API.Services.Analytics.KioskDataService;
using KioskClientService.API.Services.Analytics.Vistar;
using KioskClientService.API.Services.App;
using KioskClientService.API.Services.Authentication;
using KioskClientService.API.Services.Campaign;
using KioskClientService.API.Services.Campaigns;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.CustomerProfile;
using KioskClientService.API.Services.Data;
using KioskClientService.API.Services.DataTableService;
using KioskClientService.API.Services.Dual;
using KioskClientService.API.Services.Encryption;
using KioskClientService.API.Services.HttpQueue;
using KioskClientService.API.Services.Inventory;
using KioskClientService.API.Services.Inventory.API;
using KioskClientService.API.Services.Installer;
using KioskClientService.API.Services.Kiosk;
using KioskClientService.API.Services.KioskEngineApi;
using KioskClientService.API.Services.Loyalty;
using KioskClientService.API.Services.Marketing;
using KioskClientService.API.Services.Personalization;
using KioskClientService.API.Services.Planograms;
using KioskClientService.API.Services.Pricing;
using KioskClientService.API.Services.ProductCatalog;
using KioskClientService.API.Services.ProductGroup;
using KioskClientService.API.Services.Products.MoreLikeThis;
using KioskClientService.API.Services.Products.ProductReelsApi;
using KioskClientService.API.Services.ProfileData;
using KioskClientService.API.Services.Promotion;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.Services.Session;
using KioskClientService.API.Services.Subscription;
using KioskClientService.API.Services.TestData;
using KioskClientService.API.Services.Transaction;
using KioskClientService.API.Services.Transaction.API;
using KioskClientService.API.Services.UpdateClientServiceApi;
using KioskClientService.API.Services.Utilities;
using KioskClientService.API.Services.WelcomeScreen;
using KioskClientService.API.Vistar;
using Coravel;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace KioskClientService.API
{
    public class Startup
    {
        /// <summary>
        /// The host passes in the built configuration, which is kept so ConfigureServices can bind
        /// sections from it.
        /// </summary>
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        /// <summary>
        /// The host calls this before Configure. A singleton lives for the whole process and is
        /// shared by every request and job, while a scoped service is created once per scope.
        /// </summary>
        public void ConfigureServices(IServiceCollection services)
        {
            services                
                .AddMvc(options =>
                {
                    options.AddLoggingActionFilter();
                    // The app.UseMvc call in Configure needs endpoint routing turned off; with it
                    // on, MVC refuses UseMvc when the app starts.
                    options.EnableEndpointRouting = false;
                })
                .SetCompatibilityVersion(CompatibilityVersion.Version_2_2)
                .AddNewtonsoftJson(options =>
                {
                    // Enums are written as their member names rather than numbers, and names are
                    // accepted when reading.
                    options.SerializerSettings.Converters.Add(new StringEnumConverter());
                    options.SerializerSettings.Converters.Add(new ControlListConverter());

                    //Do not serialize null fields
                    options.SerializerSettings.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
                });


            // PostConfigure runs after every Configure call for ApiBehaviorOptions, so the factory
            // captured here is the one MVC already set up. Wrapping it keeps the default 400 body
            // and only adds logging.
            services.PostConfigure<ApiBehaviorOptions>(options =>
            {
                var builtInFactory = options.InvalidModelStateResponseFactory;

                // Called when automatic model validation fails on an API controller, before the
                // action runs. The built-in result is built first, so the response is the same
                // whether or not the logging below succeeds.
                options.InvalidModelStateResponseFactory = context =>
                {
                    var result = builtInFactory(context);

                    // The logger comes from the request's services because none is available while
                    // services are still being registered.
                    var logger = context.HttpContext.RequestServices.GetRequiredService<ILogger<Startup>>();

                    try
                    {
                        //controller name and action name
                        var actionDescriptor = (ControllerActionDescriptor)context.ActionDescriptor;

                        var controllerName = actionDescriptor.ControllerName.Trim();

                        var actionName = actionDescriptor.ActionName.Trim();

                        logger.LogInformation("START: " + controllerName + "." + actionName);

                        //metadata about the problem - collection of error messages
                        var validationProblemDetails = (result as BadRequestObjectResult)?.Value?.ToJson();

                        // For example, errors "Name is required" and "Qty out of range" become
                        // "Name is required; Qty out of range".
                        var reasonMessage = !string.IsNullOrEmpty(validationProblemDetails) ? validationProblemDetails : 
                            string.Join("; ", context.ModelState.Values.SelectMany(x => x.Errors).Select(x => x.ErrorMessage));

                        logger.LogError($"{controllerName}.{actionName},ValidationProblemDetails={reasonMessage}");

                        logger.LogInformation($"END: {controllerName}.{actionName},statuscode={HttpStatusCode.BadRequest}");
                    }
                    catch (System.Exception ex)
                    {
                        logger?.LogError(ex, "Exception in logging of badrequest"); // Don't mask the original exception
                    }


                    // The built-in result is returned whatever happened in the logging block.
                    return result;
                };
            });

            services.AddSwaggerGen(c =>
            {
                c.SwaggerDoc("v1", new OpenApiInfo { Title = "Kiosk Client API", Version = "v1" });
                // Full type names are used as schema ids, so two model classes with the same short
                // name in different namespaces do not collide in the Swagger document.
                c.CustomSchemaIds(x => x.FullName);
            });

            // Binds the AppSettings configuration section onto AppSettings, so it can be read
            // through the options system.
            services.Configure<AppSettings>(Configuration.GetSection("AppSettings"));
            services.AddSingleton<IApplicationSettings, ApplicationSettings>();

            services.AddKioskConfiguration(Configuration);

            // Resolved by interface from the scheduler set up in Configure.
            services.AddScoped<IConfigurationJob, ConfigurationJob>();
            services.AddScoped<IApplicationConfiguration, ApplicationConfiguration>();

            services.AddHttpService();
            services.AddHttpQueueService();
            // Each of these singletons is one instance for the process, so any state it holds is
            // shared by every request and every scheduled job that uses it.
            services.AddSingleton<IApplicationControl, ApplicationControl>();
            services.AddSingleton<IStoreService, StoreService>();
            services.AddSingleton<IAnalyticsQueue, AnalyticsQueue>();

            services.AddSingleton<IMoreLikeThisData, MoreLikeThisData>();
            services.AddSingleton<IMoreLikeThisCache, MoreLikeThisCache>();

            services.AddSingleton<IPersistentDataCacheService, PersistentDataCacheService>();

            // Registers Coravel's scheduler. Every job type scheduled in Configure also has to be
            // resolvable from the container.
            services.AddScheduler();
            services.AddScoped<IAnalyticsService, AnalyticsService>();
            services.AddScoped<IApplicationService, ApplicationService>();
            services.AddScoped<ISessionService, SessionService>();

            services.AddScoped<IAdService, AdServerService>();
            services.AddScoped<IAdServerClient, AdServerClient>();
            services.AddScoped<IAssetService, AssetService>();

            services.AddScoped<IVistarAPIClient, VistarAPIClient>();
            services.AddScoped<IAdServerAnalyticsClient, AdServerAnalyticsClient>();

            services.AddScoped<IKioskDataServiceClient, KioskDataServiceClient>();
            services.AddScoped<IProductReelsApiClient, ProductReelsApiClient>();

            services.AddScoped<IUpdateClientServiceClient, UpdateClientServiceClient>();

            services.AddScoped<IMoreLikeThisService, MoreLikeThisService>();
            services.AddScoped<IPersonalizationService, PersonalizationService>();

            services.AddScoped<ITestDataService, TestDataService>();

            services.AddScoped<IPersonalizationService, PersonalizationService>();

            services.AddScoped<IInventoryApiClient, InventoryApiClient>();
            services.AddScoped<IInventoryService, InventoryService>();

            services.AddScoped<IQRCodeUtilitiesService, QRCodeUtilitiesService>();

            services.AddScoped<ITransactionApiClient, TransactionApiClient>();
            services.AddScoped<ITransactionService, TransactionService>();

            services.AddScoped<IProductGroupSortOrderService, ProductGroupSortOrderService>();
            // This job is registered by its concrete type because Configure schedules it by that
            // type, not by an interface.
            services.AddScoped<ProductGroupSortOrderJob>();

            services.AddProxyApiService();
            services.AddScoped<IAuthenticationService, AuthenticationService>();

            services.AddScoped<IInstallerService, InstallerService>();

            services.AddScoped<IMarketingService, MarketingService>();
            services.AddScoped<ISubscriptionService, SubscriptionService>();
            services.AddScoped<SubscriptionJob>();

            services.AddScoped<IEncryptionService, EncryptionService>();

            services.AddPromotionService();

            services.AddKioskEngineApiService();

            services.AddScoped<ICustomerProfileService, CustomerProfileService>();

            services.AddPricingService();
            services.AddPricingJob();

            services.AddPlanogramService();
            services.AddSyncPlanogramsJob();

            services.AddCampaignService();

            services.AddWelcomeScreenAssets();

            //Loyalty
            services.AddLoyaltyService();

            //Data Service
            services.AddDataService();

            services.AddMemoryCache();

            services.AddKioskService();

            services.AddDualService();

            services.AddProductCatalogService();

            services.AddProfileDataService();

            services.AddDataTableService();
        }
    
        /// <summary>
        /// The extra parameters are resolved from the container filled in ConfigureServices. The
        /// order of the middleware calls below is the order a request passes through them.
        /// </summary>
        public void Configure(IApplicationBuilder app, IHostingEnvironment env, ILogger<Startup> logger, IApplicationSettings applicationSettings, IOptionsSnapshotKioskConfiguration kioskConfigiuration)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                //// The default HSTS value is 30 days. You may want to change this for production scenarios, see https://aka.ms/aspnetcore-hsts
                app.UseHsts();
            }

            // Added ahead of the rest of the pipeline, so it wraps the middleware and MVC added
            // after it.
            app.ConfigureExceptionMiddleware();

            // ASP.NET Core 2.2's JSON input formatter left the request body rewindable; the replay
            // queue (HttpRequestMetadata.FromHttpRequest) reads it again after model binding.
            app.Use((context, next) =>
            {
                // EnableBuffering makes the request body seekable so it can be read more than
                // once. It has to run before anything reads the body, which is why it comes before
                // the payload middleware and MVC.
                context.Request.EnableBuffering();
                return next();
            });

            app.AddCompressedRequestPayloadMiddleware();

            app.AddUpdateMerchandizingMiddleware();

            app.UseHttpsRedirection();

            // Serves the document named "v1" in AddSwaggerGen at /swagger/v1/swagger.json, the
            // path the UI below points at.
            app.UseSwagger();
            app.UseSwaggerUI(c =>
            {
                c.SwaggerEndpoint("/swagger/v1/swagger.json", "My API V1");
            });

            // The jobs are scheduled on the root service provider once, at startup.
            app.ApplicationServices.UseScheduler(scheduler =>
            {
                var random = new Random();

                scheduler.Schedule<IConfigurationJob>().Cron("*/3 * * * *").PreventOverlapping("kiosk");
                scheduler.Schedule<ProductGroupSortOrderJob>().Cron("*/10 * * * *").PreventOverlapping("kiosk");
                scheduler.Schedule<SubscriptionJob>().Cron("*/5 * * * *").PreventOverlapping("kiosk");
                scheduler.Schedule<PricingJob>().Cron("*/5 * * * *").PreventOverlapping("kiosk");
                scheduler.Schedule<KioskClientService.API.Services.Planograms.SyncPlanogramsJob>().Cron("*/5 * * * *").PreventOverlapping("kiosk");
                // This job has no overlap key, so a new run can start every 15 seconds even while
                // the previous run is still going.
                scheduler.Schedule<CampaignJob>().EveryFifteenSeconds();
                // Runs every minute and shares the "kiosk" key, so it is the job most often due at
                // the same time as the others.
                scheduler.Schedule<IProfileDataJob>().Cron("*/1 * * * *").PreventOverlapping("kiosk");

                logger.LogInformation("Scheduling ConfigurationJob at */3");
                logger.LogInformation("Scheduling ProductGroupSortOrderJob at */10");
                logger.LogInformation("Scheduling SubscriptionJob at */5");
                logger.LogInformation("Scheduling PricingJob at */5 + a random 0 - 5 minutes");
                logger.LogInformation("Scheduling SyncPlanogramsJob at */5");
                logger.LogInformation("Scheduling CampaignJob every 15 seconds");
                logger.LogInformation("Scheduling ProfileDataJob at */1");
            });

            // MVC comes last, so every middleware above has already handled the request before a
            // controller runs.
            app.UseMvc();

            // Runs once, after the pipeline and the scheduler are set up.
            LogAppSettings(logger, applicationSettings, kioskConfigiuration);
        }

        /// <summary>
        /// Log setting we care about.
        /// This is not meant to list all app settings, just thos imporant to diagnostics
        /// </summary>
        private void LogAppSettings(ILogger<Startup> logger, IApplicationSettings applicationSettings, IOptionsSnapshotKioskConfiguration kioskConfigiuration)
        {
            var appSettings = applicationSettings.AppSettings;

            // The assembly version is logged so that log output can be matched to a build.
            logger.LogInformation($"Assembly Version: {this.GetType().Assembly.GetName().Version}");

            logger.LogInformation($"AppSettings - DataFilePath: {appSettings.DataFilePath}");
            logger.LogInformation($"AppSettings - ServiceUrl: {appSettings.ServiceUrl}");

            logger.LogInformation($"AppSettings - UpdateManagerAddress: {appSettings.UpdateManagerAddress}");
            logger.LogInformation($"AppSettings - UpdateManagerPort: {appSettings.UpdateManagerPort}");

            ConfigLogParameters logParameters = null;
            // With no proxy URL in the kiosk configuration, that setting is left out of the
            // configuration log and the default proxy URL from AppSettings is logged instead.
            if (string.IsNullOrEmpty(kioskConfigiuration.KioskClientProxyApi.ProxyApiUrl))
            {
                //don't log ProxyApiUrl
                logParameters = new ConfigLogParameters
                {
                    ExcludeSettings = new List<(string, string)>
                    {
                        (nameof(KioskClientProxyApi), nameof(KioskClientProxyApi.ProxyApiUrl))
                    }
                };

                logger.LogInformation($"AppSettings - DefaultProxyServiceUrl: {appSettings.DefaultProxyServiceUrl}"); //this is probably empty
            }

            // The kiosk configuration writes its own log. When a proxy URL is set, logParameters
            // stays null and no exclusion is passed.
            kioskConfigiuration.Log(logParameters);
        }
    }
}
