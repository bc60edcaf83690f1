using System;
using EmbedIO.WebSockets;

namespace IxdaLin.Manager
{
    /// <summary>
    /// One record per WebSocket connection: who logged in on it, and when.
    /// </summary>
    public class WebsocketClientManager
    {
        private readonly IWebSocketContext context;

        public string userid { get; set; }
        public string did { get; set; }
        public DateTime ConnectedTime { get; set; }
        /// <summary>
        /// Null until the client has logged in with 1001.
        /// </summary>
        public DateTime? LoginTime { get; set; }

        public WebsocketClientManager(IWebSocketContext context)
        {
            this.context = context;
            ConnectedTime = DateTime.UtcNow;
        }

        public IWebSocketContext GetContext()
        {
            return context;
        }
    }
}
