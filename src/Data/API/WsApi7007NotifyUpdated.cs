/*
 * Websocket message carrying nothing beyond WsApi's taskid and msgid.
 */
namespace IxdaLin.Data.API
{
    public class WsApi7007NotifyUpdated : WsApi
    {
    }
}
