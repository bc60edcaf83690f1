using System;

namespace IxdaLin.Manager
{
    public class NotificationSenderManager
    {
        public static NotificationSenderManager Instance { get; } = new NotificationSenderManager();

        public void SendNotifyToAll(string text, string title, object data)
        {
        }

        public void SendNotifyToUser(string userid, string text, string title, object data)
        {
        }
    }
}
