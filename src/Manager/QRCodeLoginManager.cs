using System;

namespace IxdaLin.Manager
{
    public class QRCodeLoginManager
    {
        public static QRCodeLoginManager Instance { get; } = new QRCodeLoginManager();

        public string CreateQRCodeKey(string userid)
        {
            return null;
        }

        public string ValidLogin(string key)
        {
            return null;
        }

        public void DeleteQRCodeKey(string userid)
        {
        }
    }
}
