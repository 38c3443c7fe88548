/*
 * Settings read by the service on every call: base URLs, client token and reference, and the
 * UseAlternate switch for order endpoints.
 */
namespace Rendano
{
    public class RendanoConfiguration
    {
        public string RendanoBaseAPI { get; set; }
        public string Token { get; set; }
        public string ClientRef { get; set; }
        public string MerchantID { get; set; }
        public string SecretKey { get; set; }
        public bool UseAlternate { get; set; }
        public string RendanoAlternateAPI { get; set; }
    }
}
