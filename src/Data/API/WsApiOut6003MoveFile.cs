/*
 * Move reply carrying the old path, new path and directory flag.
 */
namespace IxdaLin.Data.API
{
    public class WsApiOut6003MoveFile : WsApiOut
    {
        public string filenamefull { get; set; }
        public string newfilenamefull { get; set; }
        public int isdirectory { get; set; }
    }
}
