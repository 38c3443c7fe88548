/*
 * Wraps three HTTP calls to a remote API: listing products, placing an order and confirming it.
 * Each call builds its URL from the shared configuration, sends the X-Client-Token header, blocks
 * on a fresh HttpClient and reads the body as a string. Every outcome is folded into a
 * RendanoBaseResponse: 200 with the deserialized body, 422 for any non-success HTTP status, or 500
 * with the exception message. The configuration and a single logger are shared by all calls, and
 * the order calls can be pointed at an alternate base URL.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Rendano.Helpers.Requests;
using Rendano.Helpers.Responses;

namespace Rendano
{
    public class RendanoAPIService
    {
        /// <summary>
        /// Read on every call rather than copied, so changes made to this object after construction
        /// affect later requests.
        /// </summary>
        private readonly RendanoConfiguration _config;
        /// <summary>
        /// One logger instance serves all three calls; the constructor fills in its metadata and
        /// output directory.
        /// </summary>
        private Logger_.NET_.Log log = new Logger_.NET_.Log();

        public RendanoAPIService(RendanoConfiguration config)
        {
            _config = config;
            log.Product = "Rendano Gift Service";
            log.AppVersion = "1.0.0";
            log.Vendor = "Rendano";
            // Resolved once from the process's current directory, so a working directory of "/app"
            // gives "/app/Logs/Rendano/".
            log.LogPath = Environment.CurrentDirectory + "/Logs/Rendano/";
        }
        /// <summary>
        /// Requests only page 0 with a limit of 25; later pages are never fetched even when hasNext
        /// is true.
        /// </summary>
        public RendanoBaseResponse GetProducts()
        {
            var startText = "==== Get Products - START ====";
            var endText = "==== Get Products - END ====";
            log.Info(ToString(), startText);

            try
            {
                // Concatenating a null ClientRef yields an empty value, giving "...&clientRef="
                // with nothing after it.
                var url = _config.RendanoBaseAPI + "/products?page=0&limit=25&clientRef=" + _config.ClientRef;

                HttpResponseMessage res;
                using (var httpClient = new HttpClient())
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("GET"), url))
                    {
                        // TryAddWithoutValidation skips header format checks, and its boolean
                        // result is ignored.
                        request.Headers.TryAddWithoutValidation("X-Client-Token", _config.Token);
                        // Send's default completion option buffers the whole body, so the content
                        // can still be read after the client and request are disposed.
                        res = httpClient.Send(request);
                    }
                }
                // The body is read before the status check so it can be logged on the failure
                // path.
                var content = res.Content.ReadAsStringAsync().Result;

                // True only for status codes 200 through 299.
                if (res.IsSuccessStatusCode)
                {
                    var response = JsonConvert.DeserializeObject<RendanoProductsResponse>(content);
                    log.Info(ToString(), endText);
                    return new RendanoBaseResponse()
                    {
                        StatusCode = 200,
                        Data = response
                    };
                }
                else
                {
                    // The real status reaches only the log; callers see 422 whether the server
                    // answered 400, 401 or 503.
                    log.Error("API Error", "Recieved status code: " + res.StatusCode);
                    log.Info("Response", content);
                    log.Info(ToString(), endText);
                    return new RendanoBaseResponse()
                    {
                        StatusCode = 422,
                        Data = new { message = "Get products failed" }
                    };
                }
            }
            catch (Exception e)
            {
                // Network failures, timeouts and JSON parse errors all land here and become a 500
                // carrying the exception message.
                log.Error("Exception", e);
                log.Info(ToString(), endText);
                return new RendanoBaseResponse()
                {
                    StatusCode = 500,
                    Data = new { message = e.Message }
                };
            }

        }
        /// <summary>
        /// Places an order on the base or alternate endpoint, returning the purchase response on
        /// success.
        /// </summary>
        public RendanoBaseResponse PlaceOrder(PlaceOrderRequest request)
        {
            var startText = "==== Place Order - START ====";
            var endText = "==== Place Order - END ====";
            log.Info(ToString(), startText);
            // The whole request object is logged before anything is sent.
            log.Info("Request", request);

            try
            {
                // Only the base-URL path carries clientRef; the alternate path is a fixed route
                // under RendanoAlternateAPI.
                var url = _config.UseAlternate ? _config.RendanoAlternateAPI + "/api/Rendano/PlaceOrder" :_config.RendanoBaseAPI + "/vaas/ext/corp/vouchers/purchase/order?clientRef=" + _config.ClientRef;
                HttpResponseMessage res;

                using (var httpClient = new HttpClient())
                {
                    using (var httpRequest = new HttpRequestMessage(new HttpMethod("POST"), url))
                    {
                        httpRequest.Headers.TryAddWithoutValidation("X-Client-Token", _config.Token);
                        // StringContent defaults to "text/plain; charset=utf-8"; the next line
                        // replaces that header.
                        httpRequest.Content = new StringContent(JsonConvert.SerializeObject(request));
                        // The replacement header carries no charset parameter, only the media
                        // type.
                        httpRequest.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
                        res = httpClient.Send(httpRequest);
                    }
                }

                var content = res.Content.ReadAsStringAsync().Result;
                // Unlike GetProducts, the response body is logged for successful and failed calls
                // alike.
                log.Info("Response", content);   
                if (res.IsSuccessStatusCode)
                {
                    var response = JsonConvert.DeserializeObject<RendanoPlaceOrderResponse>(content);
                   
                    log.Info(ToString(), endText);
                    return new RendanoBaseResponse()
                    {
                        StatusCode = 200,
                        Data = response
                    };
                }
                else
                {
                    log.Error("API Error", "Recieved status code: " + res.StatusCode);
                    log.Info(ToString(), endText);
                    return new RendanoBaseResponse()
                    {
                        StatusCode = 422,
                        Data = new { message = "Place order failed" }
                    };
                }
            }
            catch (Exception e)
            {
                log.Error("Exception", e);
                log.Info(ToString(), endText);
                return new RendanoBaseResponse()
                {
                    StatusCode = 500,
                    Data = new { message = e.Message }
                };
            }
        }
        /// <summary>
        /// Confirms an order with the same send, classify and wrap sequence as PlaceOrder.
        /// </summary>
        public RendanoBaseResponse ConfirmOrder(ConfirmOrderRequest request)
        {
            var startText = "==== Confirm Order - START ====";
            var endText = "==== Confirm Order - END ====";
            log.Info(ToString(), startText);
            log.Info("Request", request);
            try
            {
                // Neither branch adds clientRef to the confirmation URL.
                var url = _config.UseAlternate ? _config.RendanoAlternateAPI + "/api/Rendano/ConfirmOrder" : _config.RendanoBaseAPI + "/vaas/ext/corp/vouchers/purchase/confirm";
                HttpResponseMessage res;

                using (var httpClient = new HttpClient())
                {
                    using (var httpRequest = new HttpRequestMessage(new HttpMethod("POST"), url))
                    {
                        httpRequest.Headers.TryAddWithoutValidation("X-Client-Token", _config.Token);
                        httpRequest.Content = new StringContent(JsonConvert.SerializeObject(request));
                        httpRequest.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
                        res = httpClient.Send(httpRequest);
                    }
                }

                var content = res.Content.ReadAsStringAsync().Result;
                log.Info("Response", content);
                if (res.IsSuccessStatusCode)
                {
                    // A success body missing the expected fields still returns 200, with those
                    // fields left null.
                    var response = JsonConvert.DeserializeObject<RendanoConfirmOrderResponse>(content);
                    log.Info(ToString(), endText);
                    return new RendanoBaseResponse()
                    {
                        StatusCode = 200,
                        Data = response
                    };
                }
                else
                {
                    // As in the other calls, the original status code appears only in the log.
                    log.Error("API Error", "Recieved status code: " + res.StatusCode);
                    log.Info(ToString(), endText);
                    return new RendanoBaseResponse()
                    {
                        StatusCode = 422,
                        Data = new { message = "Confirm order failed" }
                    };
                }
            }
            catch (Exception e)
            {
                // Any failure, including a deserialization error on a 2xx body, becomes a 500
                // result.
                log.Error("Exception", e);
                log.Info(ToString(), endText);
                return new RendanoBaseResponse()
                {
                    StatusCode = 500,
                    Data = new { message = e.Message }
                };
            }
        }
    }
}
