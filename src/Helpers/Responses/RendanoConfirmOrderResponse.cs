/*
 * Deserialized body of a successful confirmation; any field missing from the JSON stays null.
 */
namespace Rendano.Helpers.Responses
{
    public class RendanoConfirmOrderResponse
    {
        public string status { get; set; }
        public string voucherId { get; set; }
        public string paymentId { get; set; }
        public string purchaseId { get; set; }
        public string purchasedVoucherId { get; set; }
    }
}
