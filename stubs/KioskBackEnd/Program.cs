// Stands in for the back-ends that 013 (KioskClientService.API) calls: the cloud proxy API under
// /proxy, inventory API /inventory, transaction API /transaction, kiosk-data service /kioskdata,
// product reels /reels, update client service /updateclient and ad server /adserver, and the kiosk services'
// message endpoint /kioskservices that the engine's proxies post to; customer offers, return promo checks,
// broker registrations, setting changes and promotion codes are answered from what it keeps.
// It keeps what it is given: PUT /_data/{path} stores the document that GET {path} answers (a
// document stored for {path}?{query} answers that query only; a stored document also answers
// a POST to {path}); every POST body is kept and listed by
// GET /_sent/{path}. Payment is not rebuilt: authorizations answer unpaid unless a document was
// stored for their path.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace KioskBackEnd
{
    public static class Program
    {
        private static readonly ConcurrentDictionary<string, (byte[] Body, string ContentType)> Data = new ConcurrentDictionary<string, (byte[], string)>(StringComparer.OrdinalIgnoreCase);
        private static readonly ConcurrentDictionary<string, List<JsonNode>> Sent = new ConcurrentDictionary<string, List<JsonNode>>(StringComparer.OrdinalIgnoreCase);
        private static readonly ConcurrentDictionary<long, DateTime> RegisteredKiosks = new ConcurrentDictionary<long, DateTime>();
        private static DateTime s_settingChangesAskedOn = DateTime.MinValue;

        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        /// <summary>
        /// The stand-in's web application, listening on --urls (default http://localhost:9010).
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://localhost:9010");
            builder.Services.AddRequestDecompression();
            var app = builder.Build();
            app.UseRequestDecompression();

            app.MapPut("/_data/{**path}", async (string path, HttpRequest request) =>
            {
                Data[path + request.QueryString] = (await ReadBytes(request), request.ContentType ?? "application/json");
                return Results.NoContent();
            });
            app.MapDelete("/_data/{**path}", (string path) => Data.TryRemove(path, out _) ? Results.NoContent() : Results.NotFound());
            app.MapGet("/_sent/{**path}", (string path) => Results.Json(Sent.TryGetValue(path, out var list) ? list.ToArray() : Array.Empty<JsonNode>()));

            app.MapPost("/proxy/api/cms/campaign/kiosk/{kioskId}", (HttpRequest request, JsonNode body) => Campaigns(request, body));
            app.MapPost("/proxy/api/promotion/promocodevalidation", (HttpRequest request, JsonNode body) => PromoCode(request, body));
            app.MapPost("/proxy/api/loyalty/{estimate:regex(^estimate(accrual|redemption)$)}", (HttpRequest request, JsonNode body) => LoyaltyEstimate(request, body));
            app.MapPost("/proxy/api/product/bytitleids", (HttpRequest request, JsonNode body) => ProductsByTitleIds(request, body));
            app.MapPost("/proxy/api/inventory/kiosktitlescount", (HttpRequest request, JsonNode body) => KioskTitlesCount(request, body));
            app.MapPost("/updateclient/api/dataupdate/changes", (HttpRequest request, JsonNode body) => DataUpdateChanges(request, body));
            app.MapGet("/updateclient/api/configuration/settingvalues/changes", () => SettingChanges());
            app.MapPost("/updateclient/api/Broker/{action:regex(^(Register|UnRegister|Ping)$)}", (string action, HttpRequest request, JsonNode body) => Broker(action, request, body));
            app.MapPost("/fraud/{**path}", (HttpRequest request, JsonNode body) => Delivered(request, body));
            app.MapPost("/kioskdata/api/KioskData/AddKioskSessionJson", (HttpRequest request, JsonNode body) => Delivered(request, body));
            app.MapPost("/kioskservices/{**rest}", async (HttpRequest request) => KioskServicesMessage(request, (await request.ReadFormAsync())["payload"]));
            app.MapPost("/reels/products/reels/bulkmorelikethis", (HttpRequest request, JsonNode body) => MoreLikeThis(request, body));
            app.MapPost("/transaction/api/customeroffers", (HttpRequest request, JsonNode body) => CustomerOffers(request, body));
            app.MapGet("/transaction/api/transaction/return/{barcode}/promocheck", (string barcode) => ReturnPromoCheck(barcode));

            app.MapGet("/{**path}", (string path, HttpRequest request) =>
                Data.TryGetValue(path + request.QueryString, out var doc) || Data.TryGetValue(path, out doc) ? Results.Bytes(doc.Body, doc.ContentType) : Results.NotFound());
            app.MapPost("/{**path}", async (string path, HttpRequest request) => Acknowledge(path, await Keep(request)));

            return app;
        }

        private static async Task<byte[]> ReadBytes(HttpRequest request)
        {
            using (var buffer = new MemoryStream())
            {
                await request.Body.CopyToAsync(buffer);
                return buffer.ToArray();
            }
        }

        private static async Task<JsonNode> Keep(HttpRequest request)
        {
            var bytes = await ReadBytes(request);
            JsonNode body;
            try
            {
                body = bytes.Length == 0 ? null : JsonNode.Parse(bytes);
            }
            catch (System.Text.Json.JsonException)
            {
                body = JsonValue.Create(System.Text.Encoding.UTF8.GetString(bytes));
            }
            return Keep(request, body);
        }

        private static JsonNode Keep(HttpRequest request, JsonNode body)
        {
            var list = Sent.GetOrAdd(request.Path.Value.TrimStart('/'), _ => new List<JsonNode>());
            lock (list)
            {
                list.Add(body?.DeepClone());
            }
            return body;
        }

        private static JsonNode Stored(string path)
        {
            return Data.TryGetValue(path, out var doc) ? JsonNode.Parse(doc.Body) : null;
        }

        private static object Get(JsonNode node, string name)
        {
            return (node as JsonObject)?.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        /// <summary>
        /// A stored answer for the path is returned with the caller's message id; otherwise the
        /// post is acknowledged, and an authorization is answered as not paid.
        /// </summary>
        private static IResult Acknowledge(string path, JsonNode body)
        {
            var answer = Stored(path) as JsonObject ?? new JsonObject();
            if (Get(body, "MessageId") is JsonNode messageId)
            {
                answer["MessageId"] = messageId.DeepClone();
            }
            if (Stored(path) == null)
            {
                var authorization = path.StartsWith("transaction/api/transaction/", StringComparison.OrdinalIgnoreCase) && path.Contains("authorize", StringComparison.OrdinalIgnoreCase);
                answer["Success"] = !authorization;
                if (authorization)
                {
                    answer["KioskTransactionSuccess"] = false;
                }
            }
            return Results.Json(answer);
        }

        /// <summary>
        /// The settings stored under updateclient/api/configuration/settingvalues (a list, each with its ModifiedOn)
        /// that changed since the last time the changes were asked for, as SettingValues.
        /// </summary>
        private static IResult SettingChanges()
        {
            DateTime askedOn = s_settingChangesAskedOn;
            s_settingChangesAskedOn = DateTime.UtcNow;
            var settings = (Stored("updateclient/api/configuration/settingvalues") as JsonArray) ?? new JsonArray();
            var changed = settings.Where(s => (Get(s, "ModifiedOn") as JsonNode)?.GetValue<DateTime>().ToUniversalTime() > askedOn);
            return Results.Json(new JsonObject { ["SettingValues"] = new JsonArray(changed.Select(s => s.DeepClone()).ToArray()) });
        }

        /// <summary>
        /// The broker service's registrations by kiosk id: Register keeps the kiosk, UnRegister takes it away (not
        /// found when it was not registered); a Ping is kept and answered.
        /// </summary>
        private static IResult Broker(string action, HttpRequest request, JsonNode body)
        {
            Keep(request, body);
            long kioskId = (Get(body, "KioskId") as JsonNode)?.GetValue<long>() ?? 0;
            if (action == "Register")
                RegisteredKiosks[kioskId] = DateTime.UtcNow;
            else if (action == "UnRegister" && !RegisteredKiosks.TryRemove(kioskId, out _))
                return Results.NotFound();
            return Results.Ok();
        }

        /// <summary>
        /// A message the engine's fraud (002) and kiosk data (027) proxies deliver: kept, and answered as they read
        /// a delivery.
        /// </summary>
        private static IResult Delivered(HttpRequest request, JsonNode body)
        {
            Keep(request, body);
            return Results.Json(new JsonObject { ["success"] = true });
        }

        /// <summary>
        /// A message of the kiosk services (a form's payload: URL-encoded JSON), kept under kioskservices/{MessageType}
        /// and answered URL-encoded: the document stored for its type, successful; a DiscountCodeValidation is
        /// successful with the document stored under kioskservices/promotion/codes/{Code}, else refused as InvalidCode.
        /// </summary>
        private static IResult KioskServicesMessage(HttpRequest request, string payload)
        {
            JsonNode message = JsonNode.Parse(payload);
            string type = (Get(message, "MessageType") as JsonNode)?.ToString();
            var list = Sent.GetOrAdd("kioskservices/" + type, _ => new List<JsonNode>());
            lock (list)
            {
                list.Add(message.DeepClone());
            }
            JsonObject answer;
            if (type == "DiscountCodeValidation")
            {
                var code = Stored("kioskservices/promotion/codes/" + Get(message, "Code"));
                answer = code as JsonObject ?? new JsonObject { ["Errors"] = new JsonArray(new JsonObject { ["Code"] = "InvalidCode" }) };
                answer["Success"] = code != null;
            }
            else
            {
                answer = Stored("kioskservices/" + type) as JsonObject ?? new JsonObject();
                answer["Success"] = true;
            }
            return Results.Text(System.Net.WebUtility.UrlEncode(answer.ToJsonString()), "text/plain");
        }

        /// <summary>
        /// The stored campaigns are sent only when they changed after the caller's last sync time;
        /// otherwise 208 Already Reported.
        /// </summary>
        private static IResult Campaigns(HttpRequest request, JsonNode body)
        {
            Keep(request, body);
            var stored = Stored(request.Path.Value.TrimStart('/')) as JsonObject;
            if (stored == null)
            {
                return Results.Json(new { LastSyncTime = (DateTime?)null, InCarts = new object[0], StartScreens = new object[0] });
            }

            var lastSync = (Get(body, "LastSyncTime") as JsonNode)?.GetValue<DateTime?>();
            var changed = (Get(stored, "LastSyncTime") as JsonNode)?.GetValue<DateTime>();
            if (lastSync.HasValue && changed.HasValue && lastSync.Value >= changed.Value)
            {
                return Results.StatusCode(StatusCodes.Status208AlreadyReported);
            }
            return Results.Json(stored);
        }

        /// <summary>
        /// A code is valid when a document is stored for it under proxy/api/promotion/codes/{code}.
        /// </summary>
        private static IResult PromoCode(HttpRequest request, JsonNode body)
        {
            Keep(request, body);
            var code = (Get(body, "Code") as JsonNode)?.ToString();
            var stored = code == null ? null : Stored("proxy/api/promotion/codes/" + code);
            return stored != null
                ? Results.Json(stored)
                : Results.Json(new { Error = "CodeNotValid" }, statusCode: StatusCodes.Status422UnprocessableEntity);
        }

        /// <summary>
        /// Each cart item earns its whole-dollar price times the points per dollar stored under
        /// proxy/api/loyalty/rules (1 when none is stored).
        /// </summary>
        private static IResult LoyaltyEstimate(HttpRequest request, JsonNode body)
        {
            Keep(request, body);
            var pointsPerDollar = (Get(Stored("proxy/api/loyalty/rules"), "PointsPerDollar") as JsonNode)?.GetValue<int>() ?? 1;
            var groups = (Get(Get(body, "ShoppingCart") as JsonNode, "Groups") as JsonArray) ?? new JsonArray();
            var items = groups.SelectMany(g => (Get(g, "Items") as JsonArray) ?? new JsonArray())
                .Select(i => new
                {
                    ProductId = (Get(i, "ProductId") as JsonNode)?.GetValue<long>() ?? 0,
                    Points = (int)Math.Floor((Get(Get(i, "Pricing") as JsonNode, "Price") as JsonNode)?.GetValue<decimal>() ?? 0m) * pointsPerDollar
                });
            return Results.Json(new { Items = items.ToArray() });
        }

        /// <summary>
        /// Answers the products stored under proxy/api/product/{titleId} for the title ids sent.
        /// </summary>
        private static IResult ProductsByTitleIds(HttpRequest request, JsonNode body)
        {
            Keep(request, body);
            var ids = (Get(body, "TitleIds") as JsonArray) ?? new JsonArray();
            var products = new JsonArray(ids.Select(id => Stored("proxy/api/product/" + id)).Where(p => p != null).ToArray());
            return Results.Json(new JsonObject { ["Products"] = products });
        }

        /// <summary>
        /// For each product group id sent, the titles stored under reels/products/{id}/morelikethis.
        /// </summary>
        private static IResult MoreLikeThis(HttpRequest request, JsonNode body)
        {
            Keep(request, body);
            var ids = (Get(body, "productIds") as JsonArray) ?? new JsonArray();
            var answer = ids.Select(id => new { id = id.ToString(), productIds = (Stored("reels/products/" + id + "/morelikethis") as JsonArray)?.Select(t => t.ToString()).ToArray() })
                .Where(a => a.productIds != null);
            return Results.Json(answer.ToArray());
        }

        /// <summary>
        /// Compares each record asked for with the record stored under updateclient/records/{id}
        /// (by the SHA-256 of its JSON), writes the changes to a file as the update client service
        /// does, and answers that file's name.
        /// </summary>
        private static IResult DataUpdateChanges(HttpRequest request, JsonNode body)
        {
            Keep(request, body);
            var records = new JsonArray();
            foreach (var record in (Get(body, "RecordRequests") as JsonArray) ?? new JsonArray())
            {
                var id = (Get(record, "Id") as JsonNode)?.GetValue<long>() ?? 0;
                var stored = Stored("updateclient/records/" + id);
                var data = stored?.ToJsonString();
                var hash = data == null ? null : Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(data)));
                var status = data == null ? "Deleted" : hash == (Get(record, "Hash") as JsonNode)?.ToString() ? "NoChange" : "Changed";
                records.Add(new JsonObject { ["Id"] = id, ["Hash"] = hash, ["Data"] = status == "Changed" ? data : null, ["RecordStatus"] = status });
            }

            var response = new JsonObject
            {
                ["RequestId"] = (Get(body, "RequestId") as JsonNode)?.DeepClone(),
                ["TableName"] = (Get(body, "TableName") as JsonNode)?.DeepClone(),
                ["RecordResponses"] = records
            };
            var folder = Path.Combine(Path.GetTempPath(), "KioskBackEnd", "DataUpdates");
            Directory.CreateDirectory(folder);
            var fileName = Path.Combine(folder, Guid.NewGuid() + ".json");
            File.WriteAllText(fileName, response.ToJsonString());
            return Results.Json(new { DataUpdateResponseFileName = fileName });
        }

        /// <summary>
        /// For each kiosk sent, the count of each title sent (all titles when none is sent) from the
        /// title counts stored under proxy/api/inventory/kiosk/{id}/titles.
        /// </summary>
        private static IResult KioskTitlesCount(HttpRequest request, JsonNode body)
        {
            Keep(request, body);
            var titleIds = ((Get(body, "TitleIds") as JsonArray) ?? new JsonArray()).Select(t => t.ToString()).ToList();
            var counts = ((Get(body, "KioskIds") as JsonArray) ?? new JsonArray()).Select(kioskId =>
            {
                var stock = Stored("proxy/api/inventory/kiosk/" + kioskId + "/titles") as JsonObject ?? new JsonObject();
                var titles = new JsonObject();
                foreach (var title in titleIds.Count > 0 ? titleIds : stock.Select(t => t.Key).ToList())
                {
                    titles[title] = (Get(stock, title) as JsonNode)?.GetValue<int>() ?? 0;
                }
                return new JsonObject { ["KioskId"] = kioskId.DeepClone(), ["TitlesCount"] = titles };
            });
            return Results.Json(new JsonObject
            {
                ["MessageId"] = (Get(body, "MessageId") as JsonNode)?.DeepClone(),
                ["KioskTitlesCount"] = new JsonArray(counts.ToArray<JsonNode>())
            });
        }

        /// <summary>
        /// The customer of the card sent (by its last four digits) from transaction/customers/{lastFour}:
        /// account, profile number, e-mail, and its stored and new offers (none for an unknown card).
        /// </summary>
        private static IResult CustomerOffers(HttpRequest request, JsonNode body)
        {
            Keep(request, body);
            var lastFour = (Get(Get(body, "CreditCard") as JsonNode, "LastFour") as JsonNode)?.ToString();
            var customer = (lastFour == null ? null : Stored("transaction/customers/" + lastFour)) as JsonObject ?? new JsonObject();
            var answer = new JsonObject { ["MessageId"] = (Get(body, "MessageId") as JsonNode)?.DeepClone(), ["Success"] = true };
            foreach (var name in new[] { "AccountNumber", "CustomerProfileNumber", "EmailAddress" })
            {
                answer[name] = (Get(customer, name) as JsonNode)?.DeepClone();
            }
            answer["StoredOffers"] = (Get(customer, "StoredOffers") as JsonNode)?.DeepClone() ?? new JsonArray();
            answer["NewOffers"] = (Get(customer, "NewOffers") as JsonNode)?.DeepClone() ?? new JsonArray();
            return Results.Json(answer);
        }

        /// <summary>
        /// The rental of the barcode from the rentals stored under transaction/rentals (each with its
        /// Discs' barcodes and a Promotion): every disc of it, returned when a return of it was posted,
        /// and the rental's promotion. A barcode of no stored rental is a rental of that disc alone.
        /// </summary>
        private static IResult ReturnPromoCheck(string barcode)
        {
            var rental = ((Stored("transaction/rentals") as JsonArray) ?? new JsonArray())
                .FirstOrDefault(r => ((Get(r, "Discs") as JsonArray) ?? new JsonArray()).Any(d => d?.ToString() == barcode));
            var discs = rental == null ? new[] { barcode } : ((JsonArray)Get(rental, "Discs")).Select(d => d.ToString()).ToArray();
            var returns = Sent.TryGetValue("transaction/api/transaction/return", out var sent) ? sent : new List<JsonNode>();
            lock (returns)
            {
                var returned = returns.Select(r => (Get(r, "Barcode") as JsonNode)?.ToString()).ToList();
                return Results.Json(new JsonObject
                {
                    ["Discs"] = new JsonArray(discs.Select(d => (JsonNode)new JsonObject { ["Barcode"] = d, ["IsReturned"] = returned.Contains(d) }).ToArray()),
                    ["Promotion"] = (Get(rental, "Promotion") as JsonNode)?.DeepClone()
                });
            }
        }
    }
}
