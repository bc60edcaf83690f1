/*
 * Hosts the local HTTPS server. Start picks the stored cloudpc port or the default, and
 * StartWithPort builds an EmbedIO server for that port and runs it on a long-running task tied to
 * one shared cancellation token. CreateWebServer wires up the REST controllers, the websocket
 * module, an optional static folder and a catch-all error route, then subscribes to state changes.
 * The state handler drives port probing: while currentPortToCheck is positive, a Stopped state
 * restarts the server and, after repeated stops, moves on to the next port. A Listening state
 * saves the working port, notifies the registered observers and disarms the probe.
 */
using System;
using System.Collections.Generic;
using EmbedIO;
using EmbedIO.Security;
using EmbedIO.WebApi;
using IxdaLin.Business;
using IxdaLin.Data;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.WebApi;
using NLog;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using EmbedIO.Actions;
using EmbedIO.Net;

namespace IxdaLin
{
    public class PCServiceServer
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #region singleton
        /// <summary>
        /// Built eagerly during type initialization, and the constructor is private, so this is the
        /// only instance.
        /// </summary>
        private static PCServiceServer instance = createInstance();

        private static PCServiceServer createInstance()
        {
            return new PCServiceServer();
        }
        public static PCServiceServer Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion singleton


        /// <summary>
        /// Shared by every server this instance starts and never replaced, because the field is
        /// readonly. Once it is cancelled, IsRunning turns false and StartWithPort refuses to start
        /// again.
        /// </summary>
        public readonly CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();

        private WebServer WebServer;

        private WebSocketServer webSocketServer;

        public bool IsRunning
        {
            get
            {
                return !CancellationTokenSource.Token.IsCancellationRequested;
            }
        }

        /// <summary>
        /// Set by StartWithPort before it calls CreateWebServer, which reads it for the listener
        /// prefix.
        /// </summary>
        private string[] BaseUrls;

        /// <summary>
        /// Port being probed. A positive value arms the state handler, and -1 means no probe is in
        /// progress; it is reset to -1 after a Listening state.
        /// </summary>
        private int currentPortToCheck = -1;
        /// <summary>
        /// Counts Stopped events on the current port. When it passes 5, the port is advanced and
        /// the count starts again.
        /// </summary>
        private int currentPortRetryTimes = 0;

        /// <summary>
        /// Keyed by name. Dictionary.Add throws on a duplicate name, and Remove with an unknown
        /// name does nothing.
        /// </summary>
        private Dictionary<String, WebServerChangedObserver> webserverChangedObserver;

        private PCServiceServer()
        {
            webserverChangedObserver = new Dictionary<String, WebServerChangedObserver>();
        }

        public void AddWebserverChangedObserver(String name, WebServerChangedObserver observer)
        {
            webserverChangedObserver.Add(name, observer);
        }

        public void RemoveWebserverChangedObserver(String name)
        {
            webserverChangedObserver.Remove(name);
        }

        public void Start()
        {
            // Port precedence: a stored cloudpc port above 0 wins. A missing record, or a port of
            // 0 or below, falls back to Const.DEFAULT_WEBSERVER_PORT.
            CloudpcBusiness business = new CloudpcBusiness();
            Cloudpc cloudpc = business.GetCloudpc();

            var port = Const.DEFAULT_WEBSERVER_PORT;
            if(cloudpc != null && cloudpc.port> 0)
            {
                logger.Debug("cloudpc.port:{port}", cloudpc.port);
                port = cloudpc.port;
            }
            logger.Debug("using port:{port}", port);


            StartWithPort(port);
        }

        private void StartWithPort(int port)
        {
            // Arms the state handler for this port before the server is built, so its state
            // changes during startup are evaluated.
            this.currentPortToCheck = port;
            CloudpcBusiness business = new CloudpcBusiness();
            Cloudpc cloudpc = business.GetCloudpc();
            BaseUrls = new string[] { $"https://*:{port}/" };


            try
            {
                // Cancellation is permanent for this instance, so a restart after cancel only logs
                // and returns.
                if (CancellationTokenSource.IsCancellationRequested)
                {
                    logger.Error("Abort server start, service was cancelled");
                    return;
                }

                logger.Debug($"Starting web server at {port}");

                // Static EmbedIO listener setting, applied before each build, that keeps the
                // listener from using IPv6.
                EndPointManager.UseIpv6 = false;

                CreateWebServer();
                // RunAsync is started without being awaited, so exceptions inside it never reach
                // the catch below. The retry logic relies on the server's state changes instead.
                _ = Task
                    .Factory.StartNew(() => WebServer.RunAsync(this.CancellationTokenSource.Token),
                      TaskCreationOptions.LongRunning).ConfigureAwait(false);

                // Logged once the task is queued, not once the port is actually bound.
                logger.Debug("Web server running at {port}", port);
               
            }
            catch (Exception e)
            {
                logger.Error("Failed to start web server: " + e.Message);
                logger.Error(e);
            }
        }

        private void CreateWebServer()
        {

            // Taken from WebSocketServer.Instance on each build and added as a module to every new
            // server. Its login-check thread is started at the end of the build.
            webSocketServer = WebSocketServer.Instance;

            string HTML_ROOT = HtmlRoot();

            // A new certificate pair is generated on every build: a root with the given subject,
            // then a non-intermediate leaf issued by it. Only the leaf is attached to the
            // listener.
            X509Certificate2 caCert = new X509Certificate2Builder
            {
                SubjectName = $"CN=com.pelravel.ixdalin"
            }.Build();

            X509Certificate2 cert = new X509Certificate2Builder
            {
                SubjectName = $"CN=com.pelravel.ixdalin",
                Issuer = caCert,
                Intermediate = false
            }.Build();

            // Both branches register the same REST routes, CORS policy and websocket module; only
            // the static folder mapping differs. HtmlRoot returns null only when building the path
            // throws.
            if (!String.IsNullOrEmpty(HTML_ROOT))
            {
                // Modules are tried in order: the REST APIs, the websocket module, then the static
                // files. Only requests none of them handle reach the catch-all ActionModule. The
                // true argument marks the folder contents as changeable at runtime.
                WebServer = new WebServer(o => o
                   .WithUrlPrefixes(BaseUrls)
                   .WithMode(HttpListenerMode.EmbedIO)
                   .WithCertificate(cert)
                   ).WithLocalSessionManager().WithCors("*", "*", "*")
               .WithWebApi("/rest/info", m => m.WithController<InfoWebApiController>())
               .WithWebApi("/rest/user", m => m.WithController<UserWebApiController>())
               .WithWebApi("/rest/sync", m => m.WithController<SyncWebApiController>())
               .WithWebApi("/rest/file", m => m.WithController<FileWebApiController>())
               .WithModule(webSocketServer)
               .WithStaticFolder("/", HTML_ROOT, true)
               .WithModule(new ActionModule("/", HttpVerbs.Any, ctx =>
               {
                   // Unmatched requests of any verb get a CredentialReply wrapping "Error" as
                   // their body.
                   logger.Error($"Attempted to request unknown endpoint {ctx.Request.HttpMethod}:{ctx.Request.Url}");
                   return ctx.SendDataAsync(new CredentialReply<string>("Error"));
               }));
            }
            else
            {
                logger.Error("HtmlRoot is empty");
                WebServer = new WebServer(o => o
                   .WithUrlPrefixes(BaseUrls)
                   .WithMode(HttpListenerMode.EmbedIO)
                   .WithCertificate(cert)
                   ).WithLocalSessionManager().WithCors("*", "*", "*")
               .WithWebApi("/rest/info", m => m.WithController<InfoWebApiController>())
               .WithWebApi("/rest/user", m => m.WithController<UserWebApiController>())
               .WithWebApi("/rest/sync", m => m.WithController<SyncWebApiController>())
               .WithWebApi("/rest/file", m => m.WithController<FileWebApiController>())
               .WithModule(webSocketServer)
               .WithModule(new ActionModule("/", HttpVerbs.Any, ctx =>
               {
                   logger.Error($"Attempted to request unknown endpoint {ctx.Request.HttpMethod}:{ctx.Request.Url}");
                   return ctx.SendDataAsync(new CredentialReply<string>("Error"));
               }));
            }
            // start server check login websocket thread
            webSocketServer.StartCheckLoginThread();
            // Subscribed before the caller schedules RunAsync, so the startup transitions reach
            // the handler.
            WebServer.StateChanged += WebServerStateChangedEventHandler;
        }

        public void StopServer()
        {
            if (WebServer != null)
            {
                WebServer.Dispose();
            }
            WebServer = null;
        }

        /// <summary>
        /// Re-reads the stored port, so a port saved by an earlier successful probe is used.
        /// </summary>
        public void RestartServer()
        {
            StopServer();
            Start();
        }

        public void RestartServerWithPort(int port)
        {
            StopServer();
            StartWithPort(port);
        }

        /// <summary>
        /// Does nothing unless a probe is armed. This covers the normal running state after a
        /// successful Listening event.
        /// </summary>
        private void WebServerStateChangedEventHandler(object sender, WebServerStateChangedEventArgs e)
        {
            logger.Debug("WebServer New State - {state}, currentPortToCheck:{currentPortToCheck}", e.NewState, currentPortToCheck);
            if (currentPortToCheck > 0)
            {
                if (e.NewState == WebServerState.Stopped)
                {
                    logger.Debug("Stopped");
                    // Example: starting at 8000, stops one to five restart on 8000. The sixth
                    // moves the probe to 8001 and resets the count, and six more stops there move
                    // it to 8002.
                    currentPortRetryTimes++;
                    if (currentPortRetryTimes > 5)
                    {
                        //port is occupied, move to next port
                        currentPortRetryTimes = 0;
                        currentPortToCheck++;
                    }
                    if (currentPortToCheck <= 655536)
                    {
                        StopServer();
                        StartWithPort(currentPortToCheck);
                    }
                }
                else if (e.NewState == WebServerState.Listening)
                {

                    // Saves the port only when it differs from the stored one, so the next Start
                    // binds it directly. A missing cloudpc record skips the save, but observers
                    // are still notified.
                    CloudpcBusiness cloudpcBusiness = new CloudpcBusiness();
                    Cloudpc cloudpc = cloudpcBusiness.GetCloudpc();
                    if (cloudpc != null && currentPortToCheck != cloudpc.port)
                    {
                        cloudpcBusiness.UpdateCloudpcPort(currentPortToCheck);
                    }

                    // Each registered observer is called synchronously with the port that is now
                    // listening.
                    foreach (String name in webserverChangedObserver.Keys)
                    {
                        webserverChangedObserver[name].OnPortChanged(currentPortToCheck);
                    }
                    // Disarms probing so that later state changes do not restart the server.
                    currentPortToCheck = -1;
                }
            }
        }

        /// <summary>
        /// Resolves web_folder under the process working directory, not the executable folder. The
        /// path is returned whether or not the folder exists.
        /// </summary>
        private string HtmlRoot()
        {
            string htmlRootPath = null;
            try
            {
                string workingDirectory = Environment.CurrentDirectory;
                logger.Debug("workingDirectory:" + workingDirectory);
                htmlRootPath = System.IO.Path.Combine(workingDirectory, "web_folder");
                logger.Debug("htmlRootPath:" + htmlRootPath);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return htmlRootPath;
        }

        #region unit
        /// <summary>
        /// Single-property wrapper used as the reply body of the catch-all route. The property name
        /// credential becomes the key in the serialized reply.
        /// </summary>
        public class CredentialReply<T>
        {
            public CredentialReply(T credential)
            {
                this.credential = credential;
            }

            public T credential { get; set; }
        }

        #endregion unit
    }
}
