using System;
using System.Collections.Generic;
using NLog;

namespace IxdaLin.Manager
{
    /// <summary>
    /// Keys for one-step QR code login: the key in the QR code stands for the user it was made for, until a new key is
    /// made for that user or the user is deleted.
    /// </summary>
    public class QRCodeLoginManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public static QRCodeLoginManager Instance { get; } = new QRCodeLoginManager();

        private readonly Dictionary<string, string> useridByKey = new Dictionary<string, string>();

        private QRCodeLoginManager() { }

        public string CreateQRCodeKey(string userid)
        {
            string key = Guid.NewGuid().ToString("N");
            lock (useridByKey)
            {
                DeleteQRCodeKey(userid);
                useridByKey[key] = userid;
            }
            logger.Debug("qrcode key created for userid:" + userid);
            return key;
        }

        public string ValidLogin(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            lock (useridByKey)
            {
                string userid;
                return useridByKey.TryGetValue(key, out userid) ? userid : null;
            }
        }

        public void DeleteQRCodeKey(string userid)
        {
            lock (useridByKey)
            {
                List<string> keys = new List<string>();
                foreach (KeyValuePair<string, string> entry in useridByKey)
                {
                    if (string.Equals(entry.Value, userid))
                    {
                        keys.Add(entry.Key);
                    }
                }
                foreach (string key in keys)
                {
                    useridByKey.Remove(key);
                }
            }
        }
    }
}
