using System;
using System.Collections.Generic;

namespace IxdaLin.Manager
{
    /// <summary>
    /// Starts and stops the background services of the program.
    /// </summary>
    public class ServicesManager
    {
        public static ServicesManager Instance { get; } = new ServicesManager();

        public void InitServices()
        {
        }

        public void stopThreads()
        {
        }

        public void StartMDNSService()
        {
        }

        public void AddNetworkChangedObserver(string name, NetworkChangedObserver observer)
        {
        }
    }
}
