/*
 * Inbound move request: current path, target path and directory flag.
 */
namespace IxdaLin.Data.API
{
    public class WsApiIn2003MoveFile : WsApiIn
    {
        public string filenamefull { get; set; }
        public string newfilenamefull { get; set; }
        public int isdirectory { get; set; }
    }
}
