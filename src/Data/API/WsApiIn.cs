/*
 * Base for inbound websocket requests; it adds nothing to WsApi.
 */
namespace IxdaLin.Data.API
{
    public class WsApiIn : WsApi
    {
    }
}
