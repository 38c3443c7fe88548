/*
 * Deserialized body of a successful order placement, carrying its purchase id and status.
 */
namespace Rendano.Helpers.Responses
{
    public class RendanoPlaceOrderResponse
    {
        public string purchaseId { get; set; }
        public string status { get; set; }
    }
}
