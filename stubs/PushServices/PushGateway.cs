// Stand-in for the push services FCM (Android) and APNs (iOS), outside servers that cannot be reached here.
// It sends nothing: it takes each message, logs it and keeps it in Sent. It answers InvalidRegistration for a
// registration id only after a test has named that id with MarkInvalid; every other message counts as delivered.
using System.Collections.Generic;
using NLog;

namespace PushServices
{
    public enum PushPlatform
    {
        Fcm,
        Apns,
        ApnsVoip,
    }

    public enum PushResult
    {
        Delivered,
        InvalidRegistration,
    }

    public class PushMessage
    {
        public PushPlatform Platform { get; set; }
        /// <summary>The server key (FCM) or certificate key (APNs) the message is sent with.</summary>
        public string Key { get; set; }
        /// <summary>FCM only: the sender id.</summary>
        public string SenderId { get; set; }
        /// <summary>APNs only: send to the development (sandbox) environment.</summary>
        public bool Sandbox { get; set; }
        public string RegistrationId { get; set; }
        /// <summary>The JSON body the push service would receive.</summary>
        public string Payload { get; set; }
    }

    public static class PushGateway
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly List<PushMessage> sent = new List<PushMessage>();
        private static readonly HashSet<string> invalid = new HashSet<string>();

        public static PushResult Send(PushMessage message)
        {
            lock (sent)
            {
                sent.Add(message);
                PushResult result = invalid.Contains(message.RegistrationId) ? PushResult.InvalidRegistration : PushResult.Delivered;
                logger.Info("push {0} to {1} (sandbox {2}): {3} -> {4}", message.Platform, message.RegistrationId, message.Sandbox, message.Payload, result);
                return result;
            }
        }

        /// <summary>The messages taken so far.</summary>
        public static List<PushMessage> Sent
        {
            get { lock (sent) { return new List<PushMessage>(sent); } }
        }

        /// <summary>For tests: the push service will call this registration id invalid.</summary>
        public static void MarkInvalid(string registrationId)
        {
            lock (sent) { invalid.Add(registrationId); }
        }
    }
}
