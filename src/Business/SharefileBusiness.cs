/*
 * Handles share-file records. Sync follows the same steps as the offline sync: check did and
 * token, parse an optional date with a fallback to MinValue, and return the DAO's records for the
 * user. Upserts match an existing share by full name, sender, recipient and directory flag.
 * Cancelling a share walks the user's offline records under the path. Each record the user can no
 * longer access gets the current UTC time as both ddate and udate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdaLin.Dao;
using NLog;
using IxdaLin.Data.API;
using IxdaLin.Data.Database;

namespace IxdaLin.Business
{
    public class SharefileBusiness
    {
        private static Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public ApiOutRestSyncSharefile RestSyncSharefile(ApiInRestSyncSharefile apiIn)
        {
            ApiOutRestSyncSharefile apiOut = new ApiOutRestSyncSharefile();

            try
            {
                UserBusiness userBusiness = new UserBusiness();
                Userauth userauth = userBusiness.GetUserauth(apiIn.did, apiIn.token);

                if (userauth == null)
                {
                    apiOut = new ApiOutRestSyncSharefile();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                // An absent or unparsable date leaves the cutoff at MinValue, as in the offline
                // sync.
                DateTime lastSyncDate = DateTime.MinValue;

                if (!string.IsNullOrEmpty(apiIn.syncsharefiledate))
                {
                    // A bad date is handled locally and logged, so the request still succeeds with
                    // the MinValue cutoff.
                    try
                    {
                        lastSyncDate = Convert.ToDateTime(apiIn.syncsharefiledate);
                        logger.Debug(string.Format("syncsharefiledate:{0}", lastSyncDate));
                    }
                    catch (System.FormatException)
                    {
                        lastSyncDate = DateTime.MinValue;
                        logger.Error("FormatException, syncsharefiledate:" + apiIn.syncsharefiledate);
                    }
                }

                SharefileDAO sharefileDAO = new SharefileDAO();
                List<Sharefile> sharefiles = sharefileDAO.GetSharefiles(lastSyncDate, userauth.userid);

                apiOut.SetObjsFromSharefiles(sharefiles);
                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = ApiOut.RDESC_OK;
            }
            catch (System.FormatException ex)
            {
                logger.Error(ex);
                apiOut = new ApiOutRestSyncSharefile();
                apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                apiOut.rdesc = "Invalid Date Format";
                return apiOut;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                apiOut = new ApiOutRestSyncSharefile();
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error!";
                return apiOut;
            }

            return apiOut;
        }

        public long InsertOrUpdateSharefile(Sharefile sharefile)
        {
            long result = 0;
            SharefileDAO sharefileDAO = new SharefileDAO();
            // touserid is part of the key, so the same file shared with two recipients is kept as
            // two records.
            if (sharefileDAO.GetSharefile(sharefile.filenamefull, sharefile.fromuserid, sharefile.touserid, sharefile.isdirectory) != null)
            {
                // An existing share only has its ddate and udate replaced.
                result = sharefileDAO.UpdateSharefile(sharefile.filenamefull, sharefile.fromuserid, sharefile.touserid, sharefile.isdirectory,
                     sharefile.ddate, sharefile.udate);
            }
            else
            {
                result = sharefileDAO.InsertSharefile(sharefile);
            }
            return result;
        }

        /// <summary>
        /// Returns the sum of the update results for the offline records that lost access. It is 0
        /// when nothing is under the path or every record is still reachable.
        /// </summary>
        public long UpdateOfflinefilesForCancelledSharefile(string filenamefull, string userid)
        {
            long result = 0;
            OfflinefileDAO offlinefileDAO = new OfflinefileDAO();
            SharefileDAO sharefileDAO = new SharefileDAO();

            List<Offlinefile> offlinefiles = offlinefileDAO.GetOfflinefilesUnder(filenamefull,userid);
            // One timestamp is taken before the loop so every record changed in this call gets the
            // same ddate and udate.
            DateTime date = DateTime.UtcNow;
            logger.Debug(string.Format("UpdateOfflinefilesForCancelledSharefile, count:{0}", offlinefiles.Count));
            foreach (Offlinefile offlinefile in offlinefiles)
            {
                // Access is checked for the userid argument against each record's own path and
                // directory flag, so records still reachable through another share stay untouched.
                bool hasAccessRight = sharefileDAO.HasAccessRight(userid, offlinefile.filenamefull, offlinefile.isdirectory);
                logger.Debug(string.Format("userid:{0}, path:{1}, accessRight:{2}", offlinefile.fromuserid, offlinefile.filenamefull, hasAccessRight));
                if (hasAccessRight == false)
                {
                    // If three records are found, two lack access, and each update returns 1, the
                    // method returns 2.
                    result += offlinefileDAO.UpdateOfflinefile(offlinefile.filenamefull, offlinefile.fromuserid, offlinefile.isdirectory,
                        date, date);
                }                
            }

            return result;
        }
    }
}
