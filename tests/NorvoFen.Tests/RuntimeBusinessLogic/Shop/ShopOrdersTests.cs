using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.RemoteWebApi;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Newtonsoft.Json.Linq;
using PhpBackendServer;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Shop
{
    public class ShopOrdersTests
    {
        [Fact]
        public void OrdersAreFetchedAndGetAnEventAndANewState()
        {
            using (var test = TestWebProject.Create())
            {
                var shop = test.Project.CreateShopContext();
                var settings = new ShopSettingsController(shop);
                settings.WantOnlineShop = true;

                using (var backend = new PhpBackendService(Path.Combine(test.FolderPath, "backend"), settings.ServerApiKey))
                {
                    // An order as the site's shop pages send it.
                    var orderId = backend.AddOrder(new JObject { ["number"] = "B-1", ["state"] = 0 },
                        new JArray(new JObject { ["articleNumber"] = "A-1", ["quantity"] = 2 }));
                    var caller = new ShopBackendWebApiCaller(new ShopBackendWebApiCallerInformation
                    {
                        Project = shop,
                        ShopWebApiCallingExecutor = new ShopWebApiCallingExecutor(),
                        FetchFrom = ShopBackendWebApiCallerFetchSource.CustomUrl,
                        CustomUrlToFetchFrom = backend.SiteUri.ToString()
                    });

                    Assert.Equal("B-1", (string)JArray.Parse(caller.GetOrders().OrdersJson).Single()["number"]);
                    Assert.True(caller.AddOrderEvent(orderId, "Tester", "note", "Angerufen", "Kunde erreicht").Success);
                    Assert.True(caller.ModifyOrderState(orderId, 2, "Tester", "Versandt").Success);

                    var order = caller.GetOrder(orderId);
                    Assert.Equal(2, (int)JObject.Parse(order.OrderJson)["state"]);
                    Assert.Equal("A-1", (string)JArray.Parse(order.PositionsJson).Single()["articleNumber"]);
                    Assert.Equal(new[] { "Angerufen", "2" }, JArray.Parse(order.EventsJson).Select(e => (string)e["title"]));
                }
            }
        }

        [Fact]
        public void ARefusedCallThrowsWithTheBackendsMessage()
        {
            using (var test = TestWebProject.Create())
            {
                var shop = test.Project.CreateShopContext();
                var settings = new ShopSettingsController(shop);
                settings.WantOnlineShop = true;

                using (var backend = new PhpBackendService(Path.Combine(test.FolderPath, "backend"), settings.ServerApiKey))
                using (var otherBackend = new PhpBackendService(Path.Combine(test.FolderPath, "other"), "another key"))
                {
                    ShopBackendWebApiCaller callerOf(PhpBackendService service) => new ShopBackendWebApiCaller(new ShopBackendWebApiCallerInformation
                    {
                        Project = shop,
                        ShopWebApiCallingExecutor = new ShopWebApiCallingExecutor(),
                        FetchFrom = ShopBackendWebApiCallerFetchSource.CustomUrl,
                        CustomUrlToFetchFrom = service.SiteUri.ToString()
                    });

                    Assert.Equal("No entry with ID 99.", Assert.Throws<ZpRuntimeBusinessLogicException>(() => callerOf(backend).GetOrder(99)).Message);
                    Assert.Equal("Invalid API key.", Assert.Throws<ZpRuntimeBusinessLogicException>(() => callerOf(otherBackend).GetOrders()).Message);
                }
            }
        }
    }
}
