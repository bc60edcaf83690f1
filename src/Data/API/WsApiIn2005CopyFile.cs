/*
 * Inbound copy request: source path, destination path and directory flag.
 */
namespace IxdaLin.Data.API
{
    public class WsApiIn2005CopyFile : WsApiIn
    {
        public string filenamefull { get; set; }
        public string newfilenamefull { get; set; }
        public int isdirectory { get; set; }
    }
}
