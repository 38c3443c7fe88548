/*
 * Request body that PlaceOrder serializes to JSON. Newtonsoft keeps the declared property names,
 * so these lower-case names become the JSON keys exactly as written. The send time is carried as a
 * string alongside a separate sendLater flag, and delivery by email or SMS is chosen with two
 * independent flags.
 */
namespace Rendano.Helpers.Requests
{
    public class PlaceOrderRequest
    {
        public string sequence { get; set; }
        public double amount { get; set; }
        public string message { get; set; }
        public string mobileNumber { get; set; }
        public string email { get; set; }
        public int productId { get; set; }
        public string receiverName { get; set; }
        public string sendAt { get; set; }
        public bool sendLater { get; set; }
        public string senderName { get; set; }
        public int themeId { get; set; }
        public bool viaEmail { get; set; }
        public bool viaSms { get; set; }
    }
}
