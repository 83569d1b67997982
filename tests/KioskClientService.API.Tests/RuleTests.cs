/*
 * Checks rules the endpoints rely on through the same shared ServiceFixture: the refresh interval
 * that gates pricing reloads, retry counting and threshold alerts for a replay that keeps failing,
 * planogram selection by date, and 400 answers for invalid models. Background work is awaited with
 * EndpointGroupTests.Eventually.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace KioskClientService.API.Tests
{
    /// <summary>The rules the endpoints rest on.</summary>
    [Collection("service")]
    public class RuleTests
    {
        private readonly ServiceFixture _f;

        public RuleTests(ServiceFixture fixture)
        {
            _f = fixture;
        }

        /// <summary>
        /// The invariant culture keeps the decimal point a dot and the scale intact, so 2.0m is
        /// written as 2.0 in the kept JSON.
        /// </summary>
        private Task KeepDefaultPricing(decimal initialNight)
        {
            return _f.Keep("proxy/api/pricing/kiosk/1001/rental/default",
                "{\"FormatPricing\":[{\"Name\":\"Dvd\",\"Prices\":[{\"StartDate\":\"2020-01-01T00:00:00\",\"PriceLevelType\":\"Dvd\",\"InitialNight\":" + initialNight.ToString(CultureInfo.InvariantCulture) + "}]}]}");
        }

        /// <summary>
        /// Reads InitialNight from the first price of the first format in the service's cached
        /// default pricing.
        /// </summary>
        private async Task<decimal> DefaultInitialNight()
        {
            return (decimal)(await _f.Call(HttpMethod.Get, "api/pricing/rentaldefault")).Body["formatPricing"][0]["prices"][0]["initialNight"];
        }

        [Fact]
        public async Task Pricing_refresh_if_needed_waits_for_the_refresh_interval()
        {
            // 2.0 is kept and loaded with a forced refresh, then 3.0 is kept. refreshifneeded
            // right after a refresh must not refetch, leaving 2.0, while the next forced refresh
            // picks up 3.0.
            await KeepDefaultPricing(2.0m);
            await _f.Call(HttpMethod.Post, "api/pricing/rentaldefault/refresh");
            await KeepDefaultPricing(3.0m);

            await _f.Call(HttpMethod.Post, "api/pricing/rentaldefault/refreshifneeded");
            var beforeInterval = await DefaultInitialNight();
            await _f.Call(HttpMethod.Post, "api/pricing/rentaldefault/refresh");

            Assert.Equal(2.0m, beforeInterval);
            Assert.Equal(3.0m, await DefaultInitialNight());
        }

        [Fact]
        public async Task Failing_replay_is_retried_and_alerts_at_the_threshold()
        {
            var id = Guid.NewGuid();
            // No route exists at this path, so every replay fails and the entry stays queued and
            // keeps being retried.
            var uri = new Uri(_f.Service.BaseAddress, "api/nosuchroute");

            await _f.Call(HttpMethod.Post, "api/HttpQueue/Enqueue", new { Id = id, Request = new { Method = "POST", Scheme = "http", Host = uri.Host, Port = uri.Port, Path = uri.AbsolutePath, Body = "{}" } });
            // Polls the alerts posted to the back end until one mentions this queue entry's id.
            var alerts = await EndpointGroupTests.Eventually(() => _f.Sent("kioskdata/api/kioskdata/kioskalert"),
                sent => sent.Any(a => ((string)a["AlertMessage"])?.Contains(id.ToString()) == true));
            // The entry is read before deletion so its retry count can be checked. Deleting it
            // keeps it from replaying into later tests.
            var queued = (await _f.Call(HttpMethod.Get, "api/HttpQueue/List")).Body.Single(q => (Guid)q["id"] == id);
            await _f.Call(HttpMethod.Delete, "api/HttpQueue/delete?id=" + id);

            var alert = alerts.First(a => ((string)a["AlertMessage"])?.Contains(id.ToString()) == true);
            Assert.Equal("HttpQueueRetryThreshold", (string)alert["SubAlertType"]);
            // The alert reports 2 retries, the threshold. The stored count may already be higher
            // because retries continue after the alert.
            Assert.Contains("retried 2 times", (string)alert["AlertMessage"]);
            Assert.True((int)queued["retries"] >= 2);
            Assert.DoesNotContain((await _f.Call(HttpMethod.Get, "api/HttpQueue/List")).Body, q => (Guid)q["id"] == id);
        }

        /// <summary>
        /// Builds name_ + three-letter invariant month + two-digit day + .xps for today shifted by
        /// days, so the date sits in the filename.
        /// </summary>
        private static string PlanogramFile(string name, int days)
        {
            var date = DateTime.Now.Date.AddDays(days);
            return name + "_" + date.ToString("MMM", CultureInfo.InvariantCulture) + date.Day.ToString("00") + ".xps";
        }

        [Fact]
        public async Task Planogram_selection_takes_the_latest_started_planogram_of_a_name()
        {
            // The files are dated 20 and 5 days back and 5 days ahead, and every list entry shares
            // one StartDate. Only the filename dates differ, and the expected choice is files[1],
            // the latest that has already started.
            var files = new[] { PlanogramFile("north", -20), PlanogramFile("north", -5), PlanogramFile("north", 5) };
            var list = new JArray(files.Select(f => new JObject
            {
                ["Name"] = "north", ["StartDate"] = "2020-01-01T00:00:00", ["FileType"] = "xps", ["Filename"] = f,
                ["LastUpdateUtc"] = "2026-01-01T00:00:00Z", ["PresignedUrl"] = _f.BackEnd.BaseAddress + "files/" + f
            }));
            foreach (var file in files)
            {
                // Each file is kept with a binary content type so the background download can
                // fetch it.
                await _f.Keep("files/" + file, "planogram " + file, "application/octet-stream");
            }
            await _f.Keep("proxy/api/planogram/allcurrent", new JObject { ["Planograms"] = list }.ToString());

            Assert.Equal(HttpStatusCode.OK, (await _f.Call(HttpMethod.Post, "api/Planogram/sync?forceOverwrite=true")).Status);
            // The files download in the background after the sync answers.
            var select = await EndpointGroupTests.Eventually(() => _f.Call(HttpMethod.Post, "api/Planogram/selected?planogramName=north"), r => r.Status == HttpStatusCode.OK);
            var selected = await _f.Call(HttpMethod.Get, "api/Planogram/selected");
            // No planogram is named south, so selecting it must answer 400.
            var unknown = await _f.Call(HttpMethod.Post, "api/Planogram/selected?planogramName=south");

            Assert.Equal(HttpStatusCode.OK, select.Status);
            Assert.Equal(files[1], (string)selected.Body["filename"]);
            Assert.Equal(HttpStatusCode.BadRequest, unknown.Status);

            // every planogram removed on the server: the sync answers and the kiosk's go too
            await _f.Keep("proxy/api/planogram/allcurrent", new JObject { ["Planograms"] = new JArray() }.ToString());
            // After a sync with an empty server list, the kiosk's planograms are removed in the
            // background. Selecting north is polled until it fails with 400.
            Assert.Equal(HttpStatusCode.OK, (await _f.Call(HttpMethod.Post, "api/Planogram/sync?forceOverwrite=true")).Status);
            var removed = await EndpointGroupTests.Eventually(() => _f.Call(HttpMethod.Post, "api/Planogram/selected?planogramName=north"), r => r.Status == HttpStatusCode.BadRequest);
            Assert.Equal(HttpStatusCode.BadRequest, removed.Status);
        }

        [Fact]
        public async Task Invalid_models_are_answered_with_400()
        {
            // The first model lacks State, the second has ProductId 0 outside its allowed range,
            // and the third has DualKioskId 0 with no titles.
            var pricing = await _f.Call(HttpMethod.Post, "api/pricing/product", new { ProductId = 555 });
            var productId = await _f.Call(HttpMethod.Post, "api/pricing/product", new { ProductId = 0, State = "WA" });
            var dual = await _f.Call(HttpMethod.Post, "api/dual/updatetitles", new { DualKioskId = 0, TitleIds = new long[0] });

            Assert.Equal(HttpStatusCode.BadRequest, pricing.Status);
            // Errors come back keyed by property name, each with an array of messages.
            Assert.Equal("State is required", (string)pricing.Body["errors"]["State"][0]);
            Assert.StartsWith("ProductId value 0 is not within", (string)productId.Body["errors"]["ProductId"][0]);
            Assert.Equal(HttpStatusCode.BadRequest, dual.Status);
            Assert.NotNull(dual.Body["errors"]["DualKioskId"]);
        }
    }
}
