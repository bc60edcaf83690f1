/*
 * Receives sync pushes for cloud PCs, users, notifications, file indexes, shared files and offline
 * files. Each route deserializes the JSON body into its request type, hands it to the matching
 * business class and returns that class's reply unchanged. Any exception, from parsing or from the
 * business call, is logged and turned into a reply with RCODE_UNEXPECTED_ERROR. These failures
 * therefore reach the client as a JSON object rather than an HTTP error status.
 */
using EmbedIO;
using EmbedIO.Routing;
using EmbedIO.WebApi;
using IxdaLin.Business;
using IxdaLin.Data.API;
using IxdaLin.Utils;
using System;
using System.Threading.Tasks;
using static IxdaLin.Data.API.ApiOut;

namespace IxdaLin.WebApi
{
    public class SyncWebApiController : WebApiController
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Unlike the other routes here, the error reply of this route carries the literal text
        /// System error! instead of RDESC_UNEXPECTED_ERROR.
        /// </summary>
        [Route(HttpVerbs.Post, "/synccloudpc")]
        public async Task<ApiOutRestSyncCloudpc> SyncCloudpc()
        {
            ApiOutRestSyncCloudpc apiOut;
            try
            {
                // A body that fails to deserialize raises an exception here. The catch below
                // handles it the same way as a business error.
                ApiInRestSyncCloudpc apiIn = await HttpContext.GetRequestDataAsync<ApiInRestSyncCloudpc>();

                var userBusiness = new UserBusiness();
                apiOut = userBusiness.RestSyncCloudpc(apiIn);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                apiOut = new ApiOutRestSyncCloudpc();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System error!";
            }

            return apiOut;
        }

        [Route(HttpVerbs.Post, "/syncuser")]
        public async Task<ApiOutRestSyncUser> SyncUser()
        {
            ApiOutRestSyncUser apiOut;
            try
            {

                ApiInRestSyncUser apiIn = await HttpContext.GetRequestDataAsync<ApiInRestSyncUser>();
                // Logs the whole request object at Debug level. The four routes after this one do
                // the same; SyncCloudpc does not.
                logger.Debug(apiIn);

                var userBusiness = new UserBusiness();
                apiOut = userBusiness.RestSyncUser(apiIn);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                apiOut = new ApiOutRestSyncUser();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = RDESC_UNEXPECTED_ERROR;
            }

            return apiOut;
        }

        [Route(HttpVerbs.Post, "/syncnotify")]
        public async Task<ApiOutRestSyncNotify> SyncNotify()
        {
            ApiOutRestSyncNotify apiOut;
            try
            {
                ApiInRestSyncNotify apiIn = await HttpContext.GetRequestDataAsync<ApiInRestSyncNotify>();

                logger.Debug(apiIn);

                var notifyBusiness = new NotifyBusiness();
                // Notifications go to NotifyBusiness rather than UserBusiness. Only the handler
                // class differs from the routes above.
                apiOut = notifyBusiness.RestSyncNotify(apiIn);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                apiOut = new ApiOutRestSyncNotify();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = RDESC_UNEXPECTED_ERROR;
            }

            return apiOut;
        }

        [Route(HttpVerbs.Post, "/syncfileindex")]
        public async Task<ApiOutRestSyncFileindex> SyncFileindex()
        {
            ApiOutRestSyncFileindex apiOut;
            try
            {
                ApiInRestSyncFileindex apiIn = await HttpContext.GetRequestDataAsync<ApiInRestSyncFileindex>();

                logger.Debug(apiIn);

                var fileBusiness = new FileBusiness();
                apiOut = fileBusiness.RestSyncFileindex(apiIn);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                apiOut = new ApiOutRestSyncFileindex();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = RDESC_UNEXPECTED_ERROR;
            }

            return apiOut;
        }

        [Route(HttpVerbs.Post, "/syncsharefile")]
        public async Task<ApiOutRestSyncSharefile> SyncShareFile()
        {
            ApiOutRestSyncSharefile apiOut;
            try
            {
                ApiInRestSyncSharefile apiIn = await HttpContext.GetRequestDataAsync<ApiInRestSyncSharefile>();

                logger.Debug(apiIn);

                var sharefileBusiness = new SharefileBusiness();
                apiOut = sharefileBusiness.RestSyncSharefile(apiIn);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                apiOut = new ApiOutRestSyncSharefile();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = RDESC_UNEXPECTED_ERROR;
            }
            return apiOut;
        }


        /// <summary>
        /// Follows the same pattern as the other routes: parse, log, delegate to
        /// OfflinefileBusiness, or fall back to the unexpected-error reply.
        /// </summary>
        [Route(HttpVerbs.Post, "/syncofflinefile")]
        public async Task<ApiOutRestSyncOfflinefile> SyncOfflineFile()
        {
            ApiOutRestSyncOfflinefile apiOut;
            try
            {
                ApiInRestSyncOfflinefile apiIn = await HttpContext.GetRequestDataAsync<ApiInRestSyncOfflinefile>();


                logger.Debug(apiIn);

                var offlinefileBusiness = new OfflinefileBusiness();
                apiOut = offlinefileBusiness.RestSyncOfflinefile(apiIn);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                apiOut = new ApiOutRestSyncOfflinefile();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = RDESC_UNEXPECTED_ERROR;
            }
            return apiOut;
        }
    }
}
