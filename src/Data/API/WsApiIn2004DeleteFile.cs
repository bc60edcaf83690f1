/*
 * Inbound delete request: the item's full path and its directory flag.
 */
namespace IxdaLin.Data.API
{
    public class WsApiIn2004DeleteFile : WsApiIn
    {
        public string filenamefull { get; set; }
        public int isdirectory { get; set; }
    }
}
