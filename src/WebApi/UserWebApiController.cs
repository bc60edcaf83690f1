/*
 * Handles user session routes: login, QR-code login, logout, token renewal, info updates and
 * update_pd. Each route deserializes the JSON body, delegates to UserBusiness and returns its
 * reply; any exception becomes a reply with RCODE_UNEXPECTED_ERROR. The login, QR-code and logout
 * routes also write an event log entry after the business call, so the logged rcode is the one
 * sent back. That logging sits in its own try, so a logging failure cannot change the reply.
 */
using EmbedIO;
using EmbedIO.Routing;
using EmbedIO.WebApi;
using IxdaLin.Business;
using IxdaLin.Data.API;
using IxdaLin.Utils;
using Newtonsoft.Json;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using static IxdaLin.Data.API.ApiOut;

namespace IxdaLin.WebApi
{
    public class UserWebApiController : WebApiController
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Which requests succeed is decided in UserBusiness.RestLogin. This method only adds the
        /// event log entry and the error fallback.
        /// </summary>
        [Route(HttpVerbs.Post, "/login")]
        public async Task<ApiOutRestUserLogin> PerformLogin()
        {
            ApiOutRestUserLogin apiOut;
            try
            {
                ApiInRestUserLogin apiIn = await HttpContext.GetRequestDataAsync<ApiInRestUserLogin>();

                var userBusiness = new UserBusiness();
                apiOut = userBusiness.RestLogin(apiIn);

                var eventlogBusiness = new EventlogBusiness();
                try
                {
                    // The log body is built from an explicit field list: device details from the
                    // request, plus cloud PC and user identity from the reply. No other request
                    // field is included.
                    var body = JsonConvert.SerializeObject(new
                    {
                        did = apiIn.did,
                        devicename = apiIn.devicename,
                        authtype = apiIn.authtype,
                        ostype = apiIn.ostype,
                        osver = apiIn.osver,
                        appver = apiIn.appver,
                        stagingapp = apiIn.stagingapp,
                        model = apiIn.model,
                        mf = apiIn.mf,
                        cloudpcname = apiOut.cloudpcname,
                        userid = apiOut.userid,
                        username = apiOut.username,
                    });
                    // Recorded under the route path with the reply's rcode, so each login that
                    // RestLogin answers is logged, whatever its result.
                    eventlogBusiness.addRestAPILog("/login", apiOut.rcode, body);
                }
                catch (Exception ex)
                {
                    // A logging failure is only written to NLog, and the apiOut from RestLogin is
                    // still returned.
                    logger.Error(ex);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                // Reached when the body cannot be read or RestLogin throws. No event log entry is
                // written in that case.
                apiOut = new ApiOutRestUserLogin();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = RDESC_UNEXPECTED_ERROR;
            }

            return apiOut;
        }

        [Route(HttpVerbs.Post, "/qrcode")]
        public async Task<ApiOutRestUserLogin> PerformQRCodeLogin()
        {
            ApiOutRestUserLogin apiOut;
            try
            {
                ApiInRestUserQrcode apiIn = await HttpContext.GetRequestDataAsync<ApiInRestUserQrcode>();
                // Logs the QR code key at Debug level before the login is attempted.
                logger.Debug("performLogin GetRequestDataAsync:{0}", apiIn.qrcodekey);

                var userBusiness = new UserBusiness();
                // RestQrcode returns the same reply type as a normal login, so clients can handle
                // both routes alike.
                apiOut = userBusiness.RestQrcode(apiIn);

                try
                {
                    var eventlogBusiness = new EventlogBusiness();
                    var body = JsonConvert.SerializeObject(new
                    {
                        did = apiIn.did,
                        devicename = apiIn.devicename,
                        authtype = apiIn.authtype,
                        ostype = apiIn.ostype,
                        osver = apiIn.osver,
                        appver = apiIn.appver,
                        stagingapp = apiIn.stagingapp,
                        model = apiIn.model,
                        mf = apiIn.mf,
                        cloudpcname = apiOut.cloudpcname,
                        userid = apiOut.userid,
                        username = apiOut.username,
                    });
                    eventlogBusiness.addRestAPILog("/qrcode", apiOut.rcode, body);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                apiOut = new ApiOutRestUserLogin();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                // The QR-code and logout routes use the literal System error! here, while login
                // uses RDESC_UNEXPECTED_ERROR.
                apiOut.rdesc = "System error!";
            }

            return apiOut;
        }

        [Route(HttpVerbs.Post, "/logout")]
        public async Task<ApiOutRestUserLogout> Logout()
        {
            ApiOutRestUserLogout apiOut;
            try
            {
                ApiInRestUserLogout apiIn = await HttpContext.GetRequestDataAsync<ApiInRestUserLogout>();

                var userBusiness = new UserBusiness();
                // RestLogout receives the whole request. The did it carries is also the only value
                // the event log records.
                apiOut = userBusiness.RestLogout(apiIn);

                try
                {
                    var eventlogBusiness = new EventlogBusiness();
                    var body = JsonConvert.SerializeObject(new
                    {
                        did = apiIn.did,
                    });
                    eventlogBusiness.addRestAPILog("/logout", apiOut.rcode, body);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                apiOut = new ApiOutRestUserLogout();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System error!";
            }

            return apiOut;
        }

        /// <summary>
        /// Token renewal and the two update routes write no event log. They only delegate and fall
        /// back to the error reply.
        /// </summary>
        [Route(HttpVerbs.Post, "/renew_token")]
        public async Task<ApiOutRestUserRenewToken> RenewToken()
        {
            ApiOutRestUserRenewToken apiOut;
            try
            {
                ApiInRestUserRenewToken apiIn = await HttpContext.GetRequestDataAsync<ApiInRestUserRenewToken>();

                var userBusiness = new UserBusiness();
                apiOut = userBusiness.RestRenewToken(apiIn);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                apiOut = new ApiOutRestUserRenewToken();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = RDESC_UNEXPECTED_ERROR;
            }

            return apiOut;
        }

        [Route(HttpVerbs.Post, "/update_info")]
        public async Task<ApiOutRestUserUpdateInfo> UpdateInfo()
        {
            ApiOutRestUserUpdateInfo apiOut;
            try
            {
                ApiInRestUserUpdateInfo apiIn = await HttpContext.GetRequestDataAsync<ApiInRestUserUpdateInfo>();

                var userBusiness = new UserBusiness();
                apiOut = userBusiness.RestUpdateInfo(apiIn);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                apiOut = new ApiOutRestUserUpdateInfo();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = RDESC_UNEXPECTED_ERROR;
            }

            return apiOut;
        }

        [Route(HttpVerbs.Post, "/update_pd")]
        public async Task<ApiOutRestUserUpdatePd> UpdatePd()
        {
            ApiOutRestUserUpdatePd apiOut;
            try
            {
                ApiInRestUserUpdatePd apiIn = await HttpContext.GetRequestDataAsync<ApiInRestUserUpdatePd>();

                var userBusiness = new UserBusiness();
                apiOut = userBusiness.RestUpdatePd(apiIn);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

                apiOut = new ApiOutRestUserUpdatePd();
                apiOut.rcode = RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = RDESC_UNEXPECTED_ERROR;
            }

            return apiOut;
        }
    }
}
