/*
 * Inbound request that needs nothing beyond taskid and msgid.
 */
namespace IxdaLin.Data.API
{
    public class WsApiIn2008RecentFile : WsApiIn
    {
    }
}
