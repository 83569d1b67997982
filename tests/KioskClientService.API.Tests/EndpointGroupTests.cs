/*
 * Exercises each endpoint group of the running service through the shared ServiceFixture. As used
 * here, Call sends a request and returns the status with a parsed JSON body. Keep gives the back
 * end a body to answer on a path, Sent returns the bodies the service posted to a back-end path,
 * and BackEnd and Service are HTTP clients. A typical test keeps back-end answers, calls the
 * service, then checks its reply and what it forwarded. Work the service finishes in the
 * background is polled with Eventually until it shows up or 30 seconds pass.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace KioskClientService.API.Tests
{
    /// <summary>One test per endpoint group, through the started service and the back-end stand-in.</summary>
    [Collection("service")]
    public class EndpointGroupTests
    {
        /// <summary>
        /// xUnit hands every test in the "service" collection the same fixture, so all of them
        /// share one started service and back end. Kept answers and recorded sends therefore
        /// accumulate across tests.
        /// </summary>
        private readonly ServiceFixture _f;

        public EndpointGroupTests(ServiceFixture fixture)
        {
            _f = fixture;
        }

        [Fact]
        public async Task Application_session_and_configuration()
        {
            // The application and a Browse session are started first. The configuration is then
            // read, and its proxy URL must end in /proxy.
            Assert.Equal(HttpStatusCode.OK, (await _f.Call(HttpMethod.Post, "api/application/start")).Status);
            Assert.Equal(HttpStatusCode.OK, (await _f.Call(HttpMethod.Post, "api/session/start?sessionType=Browse")).Status);

            var (status, body) = await _f.Call(HttpMethod.Get, "api/configuration/current");

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.EndsWith("/proxy", (string)body["kioskConfiguration"]["kioskClientProxyApi"]["proxyApiUrl"]);
        }

        [Fact]
        public async Task Data_is_forwarded_to_the_kiosk_data_service()
        {
            // A fresh MessageId lets the search in Sent pick out this test's alert among alerts
            // posted by other tests.
            var id = Guid.NewGuid();
            var (status, _) = await _f.Call(HttpMethod.Post, "api/data/kioskalert", new { MessageId = id, KioskId = 1001, AlertType = 1, AlertMessage = "door open" });

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Contains(await _f.Sent("kioskdata/api/kioskdata/kioskalert"), a => (Guid)a["MessageId"] == id && (string)a["AlertMessage"] == "door open");
        }

        [Fact]
        public async Task Campaign_start_screen_keeps_a_valid_promo_asset()
        {
            // A valid PNG is obtained from the service's own QR endpoint. The base64 string
            // arrives URL-encoded, so it is decoded before FromBase64String. The bytes are then
            // uploaded so the campaign below can point at them through BaseAddress +
            // files/start1.png.
            var png = Convert.FromBase64String(WebUtility.UrlDecode((string)(await _f.Call(HttpMethod.Get, "api/utilities/getqrcode?valueToEncode=start")).Body["qrCodeBitmapBase64String"]));
            var asset = await _f.BackEnd.PutAsync("_data/files/start1.png", new ByteArrayContent(png));
            asset.EnsureSuccessStatusCode();
            await _f.Keep("proxy/api/promotion/codes/SAVE1", "{\"Amount\":1.0}");
            // The kept campaign has an in-cart entry with promo SAVE1, which is also kept as a
            // valid code. Its start screen has a StartAsset control targeting promo SAVE1 and a
            // Carousel with MaxTitles 5.
            await _f.Keep("proxy/api/cms/campaign/kiosk/1001", "{\"LastSyncTime\":\"2026-06-01T00:00:00\",\"InCarts\":[{\"CampaignId\":7,\"StartDate\":\"2020-01-01T00:00:00\",\"PromoCode\":\"SAVE1\"}]," +
                "\"StartScreens\":[{\"CampaignId\":8,\"StartDate\":\"2020-01-01T00:00:00\",\"Controls\":[{\"ControlId\":81,\"ControlType\":\"StartAsset\",\"Asset\":{\"Id\":801,\"Url\":\"" +
                _f.BackEnd.BaseAddress + "files/start1.png\"},\"Target\":\"PromoCode\",\"TargetValue\":\"SAVE1\"},{\"ControlId\":82,\"ControlType\":\"Carousel\",\"MaxTitles\":5}]}]}");

            Assert.Equal(HttpStatusCode.OK, (await _f.Call(HttpMethod.Post, "api/campaign/refresh")).Status);
            var startScreen = (await _f.Call(HttpMethod.Get, "api/campaign/startscreen")).Body["startScreen"];
            var inCart = (await _f.Call(HttpMethod.Get, "api/campaign/incart")).Body["inCart"];

            // Controls are found by id. The start asset's validation code must come from its
            // TargetValue, and the replies use camelCase names.
            Assert.Equal("SAVE1", (string)startScreen["controls"].Single(c => (long)c["controlId"] == 81)["validation"]["code"]);
            Assert.Equal(5, (int)startScreen["controls"].Single(c => (long)c["controlId"] == 82)["maxTitles"]);
            Assert.Equal("SAVE1", (string)inCart["promoCode"]);
        }

        [Fact]
        public async Task Subscription_plans_come_from_the_proxy()
        {
            await _f.Keep("proxy/api/subscription/subscriptionplans", "{\"SubscriptionPlans\":[{\"Id\":\"plan-1\",\"EffectiveStartDate\":\"2020-01-01T00:00:00Z\",\"EffectiveEndDate\":\"2099-01-01T00:00:00Z\"}]}");
            // An empty body is kept for the promo campaigns path.
            await _f.Keep("proxy/api/subscription/redboxpluspromocampaigns", "{}");

            await _f.Call(HttpMethod.Post, "api/subscription/plans/refresh");
            var body = (await _f.Call(HttpMethod.Get, "api/subscription/plans")).Body;

            // The plan's window spans the present, so the service reports the plans as active.
            Assert.True((bool)body["active"]);
            Assert.Equal("plan-1", (string)body["subscriptionPlans"][0]["id"]);
        }

        [Fact]
        public async Task Merchandizing_status_updates_get_a_message_id()
        {
            // The raw JSON carries no MessageId. Sent yields one array per forwarded batch, so
            // SelectMany flattens them before B7 is picked out. Its MessageId must be non-empty.
            var (status, _) = await _f.Call(HttpMethod.Post, "api/inventory/UpdateMerchandizingStatus", "[{\"Barcode\":\"B7\",\"MerchandStatus\":2}]");

            Assert.Equal(HttpStatusCode.OK, status);
            var sent = (await _f.Sent("inventory/api/disc/updatemerchandizingstatus")).SelectMany(b => b).Single(u => (string)u["Barcode"] == "B7");
            Assert.NotEqual(Guid.Empty, (Guid)sent["MessageId"]);
        }

        [Fact]
        public async Task Loyalty_and_promotion_answers()
        {
            await _f.Keep("proxy/api/promotion/codes/SAVE2", "{\"Amount\":2.0}");
            // The cart holds one rental item priced 3.5, and the accrual estimate is expected to
            // come back as 3 points.
            var cart = new { MessageId = Guid.NewGuid(), KioskId = 1001, ShoppingCart = new { Groups = new[] { new { GroupType = "Rental", Items = new[] { new { ProductId = 5551, Pricing = new { Price = 3.5 } } } } } } };

            var accrual = await _f.Call(HttpMethod.Post, "api/loyalty/estimateaccrual", cart);
            var valid = await _f.Call(HttpMethod.Post, "api/promotion/promocodevalidation", new { MessageId = Guid.NewGuid(), KioskId = 1001, Code = "SAVE2" });
            var invalid = await _f.Call(HttpMethod.Post, "api/promotion/promocodevalidation", new { MessageId = Guid.NewGuid(), KioskId = 1001, Code = "NOPE" });

            Assert.Equal(3, (int)accrual.Body["items"][0]["points"]);
            Assert.Equal(2.0m, (decimal)valid.Body["amount"]);
            // NOPE has no kept answer and must be rejected with 422, while SAVE2 returns its kept
            // amount 2.0.
            Assert.Equal((HttpStatusCode)422, invalid.Status);
        }

        [Fact]
        public async Task Payment_stays_unpaid_unless_the_back_end_says_otherwise()
        {
            var request = new { MessageId = Guid.NewGuid(), KioskId = 1001 };

            // The same request is sent twice. With nothing kept for authorize the kiosk
            // transaction is not successful, and after a success answer is kept it is.
            var unpaid = await _f.Call(HttpMethod.Post, "api/Transaction/Authorize", request);
            await _f.Keep("transaction/api/transaction/authorize", "{\"Success\":true,\"KioskTransactionSuccess\":true}");
            var paid = await _f.Call(HttpMethod.Post, "api/Transaction/Authorize", request);

            Assert.False((bool)unpaid.Body["kioskTransactionSuccess"]);
            Assert.True((bool)paid.Body["kioskTransactionSuccess"]);
        }

        [Fact]
        public async Task Installer_and_nearby_kiosks()
        {
            // The query string is part of the kept path, so the service must forward stateid
            // unchanged.
            await _f.Keep("proxy/api/installer/getpendingbanners?stateid=17", "{\"Success\":true,\"Banners\":[{\"Id\":3,\"Name\":\"Store\"}]}");
            await _f.Keep("proxy/api/kiosk/1001/nearby", "{\"Kiosks\":[{\"KioskId\":1002}]}");

            var banners = await _f.Call(HttpMethod.Get, "api/installer/getpendingbanners?stateid=17");
            var nearby = await _f.Call(HttpMethod.Post, "api/kiosk/nearby", new { MessageId = Guid.NewGuid(), KioskId = 1001 });

            Assert.Equal("Store", (string)banners.Body["banners"][0]["name"]);
            Assert.Equal(1002, (long)nearby.Body["kiosks"][0]["kioskId"]);
        }

        [Fact]
        public async Task Products_sort_order_and_more_like_this()
        {
            await _f.Keep("proxy/api/product/777", "{\"TitleId\":777,\"ProductGroup\":{\"ProductGroupId\":777}}");
            await _f.Keep("inventory/api/productgroupsortorder/1", "{\"ProductGroupSortOrderType\":1,\"ProductGroupSortOrders\":[{\"ProductGroupId\":777,\"ForecastedRents\":4}]}");
            await _f.Keep("reels/products/777/morelikethis", "[\"778\"]");

            // Title 999 has no kept product, so exactly one product, 777, must come back.
            var products = await _f.Call(HttpMethod.Post, "api/product/bytitleids", new { TitleIds = new[] { 777, 999 } });
            await _f.Call(HttpMethod.Post, "api/productgroups/sortorder/refresh");
            await _f.Call(HttpMethod.Post, "api/productgroups/morelikethis/refresh", new[] { 777 });
            var sortOrder = await _f.Call(HttpMethod.Get, "api/productgroups/sortorder");
            // The more-like-this data is filled in the background after the refresh, so the GET is
            // polled until it answers 200.
            var moreLikeThis = await Eventually(() => _f.Call(HttpMethod.Get, "api/productgroups/777/morelikethis"), r => r.Status == HttpStatusCode.OK);

            Assert.Equal(777, (long)products.Body["products"].Single()["titleId"]);
            Assert.Equal(777, (long)sortOrder.Body["productGroupSortOrder"]["sortOrders"][0]["productGroupId"]);
            Assert.Equal(778, (long)moreLikeThis.Body["moreLikeThis"][0]);
        }

        [Fact]
        public async Task Profile_data_records_come_from_the_update_client_service()
        {
            await _f.Keep("updateclient/records/888", "{\"ProductId\":888,\"ProductGroup\":{\"ProductGroupId\":88}}");

            var (status, body) = await _f.Call(HttpMethod.Post, "api/profiledata/product", new[] { 888 });

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(888, (long)body["dataObjects"][0]["productId"]);
        }

        [Fact]
        public async Task Ads_and_welcome_screen_assets()
        {
            // The body is arbitrary because only the file's URL matters to the ad and asset lists.
            await _f.Keep("files/welcome.png", "not shown");
            await _f.Keep("adserver/api/ads/Welcome", "{\"Data\":{\"Id\":\"ad-9\",\"AssetId\":\"asset-9\",\"AssetUrl\":\"" + _f.BackEnd.BaseAddress + "files/welcome.png\",\"Location\":\"Welcome\"}}");
            await _f.Keep("proxy/api/cms/welcomescreenassets/kiosk/1001", "{\"WelcomeScreenAssets\":[{\"Name\":\"welcome\",\"StartDate\":\"2020-01-01T00:00:00\",\"EndDate\":\"2099-01-01T00:00:00\"," +
                "\"Filename\":\"welcome_start-20200101_end-20991231.png\",\"LastUpdateUtc\":\"2026-01-01T00:00:00Z\",\"PresignedUrl\":\"" + _f.BackEnd.BaseAddress + "files/welcome.png\"}]}");

            await _f.Call(HttpMethod.Post, "api/application/start");
            // Ads load in the background after application start, so the endpoint is polled. This
            // reply keeps the PascalCase AdvertisementId name.
            var ad = await Eventually(() => _f.Call(HttpMethod.Get, "api/ads?location=Welcome"), r => r.Status == HttpStatusCode.OK);
            // Sync, then refresh-if-needed, then read is the order that leaves the synced welcome
            // asset in the list.
            await _f.Call(HttpMethod.Post, "api/WelcomeScreenAssets/syncassets");
            await _f.Call(HttpMethod.Post, "api/WelcomeScreenAssets/refreshifneeded");
            var assets = await _f.Call(HttpMethod.Get, "api/WelcomeScreenAssets");

            Assert.Equal("ad-9", (string)ad.Body["AdvertisementId"]);
            Assert.Equal("welcome", (string)assets.Body["welcomeScreenAssets"][0]["name"]);
        }

        [Fact]
        public async Task Replayed_request_leaves_the_queue_once_delivered()
        {
            var id = Guid.NewGuid();
            // The alert is built as a JSON string because the queued request's Body is sent as raw
            // text.
            var alert = new JObject { ["MessageId"] = id, ["KioskId"] = 1001, ["AlertMessage"] = "replayed" }.ToString();
            var uri = new Uri(_f.Service.BaseAddress, "api/data/kioskalert");

            // The queued request targets the service's own kioskalert endpoint. Replaying it must
            // forward the alert to the back end and then drop the entry from the queue.
            await _f.Call(HttpMethod.Post, "api/HttpQueue/Enqueue", new { Id = id, Request = new { Method = "POST", Scheme = "http", Host = uri.Host, Port = uri.Port, Path = uri.AbsolutePath, Body = alert } });
            // The list is polled until no entry has this id. Eventually returns the last list
            // either way, and the assert then reports whether it left.
            var list = await Eventually(() => _f.Call(HttpMethod.Get, "api/HttpQueue/List"), r => r.Body.All(q => (Guid)q["id"] != id));

            Assert.DoesNotContain(list.Body, q => (Guid)q["id"] == id);
            Assert.Contains(await _f.Sent("kioskdata/api/kioskdata/kioskalert"), a => (Guid)a["MessageId"] == id);
        }

        [Fact]
        public async Task Disc_action_made_while_the_back_end_is_down_is_replayed_once_it_is_back()
        {
            var id = Guid.NewGuid();
            // The back end is stopped so the disc action cannot be delivered, and it is restarted
            // in finally so later tests always find it running.
            await _f.StopBackEnd();
            HttpStatusCode status;
            try
            {
                status = (await _f.Call(HttpMethod.Post, "api/inventory/discaction", new { MessageId = id, KioskId = 1001, JobName = "thin", Actions = new[] { new { Barcode = "B9" } } })).Status;
            }
            finally
            {
                await _f.StartBackEnd();
            }
            // The call made while the back end was down must be replayed once it is back.
            // Assert.Single below requires exactly one delivery, not duplicates.
            var sent = await Eventually(() => _f.Sent("inventory/api/disc/discaction"), s => s.Any(a => (Guid)a["MessageId"] == id));

            Assert.NotEqual(HttpStatusCode.OK, status);
            Assert.Single(sent, a => (Guid)a["MessageId"] == id);
        }

        [Fact]
        public async Task Customer_offers_and_return_promotion_come_from_the_back_end()
        {
            // The customer is looked up by the card's last four, 4242. The kept rental lists discs
            // R1 and R2 with a promotion attached.
            await _f.Keep("transaction/customers/4242", "{\"EmailAddress\":\"a@b.c\",\"StoredOffers\":[{\"OfferId\":11,\"ExpirationDate\":\"2027-01-01T00:00:00+00:00\"}]}");
            await _f.Keep("transaction/rentals", "[{\"Discs\":[\"R1\",\"R2\"],\"Promotion\":{\"PromoCode\":\"SC6123\",\"Amount\":1.5}}]");

            var offers = await _f.Call(HttpMethod.Post, "api/Transaction/GetCustomerOffers", new { MessageId = Guid.NewGuid(), KioskId = 1001, CreditCard = new { LastFour = "4242" } });
            // R1 is not the rental's last disc, so no promotion is given. R2 is the last, so the
            // rental's promotion comes back.
            var first = await _f.Call(HttpMethod.Get, "api/Transaction/return/R1/promocheck");
            var last = await _f.Call(HttpMethod.Get, "api/Transaction/return/R2/promocheck");

            Assert.Equal(HttpStatusCode.OK, offers.Status);
            Assert.Equal(11, (long)offers.Body["storedOffers"][0]["offerId"]);
            Assert.Empty(offers.Body["newOffers"]);
            Assert.False((bool)first.Body["isLastDisc"]);
            // A missing promotion property and a JSON null are both accepted as no promotion.
            Assert.True(first.Body["promotion"] == null || first.Body["promotion"].Type == JTokenType.Null);
            Assert.True((bool)last.Body["isLastDisc"]);
            Assert.Equal("SC6123", (string)last.Body["promotion"]["promoCode"]);
        }

        [Fact]
        public async Task Dual_kiosk_title_counts()
        {
            // The kept map gives a count per title id, and title 556 has 0.
            await _f.Keep("proxy/api/inventory/kiosk/2002/titles", "{\"555\":2,\"556\":0}");

            var counts = await _f.Call(HttpMethod.Post, "api/dual/updatetitles", new { DualKioskId = 2002, TitleIds = new[] { 555, 556 } });
            var inStock = await _f.Call(HttpMethod.Post, "api/dual/instockinother", new { TitleIds = new[] { 555, 556 } });

            Assert.Equal(2, (int)counts.Body["titlesCount"]["555"]);
            // Only titles with a count above zero in the other kiosk count as in stock, so 556 is
            // left out.
            Assert.Equal(new long[] { 555 }, inStock.Body["inStock"].Select(t => (long)t));
        }

        [Fact]
        public async Task Customer_login_and_marketing_are_forwarded()
        {
            await _f.Keep("proxy/api/customerprofile/login", "{\"Response\":{\"Customer\":{\"CPN\":\"123456789\",\"FirstName\":\"Ann\"}}}");

            var login = await _f.Call(HttpMethod.Post, "api/customerprofile/login", new { MessageId = Guid.NewGuid(), KioskId = 1001, EmailAddress = "ann@example.com", Password = "pw" });
            var email = await _f.Call(HttpMethod.Post, "api/marketing/emailconfirmation", new { MessageId = Guid.NewGuid(), KioskId = 1001, Email = "ann@example.com" });

            Assert.Equal("Ann", (string)login.Body["response"]["customer"]["firstName"]);
            Assert.Equal(HttpStatusCode.OK, email.Status);
            // The marketing request must reach the proxy path with the same email address.
            Assert.Contains(await _f.Sent("proxy/api/marketing/emailconfirmation"), m => (string)m["Email"] == "ann@example.com");
        }

        [Fact]
        public async Task Test_data_values_are_kept_per_category()
        {
            // A write followed by a read of the same category and property name must return the
            // written value.
            await _f.Call(HttpMethod.Post, "api/testdata/writepropertyvalue?category=Demo&propertyName=Color&propertyValue=Blue");

            var read = await _f.Call(HttpMethod.Get, "api/testdata/readpropertyvalue?category=Demo&propertyName=Color");

            Assert.Equal("Blue", (string)read.Body["propertyValue"]);
        }

        /// <summary>
        /// Calls once, then, while done is false and the deadline has not passed, waits 250 ms and
        /// calls again. With the default 30 seconds that is at most about 121 calls. The last
        /// result is returned even if done never held, so the caller's asserts report the failure.
        /// </summary>
        internal static async Task<T> Eventually<T>(Func<Task<T>> call, Func<T, bool> done, int seconds = 30)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            var result = await call();
            while (!done(result) && DateTime.Now < until)
            {
                await Task.Delay(250);
                result = await call();
            }
            return result;
        }
    }
}
