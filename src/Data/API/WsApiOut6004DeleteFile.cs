/*
 * Delete reply carrying the item's full path and its directory flag.
 */
namespace IxdaLin.Data.API
{
    public class WsApiOut6004DeleteFile : WsApiOut
    {
        public string filenamefull { get; set; }
        public int isdirectory { get; set; }
    }
}
