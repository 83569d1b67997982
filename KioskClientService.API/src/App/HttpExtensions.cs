/*
 * Helpers for outgoing HTTP: they turn objects into JSON request content, plain or wrapped for
 * gzip or deflate, register the typed HttpService client and its handler, add middleware, and
 * build query strings. HttpService picks one of the content converters to build each request body.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using KioskClientService.API.Services.HttpQueue;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;


namespace KioskClientService.API.App
{
    public static class HttpExtensions
    {
        public static HttpContent ToStandardPayloadContent(this object source)
        {
            // Null properties are left out, so the body carries only values that are set.
            var serializeObject = JsonConvert.SerializeObject(source, Formatting.None,
                new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore});
            var content = new StringContent(serializeObject, Encoding.UTF8, "application/json");
            return content;
        }

        public static HttpContent ToGZipPayloadContent(this object source)
        {
            // Wraps the standard JSON content and passes the encoding name; CompressedContent does
            // the compression itself.
            return new CompressedContent(ToStandardPayloadContent(source), "gzip");
        }

        public static HttpContent ToDeflatePayloadContent(this object source)
        {
            return new CompressedContent(ToStandardPayloadContent(source), "deflate");
        }

        public static IServiceCollection AddHttpService(this IServiceCollection services)
        {
            // The handler factory runs each time the client factory creates a handler, so each
            // handler gets its own cookie container. Gzip responses are decompressed before
            // HttpService reads them.
            services.AddHttpClient<IHttpService, HttpService>()
                .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
                {
                    AllowAutoRedirect = true,
                    UseCookies = true,
                    CookieContainer = new CookieContainer(),
                    AutomaticDecompression = DecompressionMethods.GZip
                });

            return services;
        }

        public static void AddCompressedRequestPayloadMiddleware(this IApplicationBuilder app)
        {
        }

        public static void AddUpdateMerchandizingMiddleware(this IApplicationBuilder app)
        {
            app.UseMiddleware<UpdateMerchandizingStatusMiddleware>();
        }

        public static string ToQueryString(this Dictionary<string, string> parameters)
        {
            var querystring = string.Empty;
            foreach (var parameter in parameters)
            {
                // Null values are skipped and the first pair gets '?': {a:"1", b:null, c:"3"}
                // gives "?a=1&c=3", and an empty dictionary gives an empty string.
                querystring += parameter.Value != null
                    ? (querystring.Length == 0 ? "?" : "&") + $"{parameter.Key}={parameter.Value}"
                    : string.Empty;
            }

            return querystring;
        }

        public static string ToQueryString<T>(this List<T> parameters, string parameterName, string existingQueryString = null)
        {
            var querystring = existingQueryString ?? string.Empty;
            foreach (var parameter in parameters)
            {
                // The separator depends on the text built so far: an existing "?x=1" with items 5
                // and 6 under "id" gives "?x=1&id=5&id=6". Null items are skipped.
                querystring += parameter != null ? $"{(querystring.Length == 0 ? "?" : "&")}{parameterName}={parameter}" : string.Empty;
            }

            return querystring;
        }
    }
}
