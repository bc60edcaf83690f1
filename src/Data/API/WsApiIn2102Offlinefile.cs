/*
 * Inbound offline-file request: path, action code and directory flag.
 */
namespace IxdaLin.Data.API
{
    public class WsApiIn2102Offlinefile : WsApiIn
    {
        public string filenamefull { get; set; }
        public int action { get; set; }
        public int isdirectory { get; set; }
    }
}
