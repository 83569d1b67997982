/*
 * Registers ProxyApi as the scoped IProxyApi, so each service scope gets its own instance. It also
 * appends a gzip Accept-Encoding header to header lists.
 */
using KioskClientService.API.App;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProxyApi
{
    public static class ProxyExtensions
    {
        public static IServiceCollection AddProxyApiService(this IServiceCollection services)
        {
            return services.AddScoped<IProxyApi, ProxyApi>();
        }

        public static List<Header> AddCompression(this List<Header> headers)
        {
            // A null list becomes a new one. The same list is changed and returned, so calling
            // this twice adds the header twice.
            if(headers==null)
                headers = new List<Header>();
            headers.Add(new Header("Accept-Encoding", "gzip"));
            return headers;
        }
    }
}
