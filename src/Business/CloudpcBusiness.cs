/*
 * Reads and updates the cloud PC record through CloudpcDAO, and after most updates sends a change
 * notice to connected clients through WebsocketBusiness. Each method creates its own DAO, so the
 * class holds no state besides its logger. InitCloudpc fills and stores a new record, then stores
 * the first user. The Update methods write a value with a UTC timestamp, log any exception and
 * return without reporting it. UpdateSysFolder also rebuilds the file index and rewrites stored
 * share and offline paths.
 */
using IxdaLin.Dao;
using IxdaLin.Data;
using IxdaLin.Data.API;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;
using IxdaLin.Utils;
using NLog;
using System;
using System.Reflection;

namespace IxdaLin.Business
{
    public class CloudpcBusiness
    {
        /// <summary>
        /// One NLog logger shared by all instances; each catch block below writes the exception
        /// here instead of rethrowing it.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Answers the REST version query. It returns RCODE_NOT_FOUND when no record exists;
        /// otherwise it copies the id and name from the record and adds the version of the running
        /// assembly.
        /// </summary>
        public ApiOutRestInfoVersion RestGetVersion()
        {
            ApiOutRestInfoVersion apiout = new ApiOutRestInfoVersion();
            try
            {
                Cloudpc cloudpc = GetCloudpc();
                if (cloudpc == null)
                {
                    //not found
                    apiout.rcode = ApiOut.RCODE_NOT_FOUND;
                    apiout.rdesc = "Not Found";
                    return apiout;
                }

                apiout.rcode = ApiOut.RCODE_OK;
                apiout.rdesc = ApiOut.RDESC_OK;
                apiout.cloudpcid = cloudpc.cloudpcid;
                apiout.cloudpcname = cloudpc.cloudpcname;
                apiout.cloudpcversion = string.Format("{0}", Assembly.GetExecutingAssembly().GetName().Version);
            }
            catch (Exception e)
            {
                logger.Error(e);
                // A new object replaces the partly filled one, so the error reply carries no
                // leftover id or name.
                apiout = new ApiOutRestInfoVersion();
                apiout.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiout.rdesc = "System Error";
            }

            return apiout;
        }

        /// <summary>
        /// This class keeps no copy of the record, so each call reads it again through a new DAO.
        /// </summary>
        public Cloudpc GetCloudpc()
        {
            CloudpcDAO cloudpcDao = new CloudpcDAO();
            return cloudpcDao.GetCloudpc();
        }

        /// <summary>
        /// A record without a cloudpcid counts as not initiated, the same as no record at all.
        /// </summary>
        public bool IsCloudpcInitiated()
        {
            CloudpcDAO cloudpcDao = new CloudpcDAO();
            Cloudpc c = cloudpcDao.GetCloudpc();

            if (c == null || c.cloudpcid == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Fills the caller's cloudpc in place, stores it, then stores the user. Exceptions are not
        /// caught here, so if the user insert fails, the cloudpc row has already been written. Of
        /// the fields set below, only sysfolder starts from the caller's value; the rest are
        /// overwritten.
        /// </summary>
        public void InitCloudpc(Uservo uservo, Cloudpc cloudpc)
        {
            // The "D" format gives 32 hex digits in hyphen-separated groups, 36 characters in all.
            cloudpc.cloudpcid = Guid.NewGuid().ToString("D");
            cloudpc.cloudpcname = string.Format(strings.CloudPCName, uservo.username);


            string myip = NetUtils.GetMyIP();
            cloudpc.host = myip;
            // Stores an empty string rather than null when no address was found.
            if (string.IsNullOrEmpty(cloudpc.host))
            {
                cloudpc.host = "";
            }

            // All addresses joined with ';', kept apart from the single host value.
            string myip_list = NetUtils.GetMyIPList(";");
            cloudpc.hosts = myip_list;

            cloudpc.port = Const.DEFAULT_WEBSERVER_PORT;

            cloudpc.cdate = DateTime.UtcNow;
            cloudpc.udate = DateTime.UtcNow;

            // The converted path is both saved in the record and handed to SysfolderSettingHelper,
            // so both hold the same form.
            cloudpc.sysfolder = TextUtil.ToUnixPath(cloudpc.sysfolder);
            SysfolderSettingHelper.Instance.SetSysFolderPath(cloudpc.sysfolder);

            // Stamps the record with SQLiteManager's current schema version.
            cloudpc.dbversion = SQLiteManager.CURRENT_DB_VER;
            cloudpc.filenotify_timeinterval = Const.DEFAULT_FILE_NOTIFY_TIME;

            CloudpcDAO cloudpcDao = new CloudpcDAO();
            cloudpcDao.InsertCloudpc(cloudpc);

            UserBusiness userBusiness = new UserBusiness();
            userBusiness.InsertUser(uservo);
        }

        /// <summary>
        /// Moves the system folder. The old value is read first because the later path rewrite
        /// needs it. The file and image tables are emptied and the index is rebuilt from the new
        /// folder. Errors are only logged, and steps that finished before a failure stay in effect.
        /// With no record, reading sysfolder throws and nothing changes.
        /// </summary>
        public void UpdateSysFolder(string folderPath)
        {
            try
            {
                Cloudpc cloudpc = GetCloudpc();
                string oldsysfolder = cloudpc.sysfolder;

                // The same converted path is then used for the DB update, the index rebuild and
                // the path rewrite.
                folderPath = TextUtil.ToUnixPath(folderPath);
                CloudpcDAO cloudpcDao = new CloudpcDAO();
                cloudpcDao.updateSysfolder(folderPath, DateTime.UtcNow);

                FileDAO fileDao = new FileDAO();
                FileimgDAO fileimgDao = new FileimgDAO();
                // Emptying both tables before CreateFileIndex keeps entries from the old folder
                // from remaining next to the new index.
                fileDao.DeleteAll();
                fileimgDao.DeleteAll();

                FileIndexHelper fileMgr = FileIndexHelper.Instance;
                fileMgr.UpdateSysfolder();
                fileMgr.CreateFileIndex(folderPath);

                SharefileDAO sharefileDao = new SharefileDAO();
                // Takes the old folder first and the new one second; the same pair is applied to
                // offline entries below.
                sharefileDao.UpdateFilenamefullStartedWith(oldsysfolder, folderPath);

                OfflinefileDAO offlinefileDao = new OfflinefileDAO();
                offlinefileDao.UpdateFilenamefullStartedWith(oldsysfolder, folderPath);

                WebsocketBusiness wsBusiness = new WebsocketBusiness();
                wsBusiness.CloudpcUpdated();
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Writes the locale with a UTC update time, then tells connected clients the cloud PC
        /// changed. Any exception is logged and swallowed, so callers cannot tell whether the
        /// update worked.
        /// </summary>
        public void UpdateLocale(string locale)
        {
            try
            {
                CloudpcDAO cloudpcDao = new CloudpcDAO();
                cloudpcDao.updateLocale(locale, DateTime.UtcNow);

                WebsocketBusiness wsBusiness = new WebsocketBusiness();
                wsBusiness.CloudpcUpdated();
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Same pattern as UpdateLocale, applied to the name.
        /// </summary>
        public void UpdateCloudpcName(string name)
        {
            try
            {
                CloudpcDAO cloudpcDao = new CloudpcDAO();
                cloudpcDao.updateCloudpcName(name, DateTime.UtcNow);

                WebsocketBusiness wsBusiness = new WebsocketBusiness();
                wsBusiness.CloudpcUpdated();
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Same pattern for the port; the value is stored here without a range check.
        /// </summary>
        public void UpdateCloudpcPort(int port)
        {
            try
            {
                CloudpcDAO cloudpcDao = new CloudpcDAO();
                cloudpcDao.updatePort(port, DateTime.UtcNow);

                WebsocketBusiness wsBusiness = new WebsocketBusiness();
                wsBusiness.CloudpcUpdated();
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Unlike the other updates, this one sends no websocket notice after storing the interval.
        /// </summary>
        public void UpdateFileNotifyTime(int seconds)
        {
            try
            {
                CloudpcDAO cloudpcDao = new CloudpcDAO();
                cloudpcDao.UpdateFileNotifyTime(seconds, DateTime.UtcNow);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Stores all three disk figures in one DAO call with one timestamp; nothing here checks
        /// that used plus remain equals size.
        /// </summary>
        public void UpdateDataUsage(long diskused, long diskremain, long disksize)
        {
            try
            {
                CloudpcDAO cloudpcDao = new CloudpcDAO();
                cloudpcDao.UpdateDataUsage(diskused, diskremain, disksize, DateTime.UtcNow);

                WebsocketBusiness wsBusiness = new WebsocketBusiness();
                wsBusiness.CloudpcUpdated();
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Updates only the remaining space and leaves used and size as stored.
        /// </summary>
        public void UpdateDiskRemain(long diskremain)
        {
            try
            {
                CloudpcDAO cloudpcDao = new CloudpcDAO();
                cloudpcDao.UpdateDiskRemain(diskremain, DateTime.UtcNow);

                WebsocketBusiness wsBusiness = new WebsocketBusiness();
                wsBusiness.CloudpcUpdated();
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// 시스템폴더가 사용중인 용량을 확인한다.
        /// </summary>
        /// <returns></returns>
        public long CalculateSysfolderUsedSpace()
        {
            // Stays 0 when no record exists, so callers cannot tell an empty folder from a missing
            // record.
            long used = 0;
            FileDAO fileDao = new FileDAO();
            CloudpcDAO cloudpcDao = new CloudpcDAO();
            Cloudpc cloudpc = cloudpcDao.GetCloudpc();
            if (cloudpc != null)
            {
                // A null sysfolder is passed to CalculateSize as an empty string.
                string myUnixFolder = cloudpc.sysfolder ?? "";
                used = fileDao.CalculateSize(myUnixFolder);
            }
            else
            {
                logger.Error("cloudpc is null");
            }
            return used;
        }

        /// <summary>
        /// 시스템폴더와 운영체제의 path separator character를 이용해 클라우드PC에서 사용하는 형식의 파일경로를 만든다.
        /// </summary>
        /// <returns></returns>
        public string GetHomeFolderPath()
        {
            CloudpcDAO cloudpcDao = new CloudpcDAO();
            Cloudpc cloudpc = cloudpcDao.GetCloudpc();
            // Returns an empty string, not null, when the record or its folder is missing.
            if (cloudpc == null || string.IsNullOrEmpty(cloudpc.sysfolder))
            {
                logger.Error("cloudpc or cloudpc.sysfolder is Empty!");
                return "";
            }
            string separator = Resources.PathSeparatorChar;
            // For example, sysfolder /data/box, separator / and home name home give
            // /data/box/home. No separator is trimmed, so a trailing one on sysfolder would appear
            // twice.
            return cloudpc.sysfolder + separator + Resources.HomeFolderName;
        }
    }
}
