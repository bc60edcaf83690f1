using System;

namespace IxdaLin.Manager
{
    public class ClientStatusManager
    {
        public static ClientStatusManager Instance { get; } = new ClientStatusManager();

        public void setUploadingfile(string userid, string did, bool status)
        {
        }

        public void setDownloadingfile(string userid, string did, bool status)
        {
        }

        public bool isFileTransfering(string userid, string did)
        {
            return false;
        }

        public void AddObserver(string name, ClientStatusObserver observer)
        {
        }
    }
}
