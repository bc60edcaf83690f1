/*
 * Callback contract reporting upload or download status for a userid and did.
 */
using System.Collections.Concurrent;

namespace IxdaLin.Manager
{
    public interface ClientStatusObserver
    {
        void UploadingFile(string userid, string did, bool status);
        void DownloadingFile(string userid, string did, bool status);
    }
}
