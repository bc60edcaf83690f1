/*
 * Exposes two routes. One returns version data built by CloudpcBusiness; the other brings the main
 * window to the front when the call comes from the same machine.
 */
using EmbedIO;
using EmbedIO.Routing;
using EmbedIO.WebApi;
using IxdaLin.Business;
using IxdaLin.Data.API;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaLin.WebApi
{
    public class InfoWebApiController : WebApiController
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        [Route(HttpVerbs.Post, "/version")]
        public async Task<ApiOutRestInfoVersion> GetVersion()
        {
            CloudpcBusiness cloudpcBusiness = new CloudpcBusiness();
            return cloudpcBusiness.RestGetVersion();
        }

        [Route(HttpVerbs.Post, "/activate")]
        public void ActivateWindow()
        {
            try
            {
                string ip = HttpContext.RemoteEndPoint.Address.ToString();

                if (String.Equals(ip, "127.0.0.1"))
                {
                    MainForm.currentMainForm.activateWindow();
                }
                else
                {
                    logger.Warn("activate call from another IPAddr:" + ip);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
    }
}
