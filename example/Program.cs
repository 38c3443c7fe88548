// A caller of the library: lists the provider's products, orders a voucher and confirms it.
// Usage: dotnet run --project example -- [settings.json] [productId themeId amount]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Rendano;
using Rendano.Helpers.Requests;
using Rendano.Helpers.Responses;

var path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "rendano.json");
var service = new RendanoAPIService(JsonConvert.DeserializeObject<RendanoConfiguration>(File.ReadAllText(path)));

var products = service.GetProducts();
Print("GetProducts", products);

// Without a product, theme and amount on the command line, the first product's default theme.
var first = (products.Data as RendanoProductsResponse)?.products?.FirstOrDefault();
var placed = service.PlaceOrder(new PlaceOrderRequest()
{
    productId = args.Length > 1 ? int.Parse(args[1]) : first?.id ?? 0,
    themeId = args.Length > 2 ? int.Parse(args[2]) : first?.themes?.FirstOrDefault(t => t.@default)?.id ?? 0,
    amount = args.Length > 3 ? double.Parse(args[3], CultureInfo.InvariantCulture) : 50,
    receiverName = "Ana",
    senderName = "Ben",
    email = "ana@example.com",
    message = "Happy birthday!",
    viaEmail = true
});
Print("PlaceOrder", placed);

var confirmed = service.ConfirmOrder(new ConfirmOrderRequest()
{
    purchaseId = (placed.Data as RendanoPlaceOrderResponse)?.purchaseId,
    payeeName = "Ben",
    paymentType = "card"
});
Print("ConfirmOrder", confirmed);

static void Print(string job, RendanoBaseResponse response)
{
    Console.WriteLine(job + " " + response.StatusCode);
    Console.WriteLine(JsonConvert.SerializeObject(response.Data, Formatting.Indented));
}
