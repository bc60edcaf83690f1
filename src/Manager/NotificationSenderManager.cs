using IxdaLin.Business;
using IxdaLin.Dao;
using IxdaLin.Data.Database;
using Newtonsoft.Json;
using NLog;
using PushServices;
using System;

namespace IxdaLin.Manager
{
    /// <summary>
    /// Sends a notice as a push to every registered device of the target users: Android devices
    /// through FCM with the cloudpc's gcm keys, iOS devices through APNs with ios_key (ios_key_dev
    /// for a staging app) and, when the device gave a VoIP token, a VoIP push with ios_voip. A
    /// registration id that the push service calls invalid is reset.
    /// </summary>
    public class NotificationSenderManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public static NotificationSenderManager Instance { get; } = new NotificationSenderManager();

        public void SendNotifyToAll(string text, string title, object data)
        {
            Send(null, text, title, data);
        }

        public void SendNotifyToUser(string userid, string text, string title, object data)
        {
            Send(userid, text, title, data);
        }

        /// <summary>
        /// userid null means every user. A failure is logged only, so the notice itself stays
        /// stored and sent to the WebSocket clients.
        /// </summary>
        private void Send(string userid, string text, string title, object data)
        {
            try
            {
                Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();
                if (cloudpc == null)
                {
                    logger.Error("cloudpc is null");
                    return;
                }

                UserBusiness userBusiness = new UserBusiness();
                foreach (Userauth auth in new UserauthDAO().GetUserauthWithValidRegisterid())
                {
                    // The query already leaves out the empty string that resetInvalidRegisterid writes.
                    if (string.IsNullOrEmpty(auth.registerid) || (userid != null && !string.Equals(userid, auth.userid)))
                    {
                        continue;
                    }

                    PushMessage message;
                    if (auth.ostype == Userauth.OSTYPE_IOS)
                    {
                        bool sandbox = auth.stagingapp == 1;
                        message = new PushMessage
                        {
                            Platform = PushPlatform.Apns,
                            Key = sandbox ? cloudpc.ios_key_dev : cloudpc.ios_key,
                            Sandbox = sandbox,
                            RegistrationId = auth.registerid,
                            Payload = JsonConvert.SerializeObject(new { aps = new { alert = new { title = title, body = text }, sound = "default" }, data = data })
                        };
                        if (!string.IsNullOrEmpty(auth.reg_voip))
                        {
                            PushGateway.Send(new PushMessage
                            {
                                Platform = PushPlatform.ApnsVoip,
                                Key = cloudpc.ios_voip,
                                Sandbox = sandbox,
                                RegistrationId = auth.reg_voip,
                                Payload = JsonConvert.SerializeObject(new { aps = new { }, data = data })
                            });
                        }
                    }
                    else
                    {
                        message = new PushMessage
                        {
                            Platform = PushPlatform.Fcm,
                            Key = cloudpc.gcm_api_key,
                            SenderId = cloudpc.gcm_senserid,
                            RegistrationId = auth.registerid,
                            Payload = JsonConvert.SerializeObject(new { to = auth.registerid, notification = new { title = title, body = text }, data = data })
                        };
                    }

                    if (PushGateway.Send(message) == PushResult.InvalidRegistration)
                    {
                        logger.Info("invalid registerid of {0}/{1}", auth.userid, auth.did);
                        userBusiness.resetInvalidRegisterid(auth.registerid, DateTime.UtcNow);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
    }
}
