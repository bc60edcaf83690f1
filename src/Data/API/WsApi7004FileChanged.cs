/*
 * Websocket message carrying a file's full path and three dates as text.
 */
namespace IxdaLin.Data.API
{
    public class WsApi7004FileChanged : WsApi
    {
        public string filenamefull { get; set; }
        public string ddate { get; set; }
        public string udate { get; set; }
        public string cdate { get; set; }
    }
}
