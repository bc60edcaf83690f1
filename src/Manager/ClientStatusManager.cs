/*
 * Keeps a count of the uploads and of the downloads that run for each device, keyed as userid_did.
 * After each start or end, every observer learns whether that device still has a transfer of that
 * kind running. One lock, taken on the observers dictionary, guards both counters and the observer
 * table. Observers are called on a copy of the observer list taken outside that lock, so a slow
 * observer never holds the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLin.Manager
{
    /// <summary>
    /// Counts the uploads and downloads that run for each device (userid + did) and tells the observers when they
    /// start and end.
    /// </summary>
    public class ClientStatusManager
    {
        public static ClientStatusManager Instance { get; } = new ClientStatusManager();

        /// <summary>
        /// A key is present only while its count is above 0, so isFileTransfering can test presence
        /// alone.
        /// </summary>
        private readonly Dictionary<string, int> uploadings = new Dictionary<string, int>();
        private readonly Dictionary<string, int> downloadings = new Dictionary<string, int>();
        private readonly Dictionary<string, ClientStatusObserver> observers = new Dictionary<string, ClientStatusObserver>();

        public void setUploadingfile(string userid, string did, bool status)
        {
            bool transfering = Count(uploadings, userid, did, status);
            foreach (ClientStatusObserver observer in GetObservers())
            {
                observer.UploadingFile(userid, did, transfering);
            }
        }

        public void setDownloadingfile(string userid, string did, bool status)
        {
            bool transfering = Count(downloadings, userid, did, status);
            foreach (ClientStatusObserver observer in GetObservers())
            {
                observer.DownloadingFile(userid, did, transfering);
            }
        }

        public bool isFileTransfering(string userid, string did)
        {
            string key = userid + "_" + did;
            // The same lock as in Count, so this read never sees a counter while it is being
            // changed.
            lock (observers)
            {
                return uploadings.ContainsKey(key) || downloadings.ContainsKey(key);
            }
        }

        public void AddObserver(string name, ClientStatusObserver observer)
        {
            lock (observers)
            {
                observers[name] = observer;
            }
        }

        /// <summary>
        /// One more (status true) or one fewer transfer of the device; returns whether any still runs.
        /// </summary>
        private bool Count(Dictionary<string, int> transfers, string userid, string did, bool status)
        {
            string key = userid + "_" + did;
            lock (observers)
            {
                // A missing key reads as 0. Two starts give 2, and one end gives 1, which is still
                // true. A second end removes the key and returns false. An end with no start gives
                // -1, so the key is simply dropped.
                transfers.TryGetValue(key, out int count);
                count = status ? count + 1 : count - 1;
                if (count > 0)
                {
                    transfers[key] = count;
                    return true;
                }
                transfers.Remove(key);
                return false;
            }
        }

        private List<ClientStatusObserver> GetObservers()
        {
            lock (observers)
            {
                return observers.Values.ToList();
            }
        }
    }
}
