/*
 * Uniform result of every service call: an HTTP-like status code plus an untyped payload.
 */
namespace Rendano.Helpers.Responses
{
    public class RendanoBaseResponse
    {
        public int StatusCode { get; set; }
        public object Data { get; set; }
    }
}
