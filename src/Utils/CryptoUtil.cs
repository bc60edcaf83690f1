/*
 * Hashes the UTF-8 bytes of a string with MD5 and returns the 16-byte digest as 32 uppercase hex
 * characters, with the dashes from BitConverter removed.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace IxdaLin.Utils
{
    public class CryptoUtil
    {
        public static string EncryptMD5(string str)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] sInputBytes = Encoding.UTF8.GetBytes(str);
                byte[] sOutputBytes = md5.ComputeHash(sInputBytes);
                return BitConverter.ToString(sOutputBytes).Replace("-", string.Empty).ToUpper();
            }
        }
    }
}
