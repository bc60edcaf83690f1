// Stand-in for EmbedIO, which is not available to this build: the web server (listening, TLS, HTTP/1.1 parsing, module dispatch), written from the program's calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EmbedIO.Files;
using EmbedIO.Net;
using EmbedIO.Security;
using EmbedIO.WebApi;

namespace EmbedIO
{
    public enum HttpListenerMode { EmbedIO, Microsoft }

    public enum WebServerState { Created, Loading, Listening, Stopping, Stopped }

    public class WebServerStateChangedEventArgs : EventArgs
    {
        public WebServerStateChangedEventArgs(WebServerState newState)
        {
            NewState = newState;
        }

        public WebServerState NewState { get; }
    }

    public delegate void WebServerStateChangedEventHandler(object sender, WebServerStateChangedEventArgs e);

    public sealed class WebServerOptions
    {
        internal readonly List<string> Prefixes = new List<string>();
        internal X509Certificate2 Certificate;

        public WebServerOptions WithUrlPrefixes(params string[] urlPrefixes)
        {
            Prefixes.AddRange(urlPrefixes ?? new string[0]);
            return this;
        }

        /// <summary>The program asks for HttpListenerMode.EmbedIO; this server has one mode only, so nothing is stored.</summary>
        public WebServerOptions WithMode(HttpListenerMode mode) => this;

        public WebServerOptions WithCertificate(X509Certificate2 certificate)
        {
            Certificate = certificate;
            return this;
        }
    }

    public sealed class WebServer : IDisposable
    {
        private const int IdleTimeoutMs = 30000;
        private const int BodyReadTimeoutMs = 120000;

        private readonly WebServerOptions options = new WebServerOptions();
        private readonly List<IWebModule> modules = new List<IWebModule>();
        private readonly List<TcpListener> listeners = new List<TcpListener>();
        private readonly ConcurrentDictionary<TcpClient, bool> clients = new ConcurrentDictionary<TcpClient, bool>();
        private readonly CancellationTokenSource stopSource = new CancellationTokenSource();
        private readonly object sync = new object();
        private int started, stopped;

        public WebServer(Action<WebServerOptions> configure)
        {
            configure?.Invoke(options);
        }

        public event WebServerStateChangedEventHandler StateChanged;

        public WebServerState State { get; private set; } = WebServerState.Created;

        public WebServer WithModule(IWebModule module)
        {
            modules.Add(module ?? throw new ArgumentNullException(nameof(module)));
            return this;
        }

        /// <summary>Sessions are not used by the program; kept so the fluent chain compiles and runs.</summary>
        public WebServer WithLocalSessionManager() => this;

        public WebServer WithCors(string origins = "*", string headers = "*", string methods = "*")
            => WithModule(new CorsModule("/", origins, headers, methods));

        public WebServer WithWebApi(string baseRoute, Action<WebApiModule> configure)
        {
            var module = new WebApiModule(baseRoute);
            configure?.Invoke(module);
            return WithModule(module);
        }

        public WebServer WithStaticFolder(string baseRoute, string fileSystemPath, bool isMutable)
            => WithModule(new FileModule(baseRoute, fileSystemPath, isMutable));

        /// <summary>
        /// Binds the prefixes' ports and serves until the token is cancelled or Dispose is called.
        /// A port that cannot be bound gives StateChanged(Stopped) and the task completes.
        /// </summary>
        public async Task RunAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            if (Interlocked.Exchange(ref started, 1) != 0)
                throw new InvalidOperationException("The web server has already been started.");
            if (Volatile.Read(ref stopped) != 0)
                return;

            SetState(WebServerState.Loading);
            try
            {
                lock (sync)
                {
                    if (stopSource.IsCancellationRequested)
                        return;
                    foreach (var port in options.Prefixes.Select(ParsePort).Distinct())
                    {
                        var address = EndPointManager.UseIpv6 ? IPAddress.IPv6Any : IPAddress.Any;
                        var listener = new TcpListener(address, port);
                        if (EndPointManager.UseIpv6)
                            listener.Server.DualMode = true;
                        // No ReuseAddress: Mono maps it to SO_REUSEPORT too, which lets a second server share a taken
                        // port. Mono's listeners re-bind over TIME_WAIT without it.
                        listeners.Add(listener);
                        listener.Start();
                    }
                }
            }
            catch (Exception e)
            {
                Log("cannot listen: " + e.Message);
                Stop();
                return;
            }

            using (cancellationToken.Register(Stop))
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    Stop();
                    return;
                }
                if (Volatile.Read(ref stopped) != 0)
                    return; // disposed while binding: Stopped was already reported
                SetState(WebServerState.Listening);
                List<Task> loops;
                lock (sync)
                    loops = listeners.Select(AcceptLoopAsync).ToList();
                await Task.WhenAll(loops).ConfigureAwait(false);
            }
            Stop();
        }

        public void Dispose() => Stop();

        private void Stop()
        {
            if (Interlocked.Exchange(ref stopped, 1) != 0)
                return;
            var wasRunning = State != WebServerState.Created;
            if (wasRunning && State != WebServerState.Loading)
                SetState(WebServerState.Stopping);
            lock (sync)
            {
                stopSource.Cancel();
                foreach (var listener in listeners)
                {
                    try { listener.Stop(); } catch (Exception) { }
                }
            }
            foreach (var client in clients.Keys)
            {
                try { client.Close(); } catch (Exception) { }
            }
            SetState(WebServerState.Stopped);
        }

        private void SetState(WebServerState newState)
        {
            State = newState;
            try
            {
                StateChanged?.Invoke(this, new WebServerStateChangedEventArgs(newState));
            }
            catch (Exception e)
            {
                Log("StateChanged handler failed: " + e);
            }
        }

        private static int ParsePort(string prefix)
        {
            // "https://*:9000/", "http://+:80/", "http://localhost/"
            var s = prefix.Trim();
            var secure = s.StartsWith("https:", StringComparison.OrdinalIgnoreCase);
            var start = s.IndexOf("://", StringComparison.Ordinal);
            var hostPort = start >= 0 ? s.Substring(start + 3) : s;
            var slash = hostPort.IndexOf('/');
            if (slash >= 0) hostPort = hostPort.Substring(0, slash);
            var colon = hostPort.LastIndexOf(':');
            if (colon >= 0 && colon > hostPort.LastIndexOf(']') && int.TryParse(hostPort.Substring(colon + 1), out var port))
                return port;
            return secure ? 443 : 80;
        }

        internal static void Log(string message) => Console.Error.WriteLine("[EmbedIO] " + message);

        private async Task AcceptLoopAsync(TcpListener listener)
        {
            while (!stopSource.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    if (stopSource.IsCancellationRequested)
                        break;
                    await Task.Delay(100).ConfigureAwait(false);
                    continue;
                }
                clients[client] = true;
                if (stopSource.IsCancellationRequested)
                {
                    client.Close();
                    clients.TryRemove(client, out _);
                    break;
                }
                _ = Task.Run(() => HandleClientAsync(client));
            }
        }

        private async Task HandleClientAsync(TcpClient client)
        {
            try
            {
                client.NoDelay = true;
                client.ReceiveTimeout = BodyReadTimeoutMs; // sync body reads; async reads are bounded below
                var remote = (IPEndPoint)client.Client.RemoteEndPoint;
                var local = (IPEndPoint)client.Client.LocalEndPoint;
                Stream stream = client.GetStream();
                BufferedConnection connection;
                using (var idle = new CancellationTokenSource(IdleTimeoutMs))
                using (idle.Token.Register(client.Close))
                {
                    if (options.Certificate != null)
                    {
                        var ssl = new SslStream(stream, false);
                        await ssl.AuthenticateAsServerAsync(options.Certificate, false,
                            SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false).ConfigureAwait(false);
                        stream = ssl;
                    }
                    connection = new BufferedConnection(stream);
                }

                var first = true;
                while (!stopSource.IsCancellationRequested)
                {
                    HttpRequest request;
                    using (var idle = new CancellationTokenSource(IdleTimeoutMs))
                    using (idle.Token.Register(client.Close))
                    {
                        request = await HttpRequest.ReadAsync(connection, options.Certificate != null, remote, local).ConfigureAwait(false);
                    }
                    if (request == null)
                    {
                        if (first) { /* connection opened and closed without a request */ }
                        break;
                    }
                    first = false;
                    var context = new HttpContext(request, connection, client, remote, local, () => stopSource.IsCancellationRequested);
                    if (request.ExpectsContinue)
                        connection.WriteAscii("HTTP/1.1 100 Continue\r\n\r\n");

                    await ProcessAsync(context).ConfigureAwait(false);
                    if (context.Upgraded || !context.HttpResponse.KeepAliveSent)
                        break;
                }
            }
            catch (Exception)
            {
                // broken or timed-out connection
            }
            finally
            {
                clients.TryRemove(client, out _);
                try { client.Close(); } catch (Exception) { }
            }
        }

        private async Task ProcessAsync(HttpContext context)
        {
            var response = context.HttpResponse;
            try
            {
                var handled = false;
                foreach (var module in modules)
                {
                    if (await module.HandleRequestAsync(context).ConfigureAwait(false))
                    {
                        handled = true;
                        break;
                    }
                }
                if (context.Upgraded)
                    return;
                if (!handled)
                    throw HttpException.NotFound();
            }
            catch (Exception e)
            {
                if (context.Upgraded)
                    return;
                var httpException = e as HttpException;
                if (httpException == null)
                    Log($"unhandled exception for {context.Request.HttpMethod} {context.Request.RawUrl}: {e}");
                if (response.Committed)
                {
                    response.KeepAliveSent = false; // headers are gone: cut the body short
                    return;
                }
                response.Reset();
                response.StatusCode = httpException?.StatusCode ?? 500;
                response.ContentType = "text/plain; charset=utf-8";
                var text = response.StatusCode + " " + HttpResponse.Reason(response.StatusCode)
                    + (httpException != null && httpException.HasCustomMessage ? "\n" + httpException.Message : "");
                var bytes = Encoding.UTF8.GetBytes(text);
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Finish();
        }
    }
}
