/*
 * Requests are served one at a time on a background thread: the handler gets each context, then
 * the response is closed so the client sees the body end.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LorlaDor.Tests
{
    //HttpListener on a free loopback port; answers each request with what the test's handler writes
    public class LoopbackServer : IDisposable
    {
        public string Url;
        HttpListener listener = new HttpListener();

        public LoopbackServer(Action<HttpListenerContext> handler)
        {
            Url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // Background thread, so an undisposed server does not keep the test process alive.
            new Thread(() =>
            {
                try
                {
                    // The loop ends when Dispose closes the listener, making GetContext throw into
                    // the empty catch; a handler exception ends it the same way.
                    while (true)
                    {
                        var context = listener.GetContext();
                        handler(context);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            // Port 0 makes the system pick a free loopback port, which is read back and released
            // for the caller.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
