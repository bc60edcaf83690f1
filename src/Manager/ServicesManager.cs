using IxdaLin.Business;
using IxdaLin.Dao;
using IxdaLin.Data.Database;
using IxdaLin.Utils;
using Makaretu.Dns;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;

namespace IxdaLin.Manager
{
    /// <summary>
    /// Starts and stops the background services of the program: the HTTPS/WebSocket server, the
    /// file index watch, the file-change notice and event-log loops, the mDNS advertisement of this
    /// PC's service and port, and the network watch that keeps the cloudpc's host(s) current and
    /// tells the registered observers.
    /// </summary>
    public class ServicesManager : WebServerChangedObserver
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public static ServicesManager Instance { get; } = new ServicesManager();

        /// <summary>
        /// The DNS-SD service type this PC is advertised under; the instance name is the cloudpcid.
        /// </summary>
        public const string MDNS_SERVICE_NAME = "_ixdalin._tcp";

        private ConcurrentDictionary<string, NetworkChangedObserver> networkChangedObservers = new ConcurrentDictionary<string, NetworkChangedObserver>();
        private readonly object mdnsLock = new object();
        private ServiceDiscovery serviceDiscovery;

        private ServicesManager() { }

        public void InitServices()
        {
            // The server tells its listening port here, also when it moved to a free one, so the
            // advertisement follows it.
            PCServiceServer.Instance.RemoveWebserverChangedObserver(GetType().Name);
            PCServiceServer.Instance.AddWebserverChangedObserver(GetType().Name, this);
            PCServiceServer.Instance.Start();

            FileIndexHelper.Instance.StartIndexing();
            FileChangedAppNotifyManager.Instance.StartCheckingFileChangedEventAndSendNotify();
            EventlogCheckManager.Instance.StartChecking();

            NetworkChange.NetworkAvailabilityChanged -= NetworkAvailabilityChangedHandler;
            NetworkChange.NetworkAddressChanged -= NetworkAddressChangedHandler;
            NetworkChange.NetworkAvailabilityChanged += NetworkAvailabilityChangedHandler;
            NetworkChange.NetworkAddressChanged += NetworkAddressChangedHandler;
            // The address may have changed while the program was not running.
            UpdateCloudpcHosts();

            StartMDNSService();
        }

        public void stopThreads()
        {
            NetworkChange.NetworkAvailabilityChanged -= NetworkAvailabilityChangedHandler;
            NetworkChange.NetworkAddressChanged -= NetworkAddressChangedHandler;

            StopMDNSService();

            FileIndexHelper.Instance.StopIndexing();
            FileChangedAppNotifyManager.Instance.StopCheckingFileChangedEventAndSendNotify();
            EventlogCheckManager.Instance.StopChecking();

            PCServiceServer.Instance.RemoveWebserverChangedObserver(GetType().Name);
            WebSocketServer.Instance.StopCheckLoginThread();
            PCServiceServer.Instance.StopServer();
        }

        /// <summary>
        /// (Re)advertises this PC's service on the port stored in the cloudpc.
        /// </summary>
        public void StartMDNSService()
        {
            lock (mdnsLock)
            {
                StopMDNSService();
                try
                {
                    Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();
                    if (cloudpc == null)
                    {
                        logger.Error("cloudpc is null");
                        return;
                    }
                    logger.Debug("mDNS advertise {0}.{1} port {2}", cloudpc.cloudpcid, MDNS_SERVICE_NAME, cloudpc.port);
                    serviceDiscovery = new ServiceDiscovery();
                    serviceDiscovery.Advertise(new ServiceProfile(cloudpc.cloudpcid, MDNS_SERVICE_NAME, (ushort)cloudpc.port));
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
            }
        }

        private void StopMDNSService()
        {
            lock (mdnsLock)
            {
                if (serviceDiscovery == null)
                {
                    return;
                }
                try
                {
                    serviceDiscovery.Unadvertise();
                    serviceDiscovery.Dispose();
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
                serviceDiscovery = null;
            }
        }

        /// <summary>
        /// A page that registers again under the same name replaces its earlier registration.
        /// </summary>
        public void AddNetworkChangedObserver(string name, NetworkChangedObserver observer)
        {
            networkChangedObservers[name] = observer;
        }

        public void OnPortChanged(int port)
        {
            StartMDNSService();
        }

        private void NetworkAvailabilityChangedHandler(object sender, NetworkAvailabilityEventArgs e)
        {
            logger.Debug("NetworkAvailabilityChanged:{0}", e.IsAvailable);
            foreach (var observer in networkChangedObservers)
            {
                try
                {
                    observer.Value.NetworkAvailabilityChanged(e);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
        }

        private void NetworkAddressChangedHandler(object sender, EventArgs e)
        {
            string newip = UpdateCloudpcHosts();
            logger.Debug("NetworkAddressChanged:{0}", newip);
            // The advertised addresses are read when the advertisement starts.
            StartMDNSService();
            foreach (var observer in networkChangedObservers)
            {
                try
                {
                    observer.Value.NetworkIPAddrChanged(newip);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
        }

        /// <summary>
        /// Stores this PC's current address(es) in the cloudpc, as InitCloudpc does, and returns
        /// the address ("" when there is none).
        /// </summary>
        private string UpdateCloudpcHosts()
        {
            string myip = NetUtils.GetMyIP();
            try
            {
                CloudpcDAO cloudpcDao = new CloudpcDAO();
                Cloudpc cloudpc = cloudpcDao.GetCloudpc();
                string myiplist = NetUtils.GetMyIPList(";");
                // udate tells the clients to sync the cloudpc again, so it moves only on a change.
                if (cloudpc != null && !string.Equals(cloudpc.host, myip))
                {
                    cloudpcDao.updateHost(myip, DateTime.UtcNow);
                }
                if (cloudpc != null && !string.Equals(cloudpc.hosts, myiplist))
                {
                    cloudpcDao.updateHosts(myiplist, DateTime.UtcNow);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return myip;
        }
    }
}
