/*
 * Inbound websocket login carrying did and token.
 */
namespace IxdaLin.Data.API
{
    public class WsApiInLogin : WsApiIn
    {
        public string did { get; set; }
        public string token { get; set; }
    }
}
