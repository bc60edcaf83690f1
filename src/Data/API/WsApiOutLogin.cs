/*
 * Websocket login reply adding nothing to WsApiOut.
 */
namespace IxdaLin.Data.API
{
    public class WsApiOutLogin : WsApiOut
    {
    }
}
