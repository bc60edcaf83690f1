using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxdaLin.Tests
{
    /// <summary>
    /// The real server, started by PCServiceServer.Instance.Start() on a free port saved first through
    /// CloudpcBusiness.UpdateCloudpcPort (the cloudpc's own port is put back at the end), and stopped through
    /// PCServiceServer.StopServer; plus a client of its HTTPS API
    /// that accepts the self-signed certificate, as a phone app does.
    /// </summary>
    public sealed class ServerFixture : IDisposable, WebServerChangedObserver
    {
        private readonly string observerName = "ServerFixture-" + Guid.NewGuid().ToString("N");
        private readonly BlockingCollection<int> ports = new BlockingCollection<int>();

        /// <summary>An HTTPS client that accepts the server's self-signed certificate.</summary>
        public static readonly HttpClient Http = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => true
        }) { Timeout = TimeSpan.FromSeconds(60) };

        private readonly int cloudpcPort;

        public int Port { get; private set; }

        public ServerFixture()
        {
            cloudpcPort = TestEnv.InitiatedCloudpc().port;
            // A thumbnail job that an earlier test's stop reached drops the requests made while it runs: let it end first.
            Assert.True(TestEnv.WaitFor(() => !(bool)typeof(FileimgHelper).GetField("working", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(FileimgHelper.Instance)));
            new CloudpcBusiness().UpdateCloudpcPort(FreePort());
            PCServiceServer.Instance.AddWebserverChangedObserver(observerName, this);
            PCServiceServer.Instance.Start();
            WaitListening();
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Any, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>The port the server told its observers it listens on (within 60 s).</summary>
        public int WaitListening()
        {
            int port;
            Assert.True(ports.TryTake(out port, 60000), "the server did not start listening");
            return Port = port;
        }

        public void OnPortChanged(int port)
        {
            ports.Add(port);
        }

        public void Dispose()
        {
            PCServiceServer.Instance.StopServer();
            PCServiceServer.Instance.RemoveWebserverChangedObserver(observerName);
            new CloudpcBusiness().UpdateCloudpcPort(cloudpcPort);
        }

        public HttpResponseMessage Send(HttpMethod method, string path, object body = null)
        {
            return Send(Port, method, path, body);
        }

        public static HttpResponseMessage Send(int port, HttpMethod method, string path, object body = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, $"https://127.0.0.1:{port}{path}");
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            return Http.SendAsync(request).Result;
        }

        /// <summary>POSTs {} to the path on this machine's port: the JSON reply (empty when there is none), or null when nothing answers.</summary>
        public static JObject TryPost(int port, string path)
        {
            try
            {
                string reply = Send(port, HttpMethod.Post, path, new { }).Content.ReadAsStringAsync().Result;
                return reply == "" ? new JObject() : JObject.Parse(reply);
            }
            catch (AggregateException)
            {
                return null;
            }
        }

        /// <summary>POSTs the body as JSON and returns the JSON reply.</summary>
        public JObject Post(string path, object body)
        {
            HttpResponseMessage response = Send(HttpMethod.Post, path, body);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>A user with password userid + "-pd" (as the first user "owner"), created when missing.</summary>
        public static string User(string userid)
        {
            UserBusiness business = new UserBusiness();
            if (business.GetUservoByUserid(userid) == null)
            {
                business.InsertUser(new Uservo { userid = userid, pwd = userid + "-pd", username = "User " + userid, note = "" });
            }
            return userid;
        }

        /// <summary>The home folder of the user (created with the user when missing) in the system folder.</summary>
        public static string Home(string userid)
        {
            return TestEnv.Sysfolder + "/Home/" + User(userid);
        }

        /// <summary>Logs the device in through /rest/user/login and returns its token.</summary>
        public string Login(string userid, string did)
        {
            JObject reply = Post("/rest/user/login", new { userid, pd = userid + "-pd", did, devicename = "Phone " + did, ostype = 1 });
            Assert.Equal(200, (int)reply["rcode"]);
            return (string)reply["token"];
        }

        public WsClient Connect()
        {
            return new WsClient(Port);
        }

        /// <summary>A WebSocket connection logged in with 1001 for a device of the user logged in through REST.</summary>
        public WsClient LoggedIn(string userid, string did)
        {
            string token = Login(User(userid), did);
            WsClient client = Connect();
            Assert.Equal(200, client.Login(did, token));
            return client;
        }
    }

    /// <summary>
    /// A WebSocket client over wss to /ws (TLS with the self-signed certificate accepted; Mono's ClientWebSocket cannot
    /// be told to accept it, so the handshake is sent by hand and System.Net.WebSockets.WebSocketProtocol frames).
    /// </summary>
    public sealed class WsClient : IDisposable
    {
        private readonly TcpClient tcp = new TcpClient();
        private readonly WebSocket socket;
        private readonly BlockingCollection<JObject> inbox = new BlockingCollection<JObject>();
        private readonly List<JObject> unclaimed = new List<JObject>();
        private int nextTaskid = 1;

        /// <summary>Completes when the server closes the connection.</summary>
        public Task Closed { get; }

        public WsClient(int port)
        {
            tcp.Connect(IPAddress.Loopback, port);
            SslStream ssl = new SslStream(tcp.GetStream(), false, (sender, cert, chain, errors) => true);
            ssl.AuthenticateAsClient("localhost");
            string key = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            byte[] request = Encoding.ASCII.GetBytes($"GET /ws HTTP/1.1\r\nHost: localhost:{port}\r\nUpgrade: websocket\r\n" +
                $"Connection: Upgrade\r\nSec-WebSocket-Key: {key}\r\nSec-WebSocket-Version: 13\r\n\r\n");
            ssl.Write(request, 0, request.Length);
            StringBuilder head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int b = ssl.ReadByte();
                Assert.True(b >= 0, "connection closed during the handshake: " + head);
                head.Append((char)b);
            }
            Assert.StartsWith("HTTP/1.1 101", head.ToString());
            socket = WebSocketProtocol.CreateFromStream(ssl, false, null, TimeSpan.FromSeconds(30));
            Closed = Task.Run(ReceiveLoop);
        }

        private async Task ReceiveLoop()
        {
            byte[] buffer = new byte[64 * 1024];
            MemoryStream message = new MemoryStream();
            try
            {
                while (true)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        inbox.Add(JObject.Parse(Encoding.UTF8.GetString(message.ToArray())));
                        message.SetLength(0);
                    }
                }
            }
            catch (Exception)
            {
                // the connection was cut
            }
            finally
            {
                inbox.CompleteAdding();
            }
        }

        public void Send(object message)
        {
            byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
            Assert.True(socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None).Wait(10000));
        }

        /// <summary>The next message with this msgid (others are kept for later), or null after the timeout.</summary>
        public JObject Next(int msgid, int timeoutMs = 10000)
        {
            lock (unclaimed)
            {
                JObject kept = unclaimed.Find(m => (int)m["msgid"] == msgid);
                if (kept != null)
                {
                    unclaimed.Remove(kept);
                    return kept;
                }
                DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
                JObject message;
                while (inbox.TryTake(out message, Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds)))
                {
                    if ((int)message["msgid"] == msgid)
                    {
                        return message;
                    }
                    unclaimed.Add(message);
                }
                return null;
            }
        }

        /// <summary>Sends a request (msgid + fields) with a new taskid and returns its reply (msgid + 4000, same taskid).</summary>
        public JObject Call(int msgid, object fields = null)
        {
            int taskid = nextTaskid++;
            JObject request = fields == null ? new JObject() : JObject.FromObject(fields);
            request["msgid"] = msgid;
            request["taskid"] = taskid;
            Send(request);
            JObject reply = Next(msgid + 4000);
            Assert.NotNull(reply);
            Assert.Equal(taskid, (int)reply["taskid"]);
            return reply;
        }

        public int Login(string did, string token)
        {
            return (int)Call(1001, new { did, token })["rcode"];
        }

        public void Dispose()
        {
            socket.Abort();
            tcp.Close();
        }
    }
}
