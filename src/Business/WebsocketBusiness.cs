/*
 * Turns JSON text messages that arrive over a websocket connection into file operations and JSON
 * replies, and builds the push notices the server sends to connected clients. ParseWsApiIn reads
 * only the msgid of an incoming message and hands the whole raw string to a handler, which
 * deserializes it again into its own request type. Each handler echoes taskid into a reply,
 * requires the connection to have a LoginTime, runs path permission checks through FileBusiness,
 * works on the disk and the database through business and DAO objects, and serializes the reply
 * with rcode and rdesc set. Handlers that change share or offline state end by calling the push
 * methods at the bottom of the class, which send a taskid 0 notice through
 * WebSocketServer.Instance to everyone or to listed user ids. The class keeps no instance state,
 * and each call creates the helper objects it needs.
 */
using IxdaLin.Data;
using IxdaLin.Data.API;
using IxdaLin.Data.Database;
using IxdaLin.Dao;
using IxdaLin.Manager;
using IxdaLin.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;

namespace IxdaLin.Business
{
    public class WebsocketBusiness
    {
        /// <summary>
        /// One static logger is shared by every instance and every handler call.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Action codes carried in the action field of account-updated notices; this set starts at
        /// 1, while the share and offline code sets below start at 0.
        /// </summary>
        public static int ACCOUNT_UPDATE_ACTION_ADD = 1;
        public static int ACCOUNT_UPDATE_ACTION_UPDATE = 2;
        public static int ACCOUNT_UPDATE_ACTION_DELETE = 3;

        /// <summary>
        /// Compared with the request's action in ShareFile and forwarded unchanged to
        /// SharefileUpdated and to the share notification; any other value is answered with Bad
        /// Request.
        /// </summary>
        public static int SHARE_FILE_ACTION_ADD = 0;
        public static int SHARE_FILE_ACTION_DELETE = 1;

        /// <summary>
        /// Compared with the request's action in OfflineFile and OfflineFileList; these numbers
        /// overlap the share codes, so the message type alone tells them apart.
        /// </summary>
        public static int OFFLINE_FILE_ACTION_ADD = 0;
        public static int OFFLINE_FILE_ACTION_DELETE = 1;

        /// <summary>
        /// Passed to fileDao.RecentFile as the row limit with offset 0, so RecentFile returns at
        /// most this many rows and offers no paging.
        /// </summary>
        public static int RECENT_FILE_COUNT = 30;

        /// <summary>
        /// Each handler parses the string again into its full request type, so a message is
        /// deserialized twice. The return value is the reply JSON, or an empty string when the
        /// msgid matches no branch or anything throws, including a failed parse inside a handler
        /// that deserializes outside its own try block. Login requests are not routed here; the
        /// Login overloads take an already typed object.
        /// </summary>
        public string ParseWsApiIn(string wsApiInJStr, WebsocketClientManager wsclientmgr)
        {
            // Stays empty unless a handler returns, so an unknown msgid or an exception yields ""
            // rather than a serialized error reply.
            string jOut = "";
            try
            {
                // Only the common fields are read from this object; text that is not valid JSON
                // throws here and ends in the catch below with an empty reply.
                WsApiIn commonInput = Newtonsoft.Json.JsonConvert.DeserializeObject<WsApiIn>(wsApiInJStr);
                if (commonInput.msgid == (int)WsApiType.WsApiInListFile)
                {
                    jOut = ListFile(wsApiInJStr, wsclientmgr);
                }
                else if (commonInput.msgid == (int)WsApiType.WsApiInCreateDirectory)
                {
                    jOut = CreateDirectory(wsApiInJStr, wsclientmgr);
                }
                else if (commonInput.msgid == (int)WsApiType.WsApiInMoveFile)
                {
                    jOut = MoveFile(wsApiInJStr, wsclientmgr);
                }
                else if (commonInput.msgid == (int)WsApiType.WsApiInDeleteFile)
                {
                    jOut = DeleteFile(wsApiInJStr, wsclientmgr);
                }
                else if (commonInput.msgid == (int)WsApiType.WsApiInCopyFile)
                {
                    jOut = CopyFile(wsApiInJStr, wsclientmgr);
                }
                else if (commonInput.msgid == (int)WsApiType.WsApiInSearchFile)
                {
                    jOut = SearchFile(wsApiInJStr, wsclientmgr);
                }
                else if (commonInput.msgid == (int)WsApiType.WsApiInGetFileInfo)
                {
                    jOut = GetFileInfo(wsApiInJStr, wsclientmgr);
                }
                else if (commonInput.msgid == (int)WsApiType.WsApiInRecentFile)
                {
                    jOut = RecentFile(wsApiInJStr, wsclientmgr);
                }
                else if (commonInput.msgid == (int)WsApiType.WsApiInShareFile)
                {
                    jOut = ShareFile(wsApiInJStr, wsclientmgr);
                }
                else if (commonInput.msgid == (int)WsApiType.WsApiInOfflineFile)
                {
                    jOut = OfflineFile(wsApiInJStr, wsclientmgr);
                }
                else if (commonInput.msgid == (int)WsApiType.WsApiInOfflineFileList)
                {
                    jOut = OfflineFileList(wsApiInJStr, wsclientmgr);
                }
                else
                {
                    // An unknown msgid is only logged; no reply object is built and the caller
                    // receives the empty string.
                    logger.Warn(string.Format("Unrecognized msgid:{0}", commonInput.msgid));
                }
            }
            catch (Exception e)
            {
                // CreateDirectory, MoveFile, DeleteFile, CopyFile, ShareFile, OfflineFile and
                // OfflineFileList deserialize before their own try, so their parse failures land
                // here instead of producing a System Error reply.
                logger.Error(e);
            }
            return jOut;
        }

        /// <summary>
        /// Checks a device id and token pair through UserBusiness.GetUserauth and reports the
        /// outcome in the reply only. It does not change the client connection, so whatever sets
        /// LoginTime, which the other handlers check, has to happen in the caller.
        /// </summary>
        public WsApiOutLogin Login(WsApiInLogin apiIn)
        {
            WsApiOutLogin jOut = new WsApiOutLogin();
            jOut.taskid = apiIn.taskid;
            jOut.msgid = (int)WsApiType.WsApiOutLogin;
            // Not-found is set before the lookup so that a missing record and a thrown exception
            // both leave this answer in place.
            jOut.rcode = ApiOut.RCODE_NOT_FOUND;
            jOut.rdesc = "Not found!";

            try
            {
                UserBusiness userBusiness = new UserBusiness();
                Userauth userauth = userBusiness.GetUserauth(apiIn.did, apiIn.token);
                if (userauth != null)
                {
                    jOut.rcode = ApiOut.RCODE_OK;
                    jOut.rdesc = "OK";
                }
                else
                {
                    logger.Debug("websocketLogin, cannot find userauth!");
                }
            }
            catch (Exception e)
            {
                // Lookup failures are logged at Debug level only and the reply keeps the not-found
                // code set above.
                logger.Debug("websocketLogin error: " + e.Message);
            }
            return jOut;
        }

        /// <summary>
        /// Overload for a caller that has already resolved the auth record; it only maps a null
        /// record to not-found and a non-null one to OK, with no lookup of its own.
        /// </summary>
        public WsApiOutLogin Login(WsApiInLogin apiIn, Userauth userauth)
        {
            WsApiOutLogin jOut = new WsApiOutLogin();
            jOut.taskid = apiIn.taskid;
            jOut.msgid = (int)WsApiType.WsApiOutLogin;

            if (userauth != null)
            {
                jOut.rcode = ApiOut.RCODE_OK;
                jOut.rdesc = "OK";
            }
            else
            {
                logger.Error("websocketLogin, cannot find userauth!");
                jOut.rcode = ApiOut.RCODE_NOT_FOUND;
                jOut.rdesc = "Not Found!";
            }

            return jOut;
        }

        /// <summary>
        /// Returns one page of the entries under parentpath. The checks run in a fixed order:
        /// login, read access to parentpath as a directory, home folder path, sysfolder setting,
        /// paging values, presence of parentpath in the file index (skipped for sysfolder), and
        /// page bound. Only after all of these pass are rows fetched through FileDAO.GetFileList
        /// and copied into the reply.
        /// </summary>
        public string ListFile(string wsApiInJStr, WebsocketClientManager wsclientmgr)
        {
            // Built before the try so the catch can still serialize it; taskid and msgid are
            // filled only after parsing succeeds, so a parse failure replies without them.
            WsApiOut6001ListFile apiOut = new WsApiOut6001ListFile();

            try
            {
                WsApiIn2001ListFile apiIn = Newtonsoft.Json.JsonConvert.DeserializeObject<WsApiIn2001ListFile>(wsApiInJStr);

                apiOut.taskid = apiIn.taskid;
                apiOut.msgid = (int)WsApiType.WsApiOutListFile;

                // A connection without a LoginTime counts as not logged in; every request handler
                // in this class runs this gate before any other check.
                if (wsclientmgr == null || !wsclientmgr.LoginTime.HasValue)
                {
                    logger.Error("client LoginTime == null ");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                FileBusiness fileBusiness = new FileBusiness();

                // The literal 1 sits where the other CheckFileAccessRight calls pass an
                // isdirectory value, so parentpath is checked as a directory.
                bool hasAccess = fileBusiness.CheckFileAccessRight(wsclientmgr.userid, apiIn.parentpath, 1);
                if (!hasAccess)
                {
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                CloudpcBusiness cloudpcBusiness = new CloudpcBusiness();

                // The home folder path scopes both the count query and the row query below;
                // without it nothing can be listed, so the reply is System Error.
                string localHomeFolderPath = cloudpcBusiness.GetHomeFolderPath();
                if (string.IsNullOrEmpty(localHomeFolderPath))
                {
                    logger.Error("homefolderpath is empty!");
                    apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                    apiOut.rdesc = "System Error";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                // sysfolder is needed further down to exempt that one path from the index presence
                // check.
                var cloudpc = cloudpcBusiness.GetCloudpc();
                if (cloudpc == null || string.IsNullOrEmpty(cloudpc.sysfolder))
                {
                    logger.Error(string.Format("sysfolder is empty! cloudpc:{0}", cloudpc));
                    apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                    apiOut.rdesc = "System Error";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                FileDAO fileDao = new FileDAO();

                // Non-positive page_no or max_result fall back to 1. Example: page_no 3 and
                // max_result 20 give offset (3-1)*20 = 40 and limit 20, rows 41 to 60.
                long pageNo = apiIn.page_no > 0 ? apiIn.page_no : 1;
                long maxResult = apiIn.max_result > 0 ? apiIn.max_result : 1;
                long offset = (pageNo - 1) * maxResult;
                long limit = maxResult;
                logger.Debug(string.Format("offset:{0}, limit:{1}", offset, limit));

                // -1 marks values not yet known; a negative row_count from the client means the
                // server must count the rows itself.
                long rowCount = -1;
                long pageCount = -1;
                if (apiIn.row_count < 0)
                {
                    // Counted with the same parentpath and home folder as the row query, so
                    // pageCount matches what GetFileList can return.
                    rowCount = fileDao.GetFileListCount(apiIn.parentpath, localHomeFolderPath);
                    logger.Debug(string.Format("GetFileListCount:{0}", rowCount));
                    // Decimal division keeps the remainder so Ceiling rounds up: 45 rows at 20 per
                    // page give 45/20 = 2.25, so 3 pages; 0 rows give 0 pages.
                    pageCount = Convert.ToInt64(Math.Ceiling((decimal)rowCount / (decimal)maxResult));
                }
                else
                {
                    // A row_count of zero or more sent by the client is used as given, which skips
                    // the count query on later pages.
                    rowCount = apiIn.row_count;
                    if (apiIn.page_count < 0)
                    {
                        pageCount = Convert.ToInt64(Math.Ceiling((decimal)rowCount / (decimal)maxResult));
                    }
                    else
                    {
                        // A non-negative page_count from the client is likewise used as given;
                        // only a negative one is recomputed from rowCount.
                        pageCount = apiIn.page_count;
                    }
                }

                // Looks up parentpath as a directory row (the 1 again in the isdirectory
                // position); the result is used only when parentpath is not the sysfolder.
                FileVO dbFilevo = fileDao.GetFileInfo(apiIn.parentpath, 1);
                // string.Equals is an ordinal, case-sensitive comparison, so only an exact match
                // with sysfolder skips the presence check.
                if (!string.Equals(apiIn.parentpath, cloudpc.sysfolder))
                {
                    //not sysfolder, need check
                    if (dbFilevo == null || dbFilevo.ddate != null)
                    {
                        // Once indexing has finished an absent folder is Not Found; while indexing
                        // is still running the reply is Busy, because the index may not yet hold
                        // the folder.
                        if (FileIndexHelper.Instance.IsFileIndexFinished())
                        {
                            apiOut.rcode = ApiOut.RCODE_NOT_FOUND;
                            apiOut.rdesc = "Not Found";
                            return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                        }
                        else
                        {
                            apiOut.rcode = WsApiOut.RCODE_BUSY;
                            apiOut.rdesc = "Busy";
                            return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                        }
                    }
                }

                // The bound applies only when pageCount is positive. With 45 rows at 20 per page,
                // pageNo 4 exceeds 3 and is rejected; with 0 rows pageCount is 0, so any pageNo
                // passes and the query returns an empty list.
                if (pageCount > 0 && pageNo > pageCount)
                {
                    apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                    apiOut.rdesc = "Bad Request";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                // limit and offset come from the paging step above and are passed through to the
                // DAO unchanged.
                List<FileVO> filelist = fileDao.GetFileList(apiIn.parentpath, localHomeFolderPath, limit, offset);
                logger.Debug(string.Format("GetFileList:{0}", filelist.Count));

                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = "OK";

                // The paging values and parentpath are echoed back with the rows so the client can
                // request the next page with the same row_count and page_count.
                apiOut.SetObjsFromFilevos(pageNo, maxResult, pageCount, rowCount, apiIn.parentpath, filelist);
            }
            catch (Exception e)
            {
                logger.Error(e);

                // Any exception after parsing, from the DAO or elsewhere, ends as System Error
                // with whatever taskid and msgid were already set.
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error";
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
        }

        /// <summary>
        /// Creates one directory. The checks run as login, non-empty path, write right, then
        /// ownership, where the owner looked up for the path must be "all" or the caller. After
        /// that the handler refuses to create over an existing file or directory, creates the
        /// directory on disk and records it in the index with isdirectory 1 and that owner.
        /// </summary>
        public string CreateDirectory(string wsApiInJStr, WebsocketClientManager wsclientmgr)
        {
            // Parsed outside the try, so malformed input throws to ParseWsApiIn instead of
            // producing a reply.
            WsApiIn2002CreateDirectory apiIn = Newtonsoft.Json.JsonConvert.DeserializeObject<WsApiIn2002CreateDirectory>(wsApiInJStr);

            WsApiOut6002CreateDirectory apiOut = new WsApiOut6002CreateDirectory();
            apiOut.taskid = apiIn.taskid;
            apiOut.msgid = (int)WsApiType.WsApiOutCreateDirectory;
            apiOut.filenamefull = apiIn.filenamefull;

            try
            {
                if (wsclientmgr == null || !wsclientmgr.LoginTime.HasValue)
                {
                    logger.Error("client LoginTime == null ");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                FileBusiness fileBusiness = new FileBusiness();

                // Runs before the permission calls, so CheckFileWriteRight and GetUseridByPath are
                // not reached with an empty path.
                if (string.IsNullOrEmpty(apiIn.filenamefull))
                {
                    logger.Error("filenamefull is invalid:" + apiIn.filenamefull);
                    apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                    apiOut.rdesc = ApiOut.RDESC_BAD_REQUEST;
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                bool hasWriteRight = fileBusiness.CheckFileWriteRight(wsclientmgr.userid, apiIn.filenamefull);
                if (!hasWriteRight)
                {
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                // The owner value "all" is accepted for any caller; any other value must equal the
                // caller's userid exactly.
                string fileUserid = fileBusiness.GetUseridByPath(apiIn.filenamefull);
                if (!string.Equals(fileUserid, "all") && !string.Equals(fileUserid, wsclientmgr.userid))
                {
                    logger.Error("User has no privilege! fileUserid:" + fileUserid + ", userauth:" + wsclientmgr.userid);
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                // Directory.CreateDirectory succeeds without error when the directory already
                // exists, so this check is what turns an existing directory into Not Allowed; an
                // existing file of the same name is refused the same way.
                if (Directory.Exists(apiIn.filenamefull) || File.Exists(apiIn.filenamefull))
                {
                    logger.Error("Directory or file exists:" + apiIn.filenamefull);
                    apiOut.rcode = ApiOut.RCODE_NOT_ALLOWED;
                    apiOut.rdesc = ApiOut.RDESC_NOT_ALLOWED;
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                // Disk first, index second: if creation throws, the index is untouched; if the
                // index write throws, the directory stays on disk and the reply is System Error.
                Directory.CreateDirectory(apiIn.filenamefull);
                // The owner found by GetUseridByPath, possibly "all", is stored with the new row
                // rather than the caller's id.
                fileBusiness.InsertOrUpdateFileVO(apiIn.filenamefull, 1, fileUserid);

                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = "OK";
            }
            catch (Exception e)
            {
                logger.Error(e);

                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error";
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
        }

        /// <summary>
        /// Moves or renames a file or directory. The caller needs write right and ownership ("all"
        /// or own userid) on both the source and the destination path. A rename that changes only
        /// the letter case inside the same folder is done in two moves through a temporary name;
        /// any other move is a single Directory.Move or File.Move chosen by isdirectory.
        /// </summary>
        public string MoveFile(string wsApiInJStr, WebsocketClientManager wsclientmgr)
        {
            // Parsed outside the try, so a malformed message reaches ParseWsApiIn's catch and gets
            // an empty reply.
            WsApiIn2003MoveFile apiIn = Newtonsoft.Json.JsonConvert.DeserializeObject<WsApiIn2003MoveFile>(wsApiInJStr);

            WsApiOut6003MoveFile apiOut = new WsApiOut6003MoveFile();
            apiOut.taskid = apiIn.taskid;
            apiOut.msgid = (int)WsApiType.WsApiOutMoveFile;
            apiOut.filenamefull = apiIn.filenamefull;
            apiOut.isdirectory = apiIn.isdirectory;
            apiOut.newfilenamefull = apiIn.newfilenamefull;

            try
            {
                if (wsclientmgr == null || !wsclientmgr.LoginTime.HasValue)
                {
                    logger.Error("client LoginTime == null ");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                FileBusiness fileBusiness = new FileBusiness();

                bool hasWriteRight1 = fileBusiness.CheckFileWriteRight(wsclientmgr.userid, apiIn.filenamefull);
                // The && short-circuits, so the destination is checked only after the source
                // passes.
                bool hasWriteRight2 = hasWriteRight1 && fileBusiness.CheckFileWriteRight(wsclientmgr.userid, apiIn.newfilenamefull);
                if (!hasWriteRight1 || !hasWriteRight2)
                {
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                // Ownership is checked separately from write right, for the source here and for
                // the destination below.
                string fileUserid = fileBusiness.GetUseridByPath(apiIn.filenamefull);
                if (!string.Equals(fileUserid, "all") && !string.Equals(fileUserid, wsclientmgr.userid))
                {
                    logger.Error("User has no privilege! fileUserid:" + fileUserid + ", userauth:" + wsclientmgr.userid);
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                string newFileUserid = fileBusiness.GetUseridByPath(apiIn.newfilenamefull);
                if (!string.Equals(newFileUserid, "all") && !string.Equals(newFileUserid, wsclientmgr.userid))
                {
                    logger.Error("User has no privilege! fileUserid:" + newFileUserid + ", userauth:" + wsclientmgr.userid);
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                // On a case-insensitive file system, moving "Report.txt" straight to "report.txt"
                // names the same entry twice; going through a temporary name makes each of the two
                // moves a real change of path.
                if (IsCaseChangedRename(apiIn.filenamefull, apiIn.newfilenamefull))
                {
                    // The temporary entry is placed in the same parent folder, so both moves stay
                    // within one directory.
                    string filenamefullparentpath = Path.GetDirectoryName(apiIn.filenamefull);
                    filenamefullparentpath = TextUtil.ToUnixPath(filenamefullparentpath);
                    logger.Debug("parentpath:" + filenamefullparentpath);

                    // The "D" GUID format is 32 hex digits with hyphens, which keeps the temporary
                    // name from matching an existing entry in practice.
                    string tmpname = "._tmprename_" + Guid.NewGuid().ToString("D");
                    string filenamefullTmp = TextUtil.ToUnixPath(Path.Combine(filenamefullparentpath, tmpname));

                    if (apiIn.isdirectory == 1)
                    {
                        // If the second move fails, the item is left under the temporary name and
                        // the catch reports the error.
                        Directory.Move(apiIn.filenamefull, filenamefullTmp);
                        Directory.Move(filenamefullTmp, apiIn.newfilenamefull);

                        CloudpcDAO cloudpcDao = new CloudpcDAO();
                        Cloudpc cloudpc = cloudpcDao.GetCloudpc();
                        if (cloudpc != null && !string.IsNullOrEmpty(cloudpc.sysfolder))
                        {
                            // After a case-only rename of a directory, the parent folder is
                            // indexed again, and only when the stored cloudpc has a sysfolder.
                            FileIndexHelper.Instance.CreateFileIndex(filenamefullparentpath);
                        }
                    }
                    else
                    {
                        File.Move(apiIn.filenamefull, filenamefullTmp);
                        File.Move(filenamefullTmp, apiIn.newfilenamefull);
                    }
                }
                else
                {
                    // Reached for a different folder or a different name; a single move does the
                    // work.
                    if (apiIn.isdirectory == 1)
                    {
                        Directory.Move(apiIn.filenamefull, apiIn.newfilenamefull);

                        CloudpcDAO cloudpcDao = new CloudpcDAO();
                        Cloudpc cloudpc = cloudpcDao.GetCloudpc();
                        if (cloudpc != null && !string.IsNullOrEmpty(cloudpc.sysfolder))
                        {
                        }
                    }
                    else
                    {
                        File.Move(apiIn.filenamefull, apiIn.newfilenamefull);
                    }
                }

                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = "OK";
            }
            catch (FileNotFoundException)
            {
                apiOut.rcode = ApiOut.RCODE_NOT_FOUND;
                apiOut.rdesc = "Not Found";
            }
            catch (Exception e)
            {
                logger.Error(e);

                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error";
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
        }

        /// <summary>
        /// Returns true only when both paths have the same parent, their file names differ in an
        /// ordinal comparison, and the names are equal after ToLower. Example: "/d/Report.txt" to
        /// "/d/report.txt" gives true; "/d/a.txt" to "/e/A.txt" gives false because the parents
        /// differ; identical names give false.
        /// </summary>
        private bool IsCaseChangedRename(string oldpath, string newpath)
        {
            bool isCaseChangedRename = false;

            // Both paths pass through the same TextUtil.ToUnixPath step, so their parent folders
            // are compared in one form.
            oldpath = TextUtil.ToUnixPath(oldpath);
            newpath = TextUtil.ToUnixPath(newpath);

            string oldParentPath = Path.GetDirectoryName(oldpath);
            string newParentPath = Path.GetDirectoryName(newpath);

            // Ordinal comparison: parents that differ only in case count as different folders and
            // the rename is not treated as case-only.
            if (string.Equals(oldParentPath, newParentPath))
            {
                string oldfilename = Path.GetFileName(oldpath);
                string newfilename = Path.GetFileName(newpath);

                if (!string.Equals(oldfilename, newfilename))
                {
                    // ToLower uses the current culture, so the result for non-ASCII letters can
                    // depend on the machine's culture settings.
                    if (string.Equals(oldfilename.ToLower(), newfilename.ToLower()))
                    {
                        logger.Debug("isCaseChangedRename!" + oldfilename + ", " + newfilename);
                        isCaseChangedRename = true;
                    }
                    else
                    {
                        logger.Debug("filename different!" + oldfilename + ", " + newfilename);
                    }
                }
                else
                {
                    logger.Debug("filename not changed!");
                }
            }
            else
            {
                logger.Debug("file parent different!" + oldParentPath + ", " + newParentPath);
            }

            return isCaseChangedRename;
        }

        /// <summary>
        /// Deletes one file or a whole directory tree after the login gate, the write-right check
        /// and the ownership check ("all" or own userid), then removes the matching index entries
        /// through PerformDeleteFileVO. Directories are checked for existence first and answered
        /// Not Found when absent; files are deleted directly.
        /// </summary>
        public string DeleteFile(string wsApiInJStr, WebsocketClientManager wsclientmgr)
        {
            // Parsed outside the try, so a malformed message throws to ParseWsApiIn and gets an
            // empty reply.
            WsApiIn2004DeleteFile apiIn = Newtonsoft.Json.JsonConvert.DeserializeObject<WsApiIn2004DeleteFile>(wsApiInJStr);

            WsApiOut6004DeleteFile apiOut = new WsApiOut6004DeleteFile();
            apiOut.taskid = apiIn.taskid;
            apiOut.msgid = (int)WsApiType.WsApiOutDeleteFile;
            apiOut.filenamefull = apiIn.filenamefull;
            apiOut.isdirectory = apiIn.isdirectory;

            try
            {
                if (wsclientmgr == null || !wsclientmgr.LoginTime.HasValue)
                {
                    logger.Error("client LoginTime == null ");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                FileBusiness fileBusiness = new FileBusiness();

                bool hasWriteRight = fileBusiness.CheckFileWriteRight(wsclientmgr.userid, apiIn.filenamefull);
                if (!hasWriteRight)
                {
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                string fileUserid = fileBusiness.GetUseridByPath(apiIn.filenamefull);
                if (!string.Equals(fileUserid, "all") && !string.Equals(fileUserid, wsclientmgr.userid))
                {
                    logger.Error("User has no privilege! fileUserid:" + fileUserid + ", userauth:" + wsclientmgr.userid);
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                if (apiIn.isdirectory == 1)
                {
                    // Existence is checked through DirectoryInfo so that a missing directory gives
                    // Not Found rather than an exception.
                    DirectoryInfo dirInfo = new DirectoryInfo(apiIn.filenamefull);
                    if (dirInfo.Exists)
                    {
                        // Delete(true) removes all contents recursively; the index entries are
                        // removed only after the disk delete returns without throwing.
                        dirInfo.Delete(true);
                        fileBusiness.PerformDeleteFileVO(apiIn.filenamefull);
                    }
                    else
                    {
                        apiOut.rcode = ApiOut.RCODE_NOT_FOUND;
                        apiOut.rdesc = "Not Found";
                        return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                    }
                }
                else
                {
                    // File.Delete does not throw when the file is already gone, so a missing file
                    // still reaches PerformDeleteFileVO and the reply is OK.
                    File.Delete(apiIn.filenamefull);
                    fileBusiness.PerformDeleteFileVO(apiIn.filenamefull);
                }

                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = "OK";
            }
            catch (Exception e)
            {
                logger.Error(e);

                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error";
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
        }

        /// <summary>
        /// Copies a file or directory. The source needs read access, checked with its isdirectory
        /// value; the destination needs write right, and ownership ("all" or own userid) is checked
        /// on the destination only. Single files are copied in place with File.Copy, while
        /// directories are handed to a CopyFileTask.
        /// </summary>
        public string CopyFile(string wsApiInJStr, WebsocketClientManager wsclientmgr)
        {
            // Parsed outside the try, so a malformed message throws to ParseWsApiIn and gets an
            // empty reply.
            WsApiIn2005CopyFile apiIn = Newtonsoft.Json.JsonConvert.DeserializeObject<WsApiIn2005CopyFile>(wsApiInJStr);

            WsApiOut6005CopyFile apiOut = new WsApiOut6005CopyFile();
            apiOut.taskid = apiIn.taskid;
            apiOut.msgid = (int)WsApiType.WsApiOutCopyFile;
            apiOut.filenamefull = apiIn.filenamefull;
            apiOut.isdirectory = apiIn.isdirectory;
            apiOut.newfilenamefull = apiIn.newfilenamefull;

            try
            {
                if (wsclientmgr == null || !wsclientmgr.LoginTime.HasValue)
                {
                    logger.Error("client LoginTime == null ");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                FileBusiness fileBusiness = new FileBusiness();

                bool hasAccessRight = fileBusiness.CheckFileAccessRight(wsclientmgr.userid, apiIn.filenamefull, apiIn.isdirectory);
                // Short-circuits, so the destination write check runs only after source access
                // passes.
                bool hasWriteRight = hasAccessRight && fileBusiness.CheckFileWriteRight(wsclientmgr.userid, apiIn.newfilenamefull);
                if (!hasAccessRight || !hasWriteRight)
                {
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                // Ownership applies to where the copy will land, since that is the path that gets
                // written.
                string fileUserid = fileBusiness.GetUseridByPath(apiIn.newfilenamefull);
                if (!string.Equals(fileUserid, "all") && !string.Equals(fileUserid, wsclientmgr.userid))
                {
                    logger.Error("User has no privilege! fileUserid:" + fileUserid + ", userauth:" + wsclientmgr.userid);
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                if (apiIn.isdirectory == 1)
                {
                    // The reply's OK for a directory means the task was created and started;
                    // CopyFinishedCallback is handed to the task and its signature carries source,
                    // target and an error message.
                    CopyFileTask copyFileTask = new CopyFileTask(apiIn.filenamefull, apiIn.newfilenamefull, CopyFinishedCallback);
                    copyFileTask.Start();
                }
                else
                {
                    // File.Copy without an overwrite flag throws IOException when the destination
                    // exists, which ends as System Error.
                    File.Copy(apiIn.filenamefull, apiIn.newfilenamefull);
                }

                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = "OK";
            }
            catch (Exception e)
            {
                logger.Error(e);

                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error";
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
        }

        private void CopyFinishedCallback(string sourcePath, string targetPath, string errorMessage)
        {
        }

        /// <summary>
        /// Returns one page of keyword search results for the caller within the home folder. Paging
        /// follows the same rules as ListFile: non-positive page_no and max_result become 1, and a
        /// negative row_count makes the server count. Unlike ListFile there is no folder presence
        /// check and no page-bound check.
        /// </summary>
        public string SearchFile(string wsApiInJStr, WebsocketClientManager wsclientmgr)
        {
            WsApiOut6006SearchFile apiOut = new WsApiOut6006SearchFile();

            try
            {
                // Parsed inside the try, so a malformed message is answered with System Error here
                // rather than with an empty string.
                WsApiIn2006SearchFile apiIn = Newtonsoft.Json.JsonConvert.DeserializeObject<WsApiIn2006SearchFile>(wsApiInJStr);

                apiOut.taskid = apiIn.taskid;
                apiOut.msgid = (int)WsApiType.WsApiOutSearchFile;

                if (wsclientmgr == null || !wsclientmgr.LoginTime.HasValue)
                {
                    logger.Error("client LoginTime == null ");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                FileBusiness fileBusiness = new FileBusiness();
                CloudpcBusiness cloudpcBusiness = new CloudpcBusiness();

                string localHomeFolderPath = cloudpcBusiness.GetHomeFolderPath();
                if (string.IsNullOrEmpty(localHomeFolderPath))
                {
                    apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                    apiOut.rdesc = "System Error";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                string keyword = apiIn.keyword;
                // Checked after the home folder lookup; an empty keyword is a Bad Request.
                if (string.IsNullOrEmpty(keyword))
                {
                    apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                    apiOut.rdesc = "Bad Request";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                FileDAO fileDao = new FileDAO();

                // Example: page_no 0 and max_result 50 become page 1 with offset 0 and limit 50.
                long pageNo = apiIn.page_no > 0 ? apiIn.page_no : 1;
                long maxResult = apiIn.max_result > 0 ? apiIn.max_result : 1;
                long offset = (pageNo - 1) * maxResult;
                long limit = maxResult;
                logger.Debug(string.Format("offset:{0}, limit:{1}", offset, limit));

                long rowCount = -1;
                long pageCount = -1;
                if (apiIn.row_count < 0)
                {
                    // Counted with the same keyword, userid and home folder as the row query, so
                    // pageCount lines up with the rows SearchFile can return.
                    rowCount = fileDao.SearchFileCount(apiIn.keyword, wsclientmgr.userid, localHomeFolderPath);
                    logger.Debug(string.Format("GetFileListCount:{0}", rowCount));
                    // Example: 101 matches at 50 per page give ceil(2.02) = 3 pages.
                    pageCount = Convert.ToInt64(Math.Ceiling((decimal)rowCount / (decimal)maxResult));
                }
                else
                {
                    rowCount = apiIn.row_count;
                    if (apiIn.page_count < 0)
                    {
                        pageCount = Convert.ToInt64(Math.Ceiling((decimal)rowCount / (decimal)maxResult));
                    }
                    else
                    {
                        pageCount = apiIn.page_count;
                    }
                }

                // With no page-bound check, a page past the end simply returns an empty list with
                // OK.
                List<FileVO> filelist = fileDao.SearchFile(keyword, wsclientmgr.userid, localHomeFolderPath, limit, offset);
                logger.Debug(string.Format("GetFileList:{0}", filelist.Count));

                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = "OK";

                // The keyword is passed where ListFile passes parentpath.
                apiOut.SetObjsFromFilevos(pageNo, maxResult, pageCount, rowCount, apiIn.keyword, filelist);
            }
            catch (Exception e)
            {
                logger.Error(e);

                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error";
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
        }

        /// <summary>
        /// Returns the index record for one path. The login gate comes first and the access check
        /// runs before the empty-path check. When the row is missing, the answer depends on
        /// indexing state: Not Found once indexing has finished, Busy while it is still running.
        /// </summary>
        public string GetFileInfo(string wsApiInJStr, WebsocketClientManager wsclientmgr)
        {
            WsApiOut6007GetFileInfo apiOut = new WsApiOut6007GetFileInfo();

            try
            {
                WsApiIn2007GetFileInfo apiIn = Newtonsoft.Json.JsonConvert.DeserializeObject<WsApiIn2007GetFileInfo>(wsApiInJStr);

                apiOut.taskid = apiIn.taskid;
                apiOut.msgid = (int)WsApiType.WsApiOutGetFileInfo;

                if (wsclientmgr == null || !wsclientmgr.LoginTime.HasValue)
                {
                    logger.Error("client LoginTime == null ");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                FileBusiness fileBusiness = new FileBusiness();
                // Access is checked with the request's isdirectory value before the path is tested
                // for emptiness.
                bool hasAccess = fileBusiness.CheckFileAccessRight(wsclientmgr.userid, apiIn.filenamefull, apiIn.isdirectory);
                if (!hasAccess)
                {
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                if (string.IsNullOrEmpty(apiIn.filenamefull))
                {
                    apiOut.rcode = ApiOut.RCODE_NOT_FOUND;
                    apiOut.rdesc = "Not Found";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                FileDAO fileDao = new FileDAO();
                // The lookup uses both the path and isdirectory, so a file and a directory at the
                // same path are separate records.
                FileVO filevo = fileDao.GetFileInfo(apiIn.filenamefull, apiIn.isdirectory);
                logger.Debug(string.Format("filevo:{0}", filevo));

                if (filevo == null)
                {
                    // As in ListFile, an absent record is reported as Busy while indexing is
                    // running because the index may not yet contain it.
                    if (FileIndexHelper.Instance.IsFileIndexFinished())
                    {
                        apiOut.rcode = ApiOut.RCODE_NOT_FOUND;
                        apiOut.rdesc = "Not Found";
                        return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                    }
                    else
                    {
                        apiOut.rcode = WsApiOut.RCODE_BUSY;
                        apiOut.rdesc = "Busy";
                        return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                    }
                }

                // The reply fields come from the index row, not from the file on disk.
                apiOut.SetObjFromFilevo(filevo);
                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = "OK";
            }
            catch (Exception e)
            {
                logger.Error(e);

                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error";
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
        }

        /// <summary>
        /// Returns up to RECENT_FILE_COUNT recent files for the caller within the home folder. The
        /// lower date bound passed to the query is the cdate of the caller's Uservo row, or
        /// DateTime.MinValue when that row is missing.
        /// </summary>
        public string RecentFile(string wsApiInJStr, WebsocketClientManager wsclientmgr)
        {
            WsApiOut6008RecentFile apiOut = new WsApiOut6008RecentFile();

            try
            {
                WsApiIn2008RecentFile apiIn = Newtonsoft.Json.JsonConvert.DeserializeObject<WsApiIn2008RecentFile>(wsApiInJStr);

                apiOut.taskid = apiIn.taskid;
                apiOut.msgid = (int)WsApiType.WsApiOutRecentFile;

                if (wsclientmgr == null || !wsclientmgr.LoginTime.HasValue)
                {
                    logger.Error("client LoginTime == null ");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                FileBusiness fileBusiness = new FileBusiness();

                CloudpcBusiness cloudpcBusiness = new CloudpcBusiness();

                string localHomeFolderPath = cloudpcBusiness.GetHomeFolderPath();
                if (string.IsNullOrEmpty(localHomeFolderPath))
                {
                    apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                    apiOut.rdesc = "System Error";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
                }

                FileDAO fileDao = new FileDAO();
                UservoDAO uservoDao = new UservoDAO();

                // DateTime.MinValue is what the query receives when no Uservo row exists for the
                // caller.
                DateTime cdateMin = DateTime.MinValue;
                Uservo uservo = uservoDao.getUservoByUserid(wsclientmgr.userid);
                if (uservo != null)
                {
                    // The creation date of the caller's user record becomes the lower bound passed
                    // to the recent-file query.
                    cdateMin = uservo.cdate;
                }

                // Offset 0 and the fixed count give only the first page; the reply carries no
                // paging values.
                List<FileVO> dbRecentFilevos = fileDao.RecentFile(wsclientmgr.userid, cdateMin, localHomeFolderPath, RECENT_FILE_COUNT, 0);

                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = "OK";

                apiOut.SetObjsFromFilevo(dbRecentFilevos);
            }
            catch (Exception e)
            {
                logger.Error(e);

                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = "System Error";
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);
        }

        /// <summary>
        /// Shares a path with another user or removes a share. The index row must exist, with Not
        /// Found or Busy when it does not. Action 0 needs the caller to own the file; action 1 is
        /// allowed for the owner or for a user the file is shared with. The share row is saved with
        /// a single timestamp, offline copies of the recipient are cancelled on unshare, and both
        /// parties get a push notice followed by a notification.
        /// </summary>
        public string ShareFile(string wsApiInJStr, WebsocketClientManager wsclientmgr)
        {
            // Parsed outside the try, so a malformed message throws to ParseWsApiIn and gets an
            // empty reply.
            WsApiIn2101Sharefile requestObj = Newtonsoft.Json.JsonConvert.DeserializeObject<WsApiIn2101Sharefile>(wsApiInJStr);

            WsApiOut6101Sharefile responseObj = new WsApiOut6101Sharefile();
            responseObj.filenamefull = requestObj.filenamefull;
            responseObj.isdirectory = requestObj.isdirectory;
            responseObj.taskid = requestObj.taskid;
            responseObj.msgid = (int)WsApiType.WsApiOutShareFile;

            try
            {
                if (wsclientmgr == null || !wsclientmgr.LoginTime.HasValue)
                {
                    logger.Error("client LoginTime == null ");
                    responseObj.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    responseObj.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                }

                FileDAO fileDao = new FileDAO();
                // The index row is required for every action, and its filename is used later in
                // the notification.
                FileVO filevo = fileDao.GetFileVO(requestObj.filenamefull, requestObj.isdirectory);
                if (filevo == null)
                {
                    if (FileIndexHelper.Instance.IsFileIndexFinished())
                    {
                        responseObj.rcode = ApiOut.RCODE_NOT_FOUND;
                        responseObj.rdesc = "Not Found";
                        return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                    }
                    else
                    {
                        responseObj.rcode = WsApiOut.RCODE_BUSY;
                        responseObj.rdesc = "Busy";
                        return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                    }
                }

                // One UtcNow value is reused for ddate, udate and cdate so all timestamps of this
                // change are identical.
                DateTime now = DateTime.UtcNow;

                FileBusiness fileBusiness = new FileBusiness();
                SharefileBusiness sharefileBusiness = new SharefileBusiness();
                SharefileDAO sharefileDao = new SharefileDAO();

                Sharefile sharefileToSave = new Sharefile();
                // Action 0 writes ddate as null and action 1 writes the current time, so the same
                // InsertOrUpdateSharefile call records both sharing and unsharing.
                if (requestObj.action == SHARE_FILE_ACTION_ADD)
                {
                    //share file
                    sharefileToSave.ddate = null;
                    // Only the owner may create a share, and the share is always recorded as
                    // coming from the caller.
                    bool isFileOwner = fileBusiness.IsFileOwner(wsclientmgr.userid, requestObj.filenamefull);
                    if (!isFileOwner)
                    {
                        responseObj.rcode = ApiOut.RCODE_UNAUTHORIZED;
                        responseObj.rdesc = "Unauthrozed";
                        return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                    }

                    sharefileToSave.fromuserid = wsclientmgr.userid;
                }
                else if (requestObj.action == SHARE_FILE_ACTION_DELETE)
                {
                    //delete shared file
                    bool isFileOwner = fileBusiness.IsFileOwner(wsclientmgr.userid, requestObj.filenamefull);
                    // An owner removing a share is recorded as the sender; the recipient comes
                    // from the request's touserid.
                    if (isFileOwner)
                    {
                        sharefileToSave.fromuserid = wsclientmgr.userid;
                    }
                    else
                    {
                        //shared file, try update ddate
                        if (fileBusiness.IsSharedFile(wsclientmgr.userid, requestObj.filenamefull, requestObj.isdirectory))
                        {
                            Sharefile dbSharefile = sharefileDao.GetSharefile(requestObj.filenamefull, requestObj.fromuserid, requestObj.touserid, requestObj.isdirectory);
                            if (dbSharefile == null)
                            {
                                logger.Error("cannot find sharefile:" + requestObj.filenamefull + ", fromuserid:" + requestObj.fromuserid + ", touserid:" + requestObj.touserid);
                                responseObj.rcode = ApiOut.RCODE_NOT_FOUND;
                                responseObj.rdesc = "Not Found";
                                return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                            }

                            // The sender stored in the share row replaces the request's
                            // fromuserid, so the saved row and the notices use the sender from the
                            // database.
                            if (string.IsNullOrEmpty(dbSharefile.fromuserid))
                            {
                                logger.Error("dbSharefile.fromuserid is empty");
                                responseObj.rcode = ApiOut.RCODE_NOT_FOUND;
                                responseObj.rdesc = "Not Found";
                                return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                            }

                            sharefileToSave.fromuserid = dbSharefile.fromuserid;
                        }
                        else
                        {
                            responseObj.rcode = ApiOut.RCODE_UNAUTHORIZED;
                            responseObj.rdesc = "Unauthrozed";
                            return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                        }
                    }

                    // Set for both the owner and the recipient paths of an unshare.
                    sharefileToSave.ddate = now;
                }
                else
                {
                    // Any action other than 0 or 1 stops here, before anything is written.
                    responseObj.rcode = ApiOut.RCODE_BAD_REQUEST;
                    responseObj.rdesc = "Bad Request";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                }
                // touserid is taken from the request for both actions.
                sharefileToSave.filenamefull = requestObj.filenamefull;
                sharefileToSave.touserid = requestObj.touserid;
                sharefileToSave.isdirectory = requestObj.isdirectory;
                sharefileToSave.udate = now;
                sharefileToSave.cdate = now;
                // Saved before the pushes, so a later failure still leaves the share change in
                // place while the reply reports System Error.
                sharefileBusiness.InsertOrUpdateSharefile(sharefileToSave);

                if (requestObj.action == SHARE_FILE_ACTION_DELETE)
                {
                    //unshare file
                    long offlinefilesUpdateCount = sharefileBusiness.UpdateOfflinefilesForCancelledSharefile(sharefileToSave.filenamefull, sharefileToSave.touserid);
                    if (offlinefilesUpdateCount > 0)
                    {
                        List <string> useridlist = new List<string>() { sharefileToSave.touserid };
                        OfflineFileUpdatedForUsers(useridlist, OFFLINE_FILE_ACTION_DELETE);
                    }
                }

                // OK is set before the pushes; if a push or the notification throws, the catch
                // replaces it with System Error even though the share was saved.
                responseObj.rcode = ApiOut.RCODE_OK;
                responseObj.rdesc = "OK";

                // Sent to the resolved sender and the request's recipient with the same action the
                // client sent.
                SharefileUpdated(requestObj.filenamefull, sharefileToSave.fromuserid, requestObj.touserid, requestObj.action);

                NotifyBusiness notifyBusiness = new NotifyBusiness();
                // The caller's userid is passed alongside sender and recipient, with the file name
                // taken from the index row.
                notifyBusiness.SendSharefileNotify(sharefileToSave.fromuserid, requestObj.touserid, filevo.filename, requestObj.action, wsclientmgr.userid);
            }
            catch (Exception e)
            {
                logger.Error(e);

                responseObj.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                responseObj.rdesc = "System Error";
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
        }

        /// <summary>
        /// Marks one path offline for the caller or removes that mark. The path must be readable by
        /// the caller and must not lie under one of the caller's offline folders; that check
        /// happens before the action is read, so it applies to removal too. The row is saved with
        /// ddate null for action 0 or the current time for action 1, and the change is pushed to
        /// the caller's clients.
        /// </summary>
        public string OfflineFile(string wsApiInJStr, WebsocketClientManager wsclientmgr)
        {
            // Parsed outside the try, so a malformed message throws to ParseWsApiIn and gets an
            // empty reply.
            WsApiIn2102Offlinefile requestObj = Newtonsoft.Json.JsonConvert.DeserializeObject<WsApiIn2102Offlinefile>(wsApiInJStr);

            WsApiOut6102Offlinefile responseObj = new WsApiOut6102Offlinefile();
            responseObj.filenamefull = requestObj.filenamefull;
            responseObj.isdirectory = requestObj.isdirectory;
            responseObj.taskid = requestObj.taskid;
            responseObj.msgid = (int)WsApiType.WsApiOutOfflineFile;

            try
            {
                if (wsclientmgr == null || !wsclientmgr.LoginTime.HasValue)
                {
                    logger.Error("client LoginTime == null ");
                    responseObj.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    responseObj.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                }

                FileBusiness fileBusiness = new FileBusiness();
                bool hasAccess = fileBusiness.CheckFileAccessRight(wsclientmgr.userid, requestObj.filenamefull, requestObj.isdirectory);
                if (!hasAccess)
                {
                    responseObj.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    responseObj.rdesc = "Unauthrozed";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                }

                OfflinefileBusiness offlinefileBusiness = new OfflinefileBusiness();
                // A path inside a folder already marked offline is refused, so the folder row
                // stays the only record covering it.
                if (offlinefileBusiness.IsUnderOfflineFolder(wsclientmgr.userid, requestObj.filenamefull, requestObj.isdirectory))
                {
                    responseObj.rcode = ApiOut.RCODE_NOT_ALLOWED;
                    responseObj.rdesc = "Not Allowed";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                }

                // One timestamp is used for udate, cdate and, on removal, ddate.
                DateTime now = DateTime.UtcNow;

                Offlinefile offlinefileToSave = new Offlinefile();
                offlinefileToSave.filenamefull = requestObj.filenamefull;
                offlinefileToSave.fromuserid = wsclientmgr.userid;
                offlinefileToSave.isdirectory = requestObj.isdirectory;
                offlinefileToSave.udate = now;
                offlinefileToSave.cdate = now;

                if (requestObj.action == OFFLINE_FILE_ACTION_ADD)
                {
                    //add to offline
                    offlinefileToSave.ddate = null;
                }
                else if (requestObj.action == OFFLINE_FILE_ACTION_DELETE)
                {
                    //remove offline
                    offlinefileToSave.ddate = now;
                }
                else
                {
                    responseObj.rcode = ApiOut.RCODE_BAD_REQUEST;
                    responseObj.rdesc = "Bad Request";
                    return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                }

                // Written before the push; a failing push turns the reply into System Error after
                // the row is saved.
                offlinefileBusiness.InsertOrUpdateOfflinefile(offlinefileToSave);

                responseObj.rcode = ApiOut.RCODE_OK;
                responseObj.rdesc = "OK";

                // Goes only to the caller's own clients, carrying the path and the action.
                OfflineFileUpdated(requestObj.filenamefull, wsclientmgr.userid, requestObj.action);
            }
            catch (Exception e)
            {
                logger.Error(e);

                responseObj.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                responseObj.rdesc = "System Error";
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
        }

        /// <summary>
        /// Batch form of OfflineFile: entries the caller cannot access or that lie under one of the
        /// caller's offline folders are dropped silently, and the rest are saved one by one with
        /// the same action. The reply's offlinefiles lists only the kept entries, and one push
        /// without a path goes to the caller at the end.
        /// </summary>
        public string OfflineFileList(string wsApiInJStr, WebsocketClientManager wsclientmgr)
        {
            // Parsed outside the try, so a malformed message throws to ParseWsApiIn and gets an
            // empty reply.
            WsApiIn2104OfflinefileList requestObj = Newtonsoft.Json.JsonConvert.DeserializeObject<WsApiIn2104OfflinefileList>(wsApiInJStr);

            WsApiOut6104OfflinefileList responseObj = new WsApiOut6104OfflinefileList();
            responseObj.taskid = requestObj.taskid;
            responseObj.msgid = (int)WsApiType.WsApiOutOfflineFileList;

            try
            {
                if (wsclientmgr == null || !wsclientmgr.LoginTime.HasValue)
                {
                    logger.Error("client LoginTime == null ");
                    responseObj.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    responseObj.rdesc = "Unauthrozed";

                    return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                }

                List<SimpleFileObj> filteredFiles = new List<SimpleFileObj>();
                OfflinefileBusiness offlinefileBusiness = new OfflinefileBusiness();

                //Offline for folder will include sub-folders and files
                //so if there is an offline folder in the list,
                //all files(offline files) under this folder should be added to the list first
                //BUT, offline file cannot add again, because this will cause conflict for "ddate"

                FileBusiness fileBusiness = new FileBusiness();
                // Filtering finishes before any row is written, so the IsUnderOfflineFolder checks
                // see the state from before this batch.
                foreach (var file in requestObj.offlinefiles)
                {
                    if (fileBusiness.CheckFileAccessRight(wsclientmgr.userid, file.filenamefull, file.isdirectory)
                        && !offlinefileBusiness.IsUnderOfflineFolder(wsclientmgr.userid, file.filenamefull, file.isdirectory))
                    {
                        //has access right && not update subfolder
                        filteredFiles.Add(file);
                    }
                }

                foreach (var filteredfile in filteredFiles)
                {
                    // Each saved row gets its own UtcNow, so timestamps within one batch can
                    // differ slightly.
                    DateTime now = DateTime.UtcNow;

                    Offlinefile offlinefileToSave = new Offlinefile();
                    offlinefileToSave.filenamefull = filteredfile.filenamefull;
                    offlinefileToSave.fromuserid = wsclientmgr.userid;
                    offlinefileToSave.isdirectory = filteredfile.isdirectory;
                    offlinefileToSave.udate = now;
                    offlinefileToSave.cdate = now;
                    // The action is checked inside the loop. With an unknown action the first kept
                    // entry returns Bad Request before anything is saved; if no entry survives the
                    // filter, the loop body never runs and the reply is OK.
                    if (requestObj.action == OFFLINE_FILE_ACTION_ADD)
                    {
                        offlinefileToSave.ddate = null;
                    }
                    else if (requestObj.action == OFFLINE_FILE_ACTION_DELETE)
                    {
                        offlinefileToSave.ddate = now;
                    }
                    else
                    {
                        responseObj.rcode = ApiOut.RCODE_BAD_REQUEST;
                        responseObj.rdesc = "Bad Request";
                        return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
                    }
                    offlinefileBusiness.InsertOrUpdateOfflinefile(offlinefileToSave);
                }

                responseObj.rcode = ApiOut.RCODE_OK;
                responseObj.rdesc = "OK";
                // Only entries that passed the filter are echoed back, which shows the client
                // which ones were applied.
                responseObj.offlinefiles = filteredFiles;

                // One push for the whole batch, sent to the caller only and with an empty path.
                OfflineFileUpdatedForUsers(new List<string> { wsclientmgr.userid }, requestObj.action);
            }
            catch (Exception e)
            {
                logger.Error(e);

                responseObj.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                responseObj.rdesc = "System Error";
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(responseObj);
        }

        /// <summary>
        /// Serializes an account notice with taskid 0, since it answers no request, and broadcasts
        /// it to every connected client except the client ids in excludeClientidlist; null excludes
        /// none here as in the other broadcasts.
        /// </summary>
        public void AccountUpdated(string userid, int action, List<string> excludeClientidlist = null)
        {
            WsApi7001AccountUpdated apiOut = new WsApi7001AccountUpdated();
            apiOut.taskid = 0;
            apiOut.msgid = (int)WsApiType.WsApiAccountUpdated;
            apiOut.fromuserid = userid;
            apiOut.action = action;

            string jOut = Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);

            WebSocketServer.Instance.BroadcastMessage(jOut, excludeClientidlist);
        }

        /// <summary>
        /// Carries only taskid 0 and msgid and goes to every connected client.
        /// </summary>
        public void CloudpcUpdated()
        {
            WsApi7006CloudpcUpdated apiOut = new WsApi7006CloudpcUpdated();
            apiOut.taskid = 0;
            apiOut.msgid = (int)WsApiType.WsApiCloudpcUpdated;

            string jOut = Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);

            WebSocketServer.Instance.BroadcastMessage(jOut, null);
        }

        /// <summary>
        /// Same notice as NotifyUpdatedForUsers, sent to all clients instead of a list of users.
        /// </summary>
        public void NotifyUpdated()
        {
            WsApi7007NotifyUpdated apiOut = new WsApi7007NotifyUpdated();
            apiOut.taskid = 0;
            apiOut.msgid = (int)WsApiType.WsApiNotifyUpdated;

            string jOut = Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);

            WebSocketServer.Instance.BroadcastMessage(jOut, null);
        }

        /// <summary>
        /// Sends the msgid-only notice to the clients of the listed user ids.
        /// </summary>
        public void NotifyUpdatedForUsers(List<string> useridlist)
        {
            WsApi7007NotifyUpdated apiOut = new WsApi7007NotifyUpdated();
            apiOut.taskid = 0;
            apiOut.msgid = (int)WsApiType.WsApiNotifyUpdated;

            string jOut = Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);

            WebSocketServer.Instance.BroadcastMessageTo(useridlist, jOut);
        }

        /// <summary>
        /// Sent to both the sender and the recipient of the share, with the path and the action
        /// filled in.
        /// </summary>
        public void SharefileUpdated(string filenamefull, string fromuserid, string touserid, int action)
        {
            WsApi7002SharefileUpdated apiOut = new WsApi7002SharefileUpdated();
            apiOut.taskid = 0;
            apiOut.msgid = (int)WsApiType.WsApiSharefileUpdated;
            apiOut.filenamefull = filenamefull;
            apiOut.fromuserid = fromuserid;
            apiOut.touserid = touserid;
            apiOut.action = action;

            string jOut = Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);

            // Both ids are put in the list even when they are the same user; delivery is left to
            // BroadcastMessageTo.
            List<string> useridlist = new List<string>() { fromuserid, touserid };
            WebSocketServer.Instance.BroadcastMessageTo(useridlist, jOut);
        }

        /// <summary>
        /// Fields are empty strings, so clients receive only the action and not which share
        /// changed; sent to everyone.
        /// </summary>
        public void SharefileUpdatedAll(int action)
        {
            WsApi7002SharefileUpdated apiOut = new WsApi7002SharefileUpdated();
            apiOut.taskid = 0;
            apiOut.msgid = (int)WsApiType.WsApiSharefileUpdated;
            apiOut.filenamefull = "";
            apiOut.fromuserid = "";
            apiOut.touserid = "";
            apiOut.action = action;

            string jOut = Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);

            WebSocketServer.Instance.BroadcastMessage(jOut, null);
        }

        /// <summary>
        /// Same empty-field notice as SharefileUpdatedAll, limited to the listed user ids.
        /// </summary>
        public void SharefileUpdatedForUsers(List<string> useridlist, int action)
        {
            WsApi7002SharefileUpdated apiOut = new WsApi7002SharefileUpdated();
            apiOut.taskid = 0;
            apiOut.msgid = (int)WsApiType.WsApiSharefileUpdated;
            apiOut.filenamefull = "";
            apiOut.fromuserid = "";
            apiOut.touserid = "";
            apiOut.action = action;

            string jOut = Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);

            WebSocketServer.Instance.BroadcastMessageTo(useridlist, jOut);
        }

        /// <summary>
        /// Empty path with the action, sent to every connected client.
        /// </summary>
        public void OfflineFileUpdatedAll(int action)
        {
            WsApi7003OfflinefileUpdated apiOut = new WsApi7003OfflinefileUpdated();
            apiOut.taskid = 0;
            apiOut.msgid = (int)WsApiType.WsApiOfflinefileUpdated;
            apiOut.filenamefull = "";
            apiOut.action = action;

            string jOut = Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);

            WebSocketServer.Instance.BroadcastMessage(jOut, null);
        }

        /// <summary>
        /// Sent only to the clients of the given user, with the changed path and the action.
        /// </summary>
        public void OfflineFileUpdated(string filenamefull, string userid, int action)
        {
            WsApi7003OfflinefileUpdated apiOut = new WsApi7003OfflinefileUpdated();
            apiOut.taskid = 0;
            apiOut.msgid = (int)WsApiType.WsApiOfflinefileUpdated;
            apiOut.filenamefull = filenamefull;
            apiOut.action = action;

            string jOut = Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);

            List<string> useridlist = new List<string>() { userid };
            WebSocketServer.Instance.BroadcastMessageTo(useridlist, jOut);
        }

        /// <summary>
        /// Empty path, so receivers get only the action; ShareFile and OfflineFileList use this
        /// form.
        /// </summary>
        public void OfflineFileUpdatedForUsers(List<string> useridlist, int action)
        {
            WsApi7003OfflinefileUpdated apiOut = new WsApi7003OfflinefileUpdated();
            apiOut.taskid = 0;
            apiOut.msgid = (int)WsApiType.WsApiOfflinefileUpdated;
            apiOut.filenamefull = "";
            apiOut.action = action;

            string jOut = Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);

            WebSocketServer.Instance.BroadcastMessageTo(useridlist, jOut);
        }

        /// <summary>
        /// msgid-only file-change notice broadcast to every connected client.
        /// </summary>
        public void FileChanged()
        {
            WsApi7004FileChanged apiOut = new WsApi7004FileChanged();
            apiOut.taskid = 0;
            apiOut.msgid = (int)WsApiType.WsApiFileChanged;
            string jOut = Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);

            WebSocketServer.Instance.BroadcastMessage(jOut, null);
        }

        /// <summary>
        /// Same file-change notice, limited to the listed user ids.
        /// </summary>
        public void FileChangedForUsers(List<string> useridlist)
        {
            WsApi7004FileChanged apiOut = new WsApi7004FileChanged();
            apiOut.taskid = 0;
            apiOut.msgid = (int)WsApiType.WsApiFileChanged;
            string jOut = Newtonsoft.Json.JsonConvert.SerializeObject(apiOut);

            WebSocketServer.Instance.BroadcastMessageTo(useridlist, jOut);
        }
    }
}
