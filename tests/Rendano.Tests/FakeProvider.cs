/*
 * Runs an HTTP endpoint for the tests. The constructor finds a free loopback port, starts an
 * HttpListener on it, and starts a background thread that answers every request with the current
 * Status and Body. For each request, that thread stores the method, the path with query, the
 * X-Client-Token header and the body. A test sets Status and Body before calling the service and
 * reads the recorded properties afterwards. Dispose closes the listener, which ends the thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Rendano.Tests
{
    /// <summary>
    /// A listener on 127.0.0.1 that records the last request and answers the status and body that
    /// the test sets.
    /// </summary>
    public class FakeProvider : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public string Url { get; }
        public int Status { get; set; } = 200;
        public string Body { get; set; } = "{}";
        public string Method { get; private set; }
        public string PathAndQuery { get; private set; }
        public string Token { get; private set; }
        public string RequestBody { get; private set; }

        public FakeProvider()
        {
            // Binding port 0 makes the system choose a free port, which is read back and released
            // so the HttpListener prefix can use it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose has closed the listener, and returning then ends
                // the background thread.
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // The request is recorded before the answer is written, so by the time the
                // service's call returns these properties already hold that request.
                Method = context.Request.HttpMethod;
                PathAndQuery = context.Request.Url.PathAndQuery;
                Token = context.Request.Headers["X-Client-Token"];
                RequestBody = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.StatusCode = Status;
                // Disposing the writer closes the response stream, which completes the answer the
                // client is waiting on.
                using (var writer = new StreamWriter(context.Response.OutputStream))
                {
                    writer.Write(Body);
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
