/*
 * Tracks WebSocket connections on "/ws" in one shared instance, with a wsClients entry keyed by
 * the connection's HttpContextId. A new connection starts with ConnectedTime set and no LoginTime.
 * A login message authenticates the device id and token, stamps LoginTime, userid and did, and
 * notifies observers. Every other message is handed to WebsocketBusiness.ParseWsApiIn, and its
 * reply is sent back. A background loop closes connections that have not logged in after five
 * seconds. Disconnecting removes the entry and notifies observers again.
 */
using NLog;
using EmbedIO;
using EmbedIO.Routing;
using EmbedIO.WebApi;
using EmbedIO.Files;
using EmbedIO.Sessions;
using EmbedIO.WebSockets;
using EmbedIO.Security;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IxdaLin.Business;
using IxdaLin.Data;
using IxdaLin.Data.API;
using IxdaLin.Data.Database;
using System.Threading;
using IxdaLin.Manager;

namespace IxdaLin
{
    public class WebSocketServer : WebSocketModule
    {
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The loop runs while the flag is true. StopCheckLoginThread only clears the flag, so the
        /// loop ends after its current delay.
        /// </summary>
        private Thread checkLoginThread;
        private bool runningCheckLoginThread = false;

        private WebsocketBusiness wbiz = new WebsocketBusiness();
        private EventlogBusiness ebiz = new EventlogBusiness();



        /// <summary>
        /// Shared by the connection callbacks and the login-check loop, which is why a concurrent
        /// dictionary is used. Scans use TryGetValue to skip entries removed meanwhile.
        /// </summary>
        private ConcurrentDictionary<string, WebsocketClientManager> wsClients
            = new ConcurrentDictionary<string, WebsocketClientManager>();
        /// <summary>
        /// Keyed by observer name; Add throws if the name is already registered.
        /// </summary>
        private Dictionary<string, WebsocketClientChangedObserver> websocketClientChangedObserver;

	/// <summary>
	/// The only instance, created when the type is first used; the constructor is private.
	/// </summary>
	private static WebSocketServer instance = new WebSocketServer();
	public static WebSocketServer Instance
	{
		get { return instance; }
	}

        private WebSocketServer()
            : base("/ws", true)
        {
            websocketClientChangedObserver = new Dictionary<string, WebsocketClientChangedObserver>();
        }


        /// <summary>
        /// Each call starts a new thread. Because KickClientsNotLoggedIn is async void, the thread
        /// runs it only up to the first await. Later passes continue on thread-pool threads after
        /// each delay.
        /// </summary>
        public void StartCheckLoginThread()
        {
            ThreadStart checkLoginThreadstart = new ThreadStart(KickClientsNotLoggedIn);
            checkLoginThread = new Thread(checkLoginThreadstart);
            runningCheckLoginThread = true;
            checkLoginThread.Start();
        }
        public void StopCheckLoginThread()
        {
            runningCheckLoginThread = false;
        }

        public void AddWebsocketClientChangedObserver(String name, WebsocketClientChangedObserver observer)
        {
            websocketClientChangedObserver.Add(name, observer);
        }
        public void RemoveWebsocketClientChangedObserver(String name)
        {
            websocketClientChangedObserver.Remove(name);
        }

        /// <summary>
        /// Scans all entries and matches on userid alone, whether or not the entry has logged in.
        /// </summary>
        public List<WebsocketClientManager> GetClientsByUserid(string userid)
        {
            List<WebsocketClientManager> clientlist = new List<WebsocketClientManager>();
            foreach (string key in wsClients.Keys)
            {
                if (!wsClients.TryGetValue(key, out WebsocketClientManager client)) continue;
                if (String.Equals(userid, client.userid))
                {
                    clientlist.Add(client);
                }
            }
            logger.Debug("userid:{0}, {1}", userid, clientlist.Count);
            return clientlist;
        }

        /// <summary>
        /// Closes every connection of the user without waiting for the close to finish, and drops
        /// each one from wsClients.
        /// </summary>
        public void KickClientByUserid(string userid)
        {
            string contextIDtoRemove = null;
            List<WebsocketClientManager> clientlist = GetClientsByUserid(userid);
            foreach (WebsocketClientManager client in clientlist)
            {
                var context = client.GetContext();
                {
                    if (String.Equals(userid, client.userid))
                    {
                        logger.Debug("KickClinetByUserid: " + userid + "!");
                        contextIDtoRemove = context.HttpContextId;
                        CloseAsync(context);
                    }
                    if (contextIDtoRemove != null)
                    {
                        wsClients.TryRemove(contextIDtoRemove, out _);
                    }
                }
            }
        }
        /// <summary>
        /// Like KickClientByUserid, but only closes connections whose device id also matches.
        /// </summary>
        public void KickClientByUseridAndDid(string userid, string did)
        {
            string contextIDtoRemove = null;
            List<WebsocketClientManager> clientlist = GetClientsByUserid(userid);
            foreach (WebsocketClientManager client in clientlist)
            {
                var context = client.GetContext();
                {
                    if (String.Equals(userid, client.userid) && String.Equals(did, client.did))
                    {
                        logger.Debug("KickClientByUseridAndDid: " + userid + ", " + did + "!");
                        contextIDtoRemove = context.HttpContextId;
                        CloseAsync(context);
                    }
                    if (contextIDtoRemove != null)
                    {
                        wsClients.TryRemove(contextIDtoRemove, out _);
                    }
                }
            }
        }

        /// <summary>
        /// Every five seconds it closes each connection that is at least five seconds old and still
        /// has no LoginTime. The collected IDs are removed after the scan, not during it.
        /// </summary>
        public async void KickClientsNotLoggedIn()
        {
            logger.Debug("KickClientsNotLoggedIn Start");
            List<string> contextIDsToKick = new List<string>();
            while (runningCheckLoginThread)
            {
                DateTime now = DateTime.UtcNow;

                foreach (string key in wsClients.Keys)
                {
                    if (!wsClients.TryGetValue(key, out WebsocketClientManager client)) continue;
                    var context = client.GetContext();

                    DateTime connectedTime = client.ConnectedTime;
                    // Grace period for logging in. A connection made just after a pass is closed
                    // at the second pass after it, so roughly five to ten seconds pass before it
                    // is closed.
                    if ((now - connectedTime).TotalSeconds <= 5)
                    {
                        continue;
                    }

                    {
                        if (client.LoginTime == null)
                        {
                            logger.Debug("KickClientsNotLoggedIn: {0} is NOT logged in!", key);
                            CloseAsync(context);
                            contextIDsToKick.Add(key);
                        }
                    }
                }

                foreach (string contextid in contextIDsToKick)
                {
                    wsClients.TryRemove(contextid, out _);
                }

                await Task.Delay(5000);
            }
            logger.Debug("KickClientsNotLoggedIn End");
        }



        /// <summary>
        /// Returns the login state of the first entry found with this userid, in enumeration order;
        /// false when none is found.
        /// </summary>
        public bool IsOnline(string userid)
        {
            bool online = false;
            foreach (string key in wsClients.Keys)
            {
                if (!wsClients.TryGetValue(key, out WebsocketClientManager client)) continue;
                if (String.Equals(userid, client.userid))
                {
                    return client.LoginTime != null;
                }
            }
            return online;
        }

        /// <summary>
        /// Same as above, but the device id must also match.
        /// </summary>
        public bool IsOnline(string userid, string did)
        {
            bool online = false;
            foreach (string key in wsClients.Keys)
            {
                if (!wsClients.TryGetValue(key, out WebsocketClientManager client)) continue;
                if (String.Equals(userid, client.userid) && String.Equals(did, client.did))
                {
                    return client.LoginTime != null;
                }
            }
            return online;
        }

        /// <summary>
        /// Returns the remote address of the first logged-in entry for this user and device, or
        /// null when there is none. An error reading the address is logged, and the scan goes on.
        /// </summary>
        public string GetClientIP(string userid, string did)
        {
            string ip = null;
            foreach (string key in wsClients.Keys)
            {
                if (!wsClients.TryGetValue(key, out WebsocketClientManager client)) continue;
                if (String.Equals(userid, client.userid) && String.Equals(did, client.did))
                {
                    if (client.LoginTime != null)
                    {
                        var context = client.GetContext();
                        if (context != null)
                        {
                            try
                            {
                                ip = context.RemoteEndPoint.Address.ToString();
                                break;
                            }
                            catch (Exception exc)
                            {
                                logger.Error(exc);
                            }
                        }
                    }
                }
            }
            return ip;
        }
        /// <summary>
        /// Sends to every logged-in connection. The exclusion list holds "userid_did" keys, so user
        /// "u1" on device "d2" is skipped when "u1_d2" is listed. Sends are not awaited.
        /// </summary>
        public void BroadcastMessage(string broadcastMessage, List<string> excludeClientidlist = null)
        {
            logger.Debug("BroadcastMessage");
            foreach (string key in wsClients.Keys)
            {
                if (!wsClients.TryGetValue(key, out WebsocketClientManager client)) continue;
                var context = client.GetContext();
                if (client != null)
                {
                    if (client.LoginTime != null)
                    {
                        if (excludeClientidlist != null) {
                            bool exclude = false;
                            try {
                                exclude = excludeClientidlist.Contains(client.userid + "_" + client.did);
                            } catch (Exception) {
                            }
                            if (!exclude) {
                                SendAsync(context, broadcastMessage);
                            }
                        } else {
                            SendAsync(context, broadcastMessage);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sends once per listed userid to each of that user's logged-in connections. A userid
        /// listed twice receives the message twice.
        /// </summary>
        public void BroadcastMessageTo(List<string> useridlist, string broadcastMessage)
        {
            logger.Debug("BroadcastMessageTo");
            foreach (string userid in useridlist)
            {
                foreach (WebsocketClientManager client in GetClientsByUserid(userid))
                {
                    if (client != null)
                    {
                        if (client.LoginTime != null)
                        {
                            var context = client.GetContext();
                            SendAsync(context, broadcastMessage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Messages from an unknown connection are ignored. The JSON is read once to get msgid,
        /// then read again into the concrete type. Malformed input is logged, and no reply is sent.
        /// </summary>
        protected override async Task OnMessageReceivedAsync(IWebSocketContext context, byte[] rxBuffer, IWebSocketReceiveResult rxResult)
        {
            string json = Encoding.GetString(rxBuffer);
            logger.Debug("OnMessageReceivedAsync, ID:{0}, message:{1}", context.HttpContextId, json);

            wsClients.TryGetValue(context.HttpContextId, out WebsocketClientManager client);
            if (client == null)
            {
                logger.Error("client == null");
                return;
            }

            try
            {
                WsApiIn wsApiIn = JsonConvert.DeserializeObject<WsApiIn>(json);
                if (wsApiIn.msgid == (int)WsApiType.WsApiInLogin)
                {
                    WsApiInLogin loginIn = JsonConvert.DeserializeObject<WsApiInLogin>(json);
                    UserBusiness ubiz = new UserBusiness();
                    // wbiz.Login decides the result code from the request and the looked-up user;
                    // the client is stamped only when that code is OK.
                    Userauth userauth = ubiz.GetUserauth(loginIn.did, loginIn.token);
                    WsApiOutLogin loginOut = wbiz.Login(loginIn, userauth);
                    if (loginOut.rcode == WsApiOut.RCODE_OK)
                    {
			            if (client != null)
			            {
		                    client.LoginTime = DateTime.UtcNow;
                            client.userid = userauth.userid;
                            client.did = userauth.did;
                            logger.Debug("wslogin userid:" + userauth.userid);
                            foreach (String key in websocketClientChangedObserver.Keys)
                            {
                            	websocketClientChangedObserver[key].connectionStatusChanged(userauth.userid, userauth.did, true);
                            }
			            }
			            else
			            {
			            	logger.Error("Cannot find client");
			            }
                    }
                    else
                    {
                        logger.Error(String.Format("{0}", loginOut.rcode));
                    }

                    string retMessage = JsonConvert.SerializeObject(loginOut);
                    // Both the request and the reply are written to the event log; a logging
                    // failure does not stop the reply.
                    try
                    {
                        ebiz.addWsAPILog(loginIn.msgid, context.HttpContextId, loginIn.did);
                        ebiz.addWsAPILog(loginOut.msgid, context.HttpContextId, retMessage);
                    }
                    catch (Exception exc)
                    {
                        logger.Error(exc.Message);
                    }
                    await SendAsync(context, retMessage);
                    return;
                }
                else
                {
                    // Non-login messages are passed along with the client entry, whether or not it
                    // has logged in.
                    string retMessage = wbiz.ParseWsApiIn(json, client);
                    await SendAsync(context, retMessage);
                }
            }
            catch (Exception exc)
            {
                logger.Error(exc.Message);
            }

        }

        /// <summary>
        /// Replaces any entry with the same ID. A fresh ConnectedTime starts the login grace
        /// period.
        /// </summary>
        protected override async Task OnClientConnectedAsync(IWebSocketContext context)
        {
            logger.Debug("OnClientConnectedAsync, ID:{0}", context.HttpContextId);
            WebsocketClientManager client = new WebsocketClientManager(context);
            client.ConnectedTime = DateTime.UtcNow;
            client.LoginTime = null;
            if (wsClients.ContainsKey(context.HttpContextId)) {
                wsClients.TryRemove(context.HttpContextId, out _);
            }
            wsClients[context.HttpContextId] = client;
            ebiz.addWsConnectedLog(context.HttpContextId);
        }

        /// <summary>
        /// Observers are notified even for a connection that never logged in. The disconnect is
        /// logged in either case, and a completed task is returned because nothing is awaited.
        /// </summary>
        protected override Task OnClientDisconnectedAsync(IWebSocketContext context)
        {
            logger.Debug("OnClientDisconnectedAsync, ID:{0}", context.HttpContextId);
            try
            {
			    if ( wsClients.ContainsKey(context.HttpContextId) )
			    {
				    wsClients.TryGetValue(context.HttpContextId, out WebsocketClientManager removedClient);
                    string removedUserid = removedClient.userid;
                    string removedDid = removedClient.did;
				    wsClients.TryRemove(context.HttpContextId, out _);
                    foreach (String key in websocketClientChangedObserver.Keys)
                    {
                    	websocketClientChangedObserver[key].connectionStatusChanged(removedUserid, removedDid, false);
                    }
			    }
                ebiz.addWsDisconnectedLog(context.HttpContextId);
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
            return Task.CompletedTask;
        }
    }
}
