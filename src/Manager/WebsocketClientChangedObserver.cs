/*
 * Callback contract told when the websocket connection for a userid and did goes online or
 * offline.
 */
using NLog;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;


namespace IxdaLin.Manager
{
    public interface WebsocketClientChangedObserver
    {
        void connectionStatusChanged(string userid, string did, bool online);
    }
}
