/*
 * Request body for the order confirmation call, serialized to JSON unchanged.
 */
namespace Rendano.Helpers.Requests
{
    public class ConfirmOrderRequest
    {
        public string purchaseId { get; set; }
        public string payeeName { get; set; }
        public string paymentType { get; set; }

    }
}
