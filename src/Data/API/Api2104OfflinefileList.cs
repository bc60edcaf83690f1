/*
 * Request and response shapes for the offline file list call. Both directions carry SimpleFileObj
 * entries, each pairing a full file name with an isdirectory flag.
 */
using System.Collections.Generic;

namespace IxdaLin.Data.API
{
    // API In
    public class SimpleFileObj
    {
        public string filenamefull { get; set; }        
        public int isdirectory { get; set; }        
    }
    public class WsApiIn2104OfflinefileList : WsApiIn
    {
        public List<SimpleFileObj> offlinefiles { get; set; }             
        public int action { get; set; }             
        public int isdirectory { get; set; }             
    }

    // API Out
    public class WsApiOut6104OfflinefileList : WsApiOut
    {
        public List<SimpleFileObj> offlinefiles { get; set; }             
    }
}
