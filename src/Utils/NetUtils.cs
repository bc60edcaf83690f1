using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace IxdaLin.Utils
{
    public class NetUtils
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns the first non-loopback IPv4 address in AddressList order, or "" when none is
        /// found or the lookup throws. Other 127.x addresses still pass, because only the exact
        /// string is compared.
        /// </summary>
        public static string GetMyIP()
        {
            

            try
            {
                IPHostEntry host;
                host = Dns.GetHostEntry(Dns.GetHostName());

                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        String myip = ip.ToString();
                        if(!String.Equals("127.0.0.1", myip))
                        {
                            return myip;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                logger.Error(e);
            }
            return "";
        }


        /// <summary>
        /// Applies the same filter as GetMyIP but joins every match with separatorChar. It returns
        /// "" when nothing matches, and DNS errors propagate because nothing is caught here.
        /// </summary>
        public static String GetMyIPList(string separatorChar = ";")
        {
            IPHostEntry host;
            host = Dns.GetHostEntry(Dns.GetHostName());
            List<String> iplist = new List<string>();
             foreach (IPAddress ip in host.AddressList)
             {
                 if (ip.AddressFamily == AddressFamily.InterNetwork)
                 {
                     String myip = ip.ToString();
                     if (!String.Equals("127.0.0.1", myip))
                     {
                        iplist.Add(myip);
                     }
                 }
             }
            return String.Join(separatorChar, iplist);
        }

        public static void ListMyIP()
        {
            try
            {
                logger.Debug("ListMyIP");
                IPHostEntry host;
                host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        logger.Debug(String.Format("ListMyIP:{0}", ip));
                    }
                }
            }
            catch(Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// A port counts as taken only if it is the local port of an entry from
        /// GetActiveTcpConnections; UDP is not checked. Contains compares the boxed ints by value.
        /// </summary>
        public static bool IsPortAvailable(int port)
        {
            ArrayList usedPort = new ArrayList();
            ListUsedTCPPort(ref usedPort);
            return !usedPort.Contains(port);

        }
        /// <summary>
        /// Appends to the caller's list without clearing it, so repeated calls or several
        /// connections on one port add duplicates.
        /// </summary>
        public static void ListUsedTCPPort(ref ArrayList usedPort)
        {
            IPGlobalProperties iProperties = IPGlobalProperties.GetIPGlobalProperties();
            IEnumerator enumerator = iProperties.GetActiveTcpConnections().GetEnumerator();
            while (enumerator.MoveNext())
            {
                TcpConnectionInformation tcpInfo = (TcpConnectionInformation)enumerator.Current;
                logger.Debug("Port {0} {1} {2} ", tcpInfo.LocalEndPoint, tcpInfo.RemoteEndPoint, tcpInfo.State);
                usedPort.Add(tcpInfo.LocalEndPoint.Port);
            }
        }
    }

}
