/*
 * Reports the total size of the drive that holds the cloud PC's system folder, and formats byte
 * counts with binary (1024-based) unit suffixes. The size lookup fetches the Cloudpc record
 * through CloudpcBusiness. Whenever it cannot resolve a drive, it logs an error and returns 0.
 */
using System;
using System.IO;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using NLog;


namespace IxdaLin.Utils
{
    public class DataUsageUtil
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Indexed by how many times the size was divided by 1024; Int64.MaxValue reaches at most
        /// index 6 ("EB"), so the table is never overrun.
        /// </summary>
        static string[] suffixes = new string[] { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        //total space in bytes
        public static Int64 GetDriveTotalSpace()
        {

            Int64 totalSpace = 0;
            CloudpcBusiness cloudPcBusiness = new CloudpcBusiness();
            Cloudpc cloudpc = cloudPcBusiness.GetCloudpc();
            if (cloudpc != null)
            {
                try
                {
                    // Any exception from the path root or DriveInfo is logged below, and the
                    // method returns 0. A null or relative sysfolder ends up here.
                    DriveInfo drive = new DriveInfo(Path.GetPathRoot(cloudpc.sysfolder));
                    totalSpace = drive.TotalSize;
                    return totalSpace;
                }
                catch (System.Exception e)
                {
                    logger.Error(e);
                }
            }
            else
            {
                logger.Error("cloudpc is null");
            }
            return totalSpace;
        }

        public static string ToReadableSize(Int64 bytes)
        {
            int counter = 0;
            decimal number = (decimal)bytes;
            // Division continues while the rounded quotient is at least 1. So 600 bytes (0.586
            // rounds to 1) becomes "0.6KB", while 512 bytes (0.5 rounds to even 0) stays
            // "512.0bytes". Negative values never divide.
            while (Math.Round(number / 1024) >= 1)
            {
                number = number / 1024;
                counter++;
            }
            return string.Format("{0:n1}{1}", number, suffixes[counter]);
        }

        /// <summary>
        /// Same scaling as ToReadableSize, but returns the unformatted scaled value and its suffix
        /// separately, e.g. 1536 gives (1.5, "KB").
        /// </summary>
        public static Tuple<decimal, string> ToReadableSizeTuple(Int64 bytes)
        {
            int counter = 0;
            decimal number = (decimal)bytes;
            while (Math.Round(number / 1024) >= 1)
            {
                number = number / 1024;
                counter++;
            }
            return new Tuple<decimal, string>(number, suffixes[counter]);
        }

    }

}
