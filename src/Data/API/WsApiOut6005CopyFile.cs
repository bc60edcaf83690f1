/*
 * Copy reply carrying the source path, new path and directory flag.
 */
namespace IxdaLin.Data.API
{
    public class WsApiOut6005CopyFile : WsApiOut
    {
        public string filenamefull { get; set; }
        public string newfilenamefull { get; set; }
        public int isdirectory { get; set; }
    }
}
