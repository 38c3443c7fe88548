/*
 * Checks RendanoAPIService against FakeProvider. Each test builds a service whose active URL
 * points at the fake and whose other URL points at loopback port 1. It then sets the fake's
 * answer, calls GetProducts, PlaceOrder or ConfirmOrder, and asserts both what the fake recorded
 * and the RendanoBaseResponse returned. xUnit creates a new instance per test, so each test has
 * its own FakeProvider on its own port, closed by Dispose.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Rendano.Helpers.Requests;
using Rendano.Helpers.Responses;
using Xunit;

namespace Rendano.Tests
{
    public class RendanoAPIServiceTests : IDisposable
    {
        private readonly FakeProvider provider = new FakeProvider();

        public void Dispose()
        {
            provider.Dispose();
        }

        /// <summary>
        /// useAlternate swaps the two URLs so that only the chosen one reaches the fake; a request
        /// sent to the other one goes to port 1, where the fake is not listening, and is not
        /// recorded.
        /// </summary>
        private RendanoAPIService Service(bool useAlternate = false)
        {
            return new RendanoAPIService(new RendanoConfiguration()
            {
                RendanoBaseAPI = useAlternate ? "http://127.0.0.1:1" : provider.Url,
                RendanoAlternateAPI = useAlternate ? provider.Url : "http://127.0.0.1:1",
                Token = "tok",
                ClientRef = "ref",
                UseAlternate = useAlternate
            });
        }

        /// <summary>
        /// Reads the message property through a JObject built from Data, so it works whatever type
        /// the failure responses put in Data.
        /// </summary>
        private static string Message(RendanoBaseResponse response)
        {
            return (string)JObject.FromObject(response.Data)["message"];
        }

        [Fact]
        public void GetProducts_AsksForTheFirstPageAndParsesThemes()
        {
            // The log folder is removed first so the assertions below can only match lines written
            // by this test's call.
            var logs = Path.Combine(Environment.CurrentDirectory, "Logs", "Rendano");
            if (Directory.Exists(logs))
            {
                Directory.Delete(logs, true);
            }
            provider.Body = "{\"products\":[{\"id\":3,\"title\":\"Books\",\"themes\":[{\"id\":7,\"default\":false},{\"id\":8,\"default\":true}]}],\"page\":0,\"pageLimit\":25,\"totalCount\":1}";

            var result = Service().GetProducts();

            Assert.Equal("GET", provider.Method);
            // The service asks for page 0 with a limit of 25 and appends clientRef from the
            // configuration, here "ref".
            Assert.Equal("/products?page=0&limit=25&clientRef=ref", provider.PathAndQuery);
            Assert.Equal("tok", provider.Token);
            Assert.Equal(200, result.StatusCode);
            var product = Assert.Single(((RendanoProductsResponse)result.Data).products);
            Assert.Equal("Books", product.title);
            Assert.Equal(8, product.themes[1].id);
            Assert.True(product.themes[1].@default);
            // Every file in the folder is read and joined, so the check does not depend on how the
            // log files are named.
            var log = string.Concat(Array.ConvertAll(Directory.GetFiles(logs), File.ReadAllText));
            Assert.Contains("==== Get Products - START ====", log);
            Assert.Contains("==== Get Products - END ====", log);
        }

        [Fact]
        public void PlaceOrder_PostsTheWireNamesWithClientRef()
        {
            provider.Body = "{\"purchaseId\":\"p-1\",\"status\":\"PENDING\"}";

            var result = Service().PlaceOrder(new PlaceOrderRequest() { productId = 3, themeId = 8, amount = 50, receiverName = "Ana", viaEmail = true });

            Assert.Equal("POST", provider.Method);
            Assert.Equal("/vaas/ext/corp/vouchers/purchase/order?clientRef=ref", provider.PathAndQuery);
            Assert.Equal("tok", provider.Token);
            var body = JObject.Parse(provider.RequestBody);
            Assert.Equal(3, (int)body["productId"]);
            Assert.Equal(8, (int)body["themeId"]);
            Assert.Equal(50, (double)body["amount"]);
            Assert.Equal("Ana", (string)body["receiverName"]);
            Assert.True((bool)body["viaEmail"]);
            Assert.Equal(200, result.StatusCode);
            Assert.Equal("p-1", ((RendanoPlaceOrderResponse)result.Data).purchaseId);
        }

        [Fact]
        public void ConfirmOrder_PostsToConfirmAndParsesAllFields()
        {
            provider.Body = "{\"status\":\"CONFIRMED\",\"voucherId\":\"v\",\"paymentId\":\"pay\",\"purchaseId\":\"p-1\",\"purchasedVoucherId\":\"pv\"}";

            var result = Service().ConfirmOrder(new ConfirmOrderRequest() { purchaseId = "p-1", payeeName = "Ana" });

            Assert.Equal("POST", provider.Method);
            // Unlike the product and order calls, confirm carries no clientRef in the query.
            Assert.Equal("/vaas/ext/corp/vouchers/purchase/confirm", provider.PathAndQuery);
            Assert.Equal("tok", provider.Token);
            Assert.Equal("p-1", (string)JObject.Parse(provider.RequestBody)["purchaseId"]);
            Assert.Equal(200, result.StatusCode);
            var confirmed = (RendanoConfirmOrderResponse)result.Data;
            Assert.Equal(new[] { "CONFIRMED", "v", "pay", "p-1", "pv" }, new[] { confirmed.status, confirmed.voucherId, confirmed.paymentId, confirmed.purchaseId, confirmed.purchasedVoucherId });
        }

        [Fact]
        public void UseAlternate_SendsBothOrdersToTheAlternateApiWithoutClientRef()
        {
            var service = Service(true);

            // Empty requests are enough because the fake answers 200 with its default body {}
            // whatever it receives; only the paths matter here.
            Assert.Equal(200, service.PlaceOrder(new PlaceOrderRequest()).StatusCode);
            Assert.Equal("/api/Rendano/PlaceOrder", provider.PathAndQuery);
            Assert.Equal(200, service.ConfirmOrder(new ConfirmOrderRequest()).StatusCode);
            Assert.Equal("/api/Rendano/ConfirmOrder", provider.PathAndQuery);
            // The token header is still sent on the alternate API, even though clientRef is not.
            Assert.Equal("tok", provider.Token);
        }

        [Fact]
        public void NonSuccessAnswer_Gives422WithTheJobsMessage()
        {
            // The fake answers 400 to all three calls. The service returns each as 422, with a
            // fixed message per method instead of the provider's status.
            provider.Status = 400;
            var service = Service();

            var results = new[] { service.GetProducts(), service.PlaceOrder(new PlaceOrderRequest()), service.ConfirmOrder(new ConfirmOrderRequest()) };

            Assert.All(results, result => Assert.Equal(422, result.StatusCode));
            Assert.Equal(new[] { "Get products failed", "Place order failed", "Confirm order failed" }, Array.ConvertAll(results, Message));
        }

        [Fact]
        public void UnreachableProvider_Gives500WithTheExceptionMessage()
        {
            var service = Service();
            // Closing the fake before the calls makes every connection fail. The service then
            // returns 500 with the exception's message, which names the host, hence the check for
            // 127.0.0.1.
            provider.Dispose();

            var results = new[] { service.GetProducts(), service.PlaceOrder(new PlaceOrderRequest()), service.ConfirmOrder(new ConfirmOrderRequest()) };

            Assert.All(results, result => Assert.Equal(500, result.StatusCode));
            Assert.All(results, result => Assert.Contains("127.0.0.1", Message(result)));
        }
    }
}
