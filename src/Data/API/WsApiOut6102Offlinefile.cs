/*
 * Offline-file reply adding only the path and directory flag to WsApiOut.
 */
namespace IxdaLin.Data.API
{
    public class WsApiOut6102Offlinefile : WsApiOut
    {
        public string filenamefull { get; set; }
        public int isdirectory { get; set; }
    }
}
