/*
 * Base of these websocket messages, holding taskid and msgid.
 */
namespace IxdaLin.Data.API
{
    public class WsApi
    {
        public int taskid { get; set; }
        public int msgid { get; set; }
    }
}
