/*
 * HTTP client for the bulk more-like-this endpoint. MoreLikeThisBulkAsync posts the requested
 * product group ids as strings, parses the JSON array that comes back, and builds a map from each
 * numeric id to its valid related ids. Every failure path returns an empty dictionary, never null:
 * no response, a non-success status, or a JSON read error. Callers treat an empty dictionary as a
 * sign to leave the cache and file unchanged.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.Products.MoreLikeThis;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Products.ProductReelsApi
{
    public class ProductReelsApiClient : IProductReelsApiClient
    {
        private readonly IKioskConfiguration _kioskConfiguration;
        private readonly IHttpService _httpService;
        private readonly ILogger<ProductReelsApiClient> _logger;

        public ProductReelsApiClient(IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration, IHttpService httpService, ILogger<ProductReelsApiClient> logger)
        {
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            _httpService = httpService;
            _logger = logger;

            // A configured timeout of 0 keeps the HTTP service's existing timeout.
            if (_kioskConfiguration.KioskClientDefault.ProductReelsApiTimeout != 0)
            {
                _httpService.Timeout = _kioskConfiguration.KioskClientDefault.ProductReelsApiTimeout;
            }
        }

        public async Task<ConcurrentDictionary<long, List<long>>> MoreLikeThisBulkAsync(List<long> productGroupIds)
        {
            ConcurrentDictionary<long, List<long>> result = new ConcurrentDictionary<long, List<long>>();
            List<string> productGroupIdStrings = new List<string>();
            // The endpoint takes ids as strings, so each long is converted, for example 42 becomes
            // "42".
            productGroupIds.ForEach(x => productGroupIdStrings.Add(x.ToString()));

            // Serialised as a body of the form {"productIds": ["42", ...]}.
            var content = new
            {
                productIds = productGroupIdStrings
            };

            var response = await _httpService.SendRequest(_kioskConfiguration.KioskClientDefault.ProductReelsApiUrl, "products/reels/bulkmorelikethis", content, HttpMethod.Post);

            if (response == null)
            {
                _logger.LogErrorWithSource($"Call to bulkmorelikethis returned no response!", nameof(MoreLikeThisBulkAsync));
                return result;
            }

            // The body is read even for failure statuses so that it can be included in the error
            // log.
            string responseJson = response.Content != null ? await response.Content.ReadAsStringAsync() : string.Empty;

            if (response.IsSuccessStatusCode)
            {
                List<BulkMoreLikeThisResponse> bulkMoreLikeThisResponse;

                try
                {
                    // A JSON body of null deserialises to null, which is replaced with an empty
                    // list.
                    bulkMoreLikeThisResponse = JsonConvert.DeserializeObject<List<BulkMoreLikeThisResponse>>(responseJson) ?? new List<BulkMoreLikeThisResponse>();
                }
                catch (JsonReaderException jsonReaderException)
                {
                    _logger.LogCriticalWithSource(jsonReaderException, $"Exception deserializing bulkmorelikethis list!", nameof(MoreLikeThisBulkAsync));
                    bulkMoreLikeThisResponse = new List<BulkMoreLikeThisResponse>();
                }

                foreach (var productGroupIdResponse in bulkMoreLikeThisResponse)
                {
                    // Entries with no related ids are skipped, so those product groups stay absent
                    // from the result and the cache.
                    if (productGroupIdResponse.MoreLikeThisTitles != null && productGroupIdResponse.MoreLikeThisTitles.Any())
                    {
                        List<long> productGroupIdMLT = new List<long>();
                        foreach (var moreLikeThisProductGroupId in productGroupIdResponse.MoreLikeThisTitles)
                        {
                            long numericProductGroupId;

                            // Only positive numbers are kept. For example,
                            // ["12","abc","0","-5","34"] becomes [12, 34]. If none survive, the
                            // entry is still added with an empty list.
                            if (long.TryParse(moreLikeThisProductGroupId, out numericProductGroupId) && numericProductGroupId > 0)
                            {
                                productGroupIdMLT.Add(numericProductGroupId);
                            }
                        }

                        // Entries whose own id is not numeric are dropped. For a duplicate id,
                        // TryAdd keeps the first list.
                        if (long.TryParse(productGroupIdResponse.ProductGroupId, out long productGroupId))
                        {
                            result.TryAdd(productGroupId, productGroupIdMLT);
                        }
                    }
                }
            }
            else
            {
                _logger.LogErrorWithSource($"Call to bulkMoreLikeThis returned status: {response.StatusCode}, content: {responseJson}", nameof(MoreLikeThisBulkAsync));
            }

            return result;
        }
    }
}
