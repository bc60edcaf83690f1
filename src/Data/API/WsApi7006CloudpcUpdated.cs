/*
 * Websocket message with only WsApi's taskid and msgid; its type alone carries the meaning.
 */
namespace IxdaLin.Data.API
{
    public class WsApi7006CloudpcUpdated : WsApi
    {
    }
}
