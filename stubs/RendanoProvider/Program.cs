// Stands in for the voucher provider's HTTP API, which can't be had here: it serves just what
// RendanoAPIService calls, the products from products.json and the orders kept in memory.
// Start: dotnet run --project stubs/RendanoProvider -- --urls http://127.0.0.1:5080 --Token T --ClientRef C
using System.Text.Json;

var app = WebApplication.Create(args);
var token = app.Configuration["Token"] ?? throw new InvalidOperationException("--Token is required");
var clientRef = app.Configuration["ClientRef"] ?? throw new InvalidOperationException("--ClientRef is required");
var products = JsonSerializer.Deserialize<JsonElement[]>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "products.json")));
var orders = new Dictionary<string, Order>();

IResult Fail(int status, string message)
{
    return Results.Json(new { message }, statusCode: status);
}

// Null when the token, and where the endpoint takes one the clientRef, are this client's.
IResult Refused(HttpRequest request, bool needsClientRef)
{
    if (request.Headers["X-Client-Token"] != token)
    {
        return Fail(401, "Unknown client token");
    }
    if (needsClientRef && request.Query["clientRef"] != clientRef)
    {
        return Fail(403, "Unknown clientRef");
    }
    return null;
}

IResult PlaceOrder(HttpRequest request, OrderRequest order, bool needsClientRef)
{
    var refused = Refused(request, needsClientRef);
    if (refused != null)
    {
        return refused;
    }
    var product = products.FirstOrDefault(p => p.GetProperty("id").GetInt32() == order.productId);
    if (product.ValueKind == JsonValueKind.Undefined)
    {
        return Fail(404, "Unknown productId");
    }
    if (!product.GetProperty("themes").EnumerateArray().Any(t => t.GetProperty("id").GetInt32() == order.themeId))
    {
        return Fail(400, "themeId is not a theme of the product");
    }
    if (order.amount <= 0)
    {
        return Fail(400, "amount must be above 0");
    }
    var purchaseId = Guid.NewGuid().ToString("N");
    lock (orders)
    {
        orders[purchaseId] = new Order() { ProductId = order.productId };
    }
    return Results.Json(new { purchaseId, status = "PENDING" });
}

IResult ConfirmOrder(HttpRequest request, ConfirmRequest confirm)
{
    var refused = Refused(request, false);
    if (refused != null)
    {
        return refused;
    }
    lock (orders)
    {
        if (confirm.purchaseId == null || !orders.TryGetValue(confirm.purchaseId, out var order))
        {
            return Fail(404, "Unknown purchaseId");
        }
        if (order.Confirmed)
        {
            return Fail(409, "Order already confirmed");
        }
        order.Confirmed = true;
        return Results.Json(new
        {
            status = "CONFIRMED",
            voucherId = order.ProductId.ToString(),
            paymentId = Guid.NewGuid().ToString("N"),
            purchaseId = confirm.purchaseId,
            purchasedVoucherId = Guid.NewGuid().ToString("N")
        });
    }
}

app.MapGet("/products", (HttpRequest request, int page, int limit) =>
{
    var refused = Refused(request, true);
    if (refused != null)
    {
        return refused;
    }
    if (page < 0 || limit < 1)
    {
        return Fail(400, "page must be 0 or more and limit above 0");
    }
    var pageCount = (products.Length + limit - 1) / limit;
    return Results.Json(new
    {
        products = products.Skip(page * limit).Take(limit),
        page,
        pageLimit = limit,
        pageCount,
        totalCount = products.Length,
        hasNext = page + 1 < pageCount,
        hasPrevious = page > 0
    });
});
app.MapPost("/vaas/ext/corp/vouchers/purchase/order", (HttpRequest request, OrderRequest order) => PlaceOrder(request, order, true));
app.MapPost("/vaas/ext/corp/vouchers/purchase/confirm", (HttpRequest request, ConfirmRequest confirm) => ConfirmOrder(request, confirm));
app.MapPost("/api/Rendano/PlaceOrder", (HttpRequest request, OrderRequest order) => PlaceOrder(request, order, false));
app.MapPost("/api/Rendano/ConfirmOrder", (HttpRequest request, ConfirmRequest confirm) => ConfirmOrder(request, confirm));
app.Run();

record OrderRequest(int productId, int themeId, double amount);
record ConfirmRequest(string purchaseId);

class Order
{
    public int ProductId { get; set; }
    public bool Confirmed { get; set; }
}
