/*
 * Callback contract for network availability changes and for a new IP address.
 */
using System;
using System.Collections.Concurrent;
using System.Management;
using System.Net.NetworkInformation;

namespace IxdaLin.Manager
{
    public interface NetworkChangedObserver
    {
        void NetworkAvailabilityChanged(NetworkAvailabilityEventArgs e);
        void NetworkIPAddrChanged(String newip);
    }
}
