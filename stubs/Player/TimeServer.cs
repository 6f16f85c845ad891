// Stand-in for the internet time service the game asks for the current time: a small HTTP
// server on 127.0.0.1:8123 that answers any GET with "0=" and the current Unix time in
// milliseconds, the reply Manager.GetTime reads (it skips the first two characters).
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Player
{
    public static class TimeServer
    {
        public const string Address = "http://127.0.0.1:8123/";
        static readonly object gate = new object();
        static bool started;
        static HttpListener listener;

        /// <summary>Starts the server once per process; if the port is taken (another instance
        /// serving), carries on without it.</summary>
        public static void Start()
        {
            lock (gate)
            {
                if (started) return;
                started = true;
                var l = new HttpListener();
                l.Prefixes.Add(Address);
                try
                {
                    l.Start();
                }
                catch (Exception)
                {
                    return;
                }
                listener = l;
                Task.Run(Serve);
            }
        }

        static async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    var body = Encoding.ASCII.GetBytes("0=" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                    context.Response.ContentType = "text/plain";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
