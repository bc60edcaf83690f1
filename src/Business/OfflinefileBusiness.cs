/*
 * Handles offline-file records. A sync request authenticates the device id and token, turns an
 * optional last-sync date into a cutoff, and returns the DAO's records for that user and cutoff.
 * Upserts find an existing record by full name, owner and directory flag. Saving a directory whose
 * ddate is null also triggers a date update for entries under its path. The related-user lookups
 * gather distinct user ids for one or two paths. Each method builds its own DAO, so calls share no
 * state apart from the static logger.
 */
using System;
using System.Collections.Generic;
using IxdaLin.Dao;
using IxdaLin.Data.API;
using IxdaLin.Data.Database;
using IxdaLin.Utils;
using NLog;

namespace IxdaLin.Business
{
    public class OfflinefileBusiness
    {
        private static Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public ApiOutRestSyncOfflinefile RestSyncOfflinefile(ApiInRestSyncOfflinefile apiIn)
        {
            ApiOutRestSyncOfflinefile apiOut = new ApiOutRestSyncOfflinefile ();

            try
            {
                UserBusiness userBusiness = new UserBusiness();
                // A null Userauth means the did and token pair was not accepted, and the reply
                // then carries only the unauthorized code and text, with no file objects.
                Userauth userauth = userBusiness.GetUserauth(apiIn.did, apiIn.token);

                if (userauth == null)
                {
                    apiOut = new ApiOutRestSyncOfflinefile();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                // A missing or unparsable date leaves this at DateTime.MinValue, the earliest
                // possible cutoff, so the query is not narrowed by date.
                DateTime lastSyncDate = DateTime.MinValue;

                if (!string.IsNullOrEmpty(apiIn.syncofflinefiledate))
                {
                    // Parse errors are caught here rather than in the outer handler, so a bad
                    // value such as "abc" is logged and falls back to MinValue instead of failing
                    // the request.
                    try
                    {
                        lastSyncDate = Convert.ToDateTime(apiIn.syncofflinefiledate);
                        logger.Debug(string.Format("syncofflinefiledate:{0}", lastSyncDate));
                    }
                    catch (System.FormatException)
                    {
                        lastSyncDate = DateTime.MinValue;
                        logger.Error("FormatException, syncofflinefiledate:" + apiIn.syncofflinefiledate);
                    }                   
                }

                OfflinefileDAO offlinefileDAO = new OfflinefileDAO();
                List<Offlinefile> offlinefiles = offlinefileDAO.GetOfflinefile(lastSyncDate, userauth.userid);

                apiOut.SetObjsFromOfflinefiles(offlinefiles);
                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = ApiOut.RDESC_OK;
            }
            catch (System.FormatException ex)
            {
                logger.Error(ex);
                // A fresh object is built so that nothing filled in before the exception reaches
                // the caller, only the error code and text.
                apiOut = new ApiOutRestSyncOfflinefile();
                apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                apiOut.rdesc = "Invalid Date Format";
                return apiOut;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                apiOut = new ApiOutRestSyncOfflinefile();
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error!";
                return apiOut;
            }

            return apiOut;
        }

        /// <summary>
        /// Returns the result of whichever DAO call ran, update or insert. The later path-wide date
        /// update does not change that value.
        /// </summary>
        public long InsertOrUpdateOfflinefile(Offlinefile offlinefile)
        {
            logger.Debug("offlinefile:" + offlinefile.filenamefull);
            long result;
            OfflinefileDAO offlinefileDAO = new OfflinefileDAO();
            if (offlinefileDAO.GetOfflinefile(offlinefile.filenamefull, offlinefile.fromuserid, offlinefile.isdirectory) != null)
            {
                logger.Debug("update");
                // Only ddate and udate are written on this branch. Other fields of the argument
                // are ignored for an existing record.
                result = offlinefileDAO.UpdateOfflinefile(offlinefile.filenamefull, offlinefile.fromuserid, offlinefile.isdirectory,
                         offlinefile.ddate, offlinefile.udate);

            }
            else
            {
                logger.Debug("insert");
                result = offlinefileDAO.InsertOfflinefile(offlinefile);
            }

            // This runs after either branch. When a directory (isdirectory 1) is saved with a null
            // ddate, its udate is passed to UpdateDdateUnderPath for everything under
            // filenamefull.
            if ((offlinefile.ddate == null) && (offlinefile.isdirectory == 1))
            {
                UpdateDdateUnderPath(offlinefile.fromuserid, offlinefile.filenamefull, offlinefile.udate);
            }
            return result;
        }

        public bool IsUnderOfflineFolder(string userid, string filenamefull, int isdirectory)
        {
            OfflinefileDAO offlinefileDAO = new OfflinefileDAO();
            bool result = offlinefileDAO.IsUnderOfflineFolder(userid, filenamefull, isdirectory);
            logger.Debug(string.Format("result:{0}, userid:{1},{2},{3}", result, userid, filenamefull, isdirectory));
            return result;
        }

        public long UpdateDdateUnderPath(string userid, string path, DateTime date)
        {
            OfflinefileDAO offlinefileDAO = new OfflinefileDAO();
            long result = offlinefileDAO.UpdateDdateUnderPath(userid, path, date);
            logger.Debug(string.Format("result:{0}, userid:{1},{2},{3}", result, userid, path, date));
            return result;
        }

        public List<string> GetRelatedUsersForOfflinefileChanged(string path)
        {
            // Both DAO queries below receive the path after ToUnixPath, not the raw argument.
            path = TextUtil.ToUnixPath(path);
            OfflinefileDAO offlinefileDAO = new OfflinefileDAO();
            List<Offlinefile> offfiles = offlinefileDAO.GetOfflinefiles(path);
            List<Offlinefile> offUsers = offlinefileDAO.GetUsersHaveOfflinefileUnderPath(path);
            // The set merges users who have records at the path with users who have records under
            // it, so a user found by both queries appears once. The order of the returned list is
            // not defined.
            HashSet<string> set = new HashSet<string>();
            foreach (Offlinefile o in offfiles)
            {
                logger.Debug("userid:" + o.fromuserid + ", path:" + o.filenamefull);
                set.Add(o.fromuserid);
            }
            foreach (Offlinefile o in offUsers)
            {
                logger.Debug("userid:" + o.fromuserid + ", path:" + o.filenamefull);
                set.Add(o.fromuserid);
            }
            // This loop only logs the merged ids.
            foreach (string userid in set)
            {
                logger.Debug("userid:" + userid);
            }
            return new List<string>(set);
        }

        /// <summary>
        /// Unions the users for two paths. For example, {a, b} for path1 and {b, c} for path2 give
        /// {a, b, c}.
        /// </summary>
        public List<string> GetRelatedUsersForOfflinefileChanged(string path1, string path2)
        {
            List<string> ls1 = GetRelatedUsersForOfflinefileChanged(path1);
            List<string> ls2 = GetRelatedUsersForOfflinefileChanged(path2);

            HashSet<string> hs1 = new HashSet<string>(ls1);
            HashSet<string> hs2 = new HashSet<string>(ls2);

            hs1.UnionWith(hs2);

            return new List <string>(hs1);
        }
    }
}
