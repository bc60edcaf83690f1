/*
 * Serves file requests for a folder tree rooted at the cloudpc record's sysfolder. It
 * authenticates did/token pairs, decides read or write rights from a path, pages through the file
 * index, stores uploads and profile images, and keeps the FileVO index and the share and offline
 * records in line with deletes and moves. Every rights and owner check assumes the layout
 * sysfolder + PathSeparatorChar + HomeFolderName + userid. In that layout each user's personal
 * files sit under their home subfolder, and everything else under sysfolder outside the home
 * folder is public. No state is held between calls: each method builds its own DAOs and business
 * objects, reads the cloudpc record fresh, and shares data only through the database and the disk.
 * The request-facing methods run in a fixed order: authenticate, then check rights, then act. They
 * report every outcome through rcode/rdesc and catch exceptions instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

using HttpMultipartParser;
using NLog;

using IxdaLin.Data.API;
using IxdaLin.Data.Database;
using IxdaLin.Dao;
using IxdaLin.Utils;
using System.Linq;
using IxdaLin.Manager;

namespace IxdaLin.Business
{
    public class FileBusiness
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Action codes compared by string equality with the action argument of
        /// UploadProfileImgFile: "0" stores a new image and "1" removes it.
        /// </summary>
        public static string UPLOAD_ACTION_ADD = "0";
        public static string UPLOAD_ACTION_DELETE = "1";
        public static string UPLOAD_FILETYPE_PROFILEIMG = "1";
        public static string UPLOAD_FILETYPE_FILE = "2";

        /// <summary>
        /// Values stored in FileVO.filetype: FILE_TYPE_ALL goes with fromuserid "all" for public
        /// entries, and FILE_TYPE_PERSONAL goes with a real user id.
        /// </summary>
        public static int FILE_TYPE_ALL = 0;
        public static int FILE_TYPE_PERSONAL = 1;

        /// <summary>
        /// Returns one page of index entries for a folder, or the single entry for a file. Each
        /// early exit sets rcode/rdesc and returns at once, so later steps never run for an
        /// unauthenticated caller, a missing home folder or a denied path.
        /// </summary>
        public ApiOutRestSyncFileindex RestSyncFileindex(ApiInRestSyncFileindex apiIn)
        {
            ApiOutRestSyncFileindex apiOut = new ApiOutRestSyncFileindex();
            try
            {
                UserBusiness userBiz = new UserBusiness();
                Userauth userauth = userBiz.GetUserauth(apiIn.did, apiIn.token);
                if (userauth == null)
                {
                    logger.Debug("invalid did token");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                // DateTime.MinValue is what reaches the DAO when the client sends no date or one
                // that Convert.ToDateTime cannot parse. A bad date is logged and treated like no
                // date rather than rejected.
                DateTime syncFileindexDate = DateTime.MinValue;
                if (!String.IsNullOrEmpty(apiIn.syncfileindexdate))
                {
                    try
                    {
                        syncFileindexDate = Convert.ToDateTime(apiIn.syncfileindexdate);
                        logger.Debug($"syncfileindexdate:{syncFileindexDate}");
                    }
                    catch (FormatException)
                    {
                        syncFileindexDate = DateTime.MinValue;
                        logger.Error($"FormatException synccloudpcdate:{syncFileindexDate}");
                    }
                }
                else
                {
                    logger.Debug("syncfileindexdate is empty");
                }

                CloudpcBusiness cloudpcBiz = new CloudpcBusiness();
                // The home folder path is passed to the DAO count and sync calls; without it the
                // request ends as a system error before any index work.
                string homefolderpath = cloudpcBiz.GetHomeFolderPath();
                if (string.IsNullOrEmpty(homefolderpath))
                {
                    logger.Debug("homefolderpath is empty");
                    apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                    apiOut.rdesc = "System Error";
                    return apiOut;
                }

                // Read rights are checked on the requested path itself, so a user who may read a
                // folder gets its listing through the DAO with no per-entry check here.
                if (!CheckFileAccessRight(userauth.userid, apiIn.filenamefull, apiIn.isdirectory))
                {
                    logger.Debug("CheckFileAccessRight failed");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = "Unauthrozed";
                    return apiOut;
                }

                FileDAO fileDao = new FileDAO();
                List<FileVO> filelist = new List<FileVO>();
                // The entry for the requested path is read before either sync call below, and it
                // is returned alongside the list.
                FileVO filevo = fileDao.GetFile(apiIn.filenamefull, apiIn.isdirectory);
                // Page number and page size fall back to 1 when they are zero or negative.
                // Example: page_no 3 and max_result 20 give offset (3-1)*20 = 40 and limit 20, so
                // rows 41 to 60 come back.
                long page_no = apiIn.page_no > 0 ? apiIn.page_no : 1;
                long maxresult = apiIn.max_result > 0 ? apiIn.max_result : 1;
                long offset = (page_no - 1) * maxresult;
                long limit = maxresult;
                if (apiIn.isdirectory == 1)
                {
                    logger.Debug($"offset:{offset}, limit:{limit}");
                    long row_count = -1;
                    long page_count = -1;
                    // A negative row_count from the client asks for a fresh count. A client that
                    // echoes back row_count and page_count from an earlier page skips the count
                    // query. When only page_count is negative, it is derived from the echoed row
                    // count.
                    if (apiIn.row_count < 0)
                    {
                        row_count = fileDao.GetFolderIndexCount(apiIn.filenamefull, syncFileindexDate, homefolderpath);
                        logger.Debug($"GetFileListCount:{row_count}");
                        // Rounding up keeps a partial last page. Example: 25 rows with 10 per page
                        // give ceil(2.5) = 3 pages, and 0 rows give 0 pages.
                        page_count = Convert.ToInt64(Math.Ceiling((decimal)row_count / (decimal)maxresult));
                    }
                    else
                    {
                        row_count = apiIn.row_count;
                        if (apiIn.page_count < 0)
                        {
                            page_count = Convert.ToInt64(Math.Ceiling((decimal)row_count / (decimal)maxresult));
                        }
                        else
                        {
                            page_count = apiIn.page_count;
                        }
                    }
                    filelist = fileDao.SyncFolderIndex(apiIn.filenamefull,
                        syncFileindexDate, homefolderpath, limit, offset);
                    logger.Debug($"page_no:{page_no}, filelist:{filelist.Count}");
                    apiOut.SetObjsFromFilevos(page_no, maxresult, page_count, row_count,
                        apiIn.filenamefull, filevo, filelist);
                }
                else
                {
                    // For a single file, only the index sync runs, and the reply uses page 1 with
                    // zero row and page counts and an empty list.
                    fileDao.SyncFileIndex(apiIn.filenamefull, syncFileindexDate);
                    apiOut.SetObjsFromFilevos(1, maxresult, 0, 0,
                        apiIn.filenamefull, filevo, filelist);
                }

                apiOut.rcode = ApiOut.RCODE_OK;
                apiOut.rdesc = ApiOut.RDESC_OK;
            }
            catch (FormatException fx)
            {
                logger.Error(fx);
                apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                apiOut.rdesc = "Invalid Date Format";
                return apiOut;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = ApiOut.RDESC_UNEXPECTED_ERROR;
                return apiOut;
            }

            return apiOut;
        }

        /// <summary>
        /// Stores or removes the caller's profile image depending on action. Any action other than
        /// "0" with data present, or "1", is a bad request, and so is "0" with a null raw part. The
        /// filetype and ext arguments do not affect the result.
        /// </summary>
        public ApiOutRestFileUploadFile UploadProfileImgFile(string did, string token, string filetype, string action,
            string ext, FilePart raw)
        {
            logger.Debug("ApiOutRestFileUploadFile");
            ApiOutRestFileUploadFile apiOut = new ApiOutRestFileUploadFile();
            try
            {
                logger.Debug("ApiOutRestFileUploadFile Validat...");
                UserBusiness userBiz = new UserBusiness();
                Userauth userauth = userBiz.GetUserauth(did, token);
                if (userauth == null)
                {
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                // File Data
                if (String.Equals(action, UPLOAD_ACTION_ADD) && raw != null)
                {
                    logger.Debug("ApiOutRestFileUploadFile saving...");

                    // The upload stream is copied fully into memory, because the image helper
                    // takes a byte array.
                    using (var ms = new MemoryStream())
                    {
                        raw.Data.CopyTo(ms);
                        try
                        {
                            // An ArgumentException raised while the bytes are decoded or stored
                            // ends in a bad-request reply. Any other exception falls to the outer
                            // handler as an unexpected error.
                            Image image = ImageUtil.GetImageFromByteArray(ms.ToArray());
                            DateTime udate = DateTime.UtcNow;
                            // The image is always stored with the "png" extension, whatever format
                            // was uploaded. One UTC timestamp serves as both the update date and
                            // the insert date returned to the client.
                            userBiz.InsertOrUpdateUservoimg(userauth.userid, "png", udate, image, null);
                            image.Dispose();

                            apiOut = new ApiOutRestFileUploadFile();
                            apiOut.rcode = ApiOut.RCODE_OK;
                            apiOut.rdesc = ApiOut.RDESC_OK;
                            apiOut.udate = DateTimeUtil.ToStr(udate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                            apiOut.idate = DateTimeUtil.ToStr(udate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                        }
                        catch (ArgumentException)
                        {
                            apiOut = new ApiOutRestFileUploadFile();
                            apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                            apiOut.rdesc = ApiOut.RDESC_BAD_REQUEST;
                            return apiOut;
                        }
                    }
                }
                else if (String.Equals(action, UPLOAD_ACTION_DELETE))
                {
                    // A removal returns the time of the update and a null idate, which tells the
                    // client there is no image any more.
                    DateTime udate = DateTime.UtcNow;
                    userBiz.DeleteUservoimg(userauth.userid, udate);

                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_OK;
                    apiOut.rdesc = ApiOut.RDESC_OK;
                    apiOut.udate = DateTimeUtil.ToStr(udate, "yyyy-MM-dd'T'HH:mm:ss.fff");
                    apiOut.idate = null;
                }
                else
                {
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                    apiOut.rdesc = ApiOut.RDESC_BAD_REQUEST;
                    return apiOut;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                apiOut = new ApiOutRestFileUploadFile();
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = ApiOut.RDESC_UNEXPECTED_ERROR;
                return apiOut;
            }

            return apiOut;
        }

        /// <summary>
        /// Returns a free path by adding "(n)" before the extension. Example: if "a/report.pdf"
        /// exists, the first candidate is "a/report(1).pdf", then "a/report(2).pdf", and so on. A
        /// path that does not exist comes back unchanged. After 99999 tries it returns the last
        /// candidate, whether or not that one exists. It only checks names and creates nothing.
        /// </summary>
        public string GetDupFilename(string filenamefull)
        {
            FileInfo fi = new FileInfo(filenamefull);
            string filenamefullnew = filenamefull;
            if (fi.Exists)
            {
                int i = 1;
                string directory = Path.GetDirectoryName(filenamefull);
                // The directory is joined back with the configured separator resource rather than
                // Path.Combine, so the result uses whatever form PathSeparatorChar holds.
                string separator = Properties.Resources.PathSeparatorChar;
                string name = fi.Name;
                name = Path.GetFileNameWithoutExtension(name);
                string filename = String.Format("{0}({1}){2}", name, i, fi.Extension);
                filenamefullnew = directory + separator + filename;
                FileInfo fi2 = new FileInfo(filenamefullnew);
                while (fi2.Exists)
                {
                    i++;
                    if (i > 99999)
                        return filenamefullnew;
                    filename = String.Format("{0}({1}){2}", name, i, fi.Extension);
                    filenamefullnew = directory + separator + filename;
                    fi2 = new FileInfo(filenamefullnew);
                }
            }

            return filenamefullnew;
        }

        /// <summary>
        /// Moves an existing file aside to the first free "name(n).ext" name, using the same
        /// numbering as GetDupFilename. It returns true when the path did not exist or the move
        /// succeeded, and false once n passes 99999. The caller can then write to the original
        /// path.
        /// </summary>
        public bool RenameExistedFile(string filenamefull)
        {
            FileInfo fi = new FileInfo(filenamefull);
            if (fi.Exists)
            {
                int i = 1;
                string directory = Path.GetDirectoryName(filenamefull);
                string separator = Properties.Resources.PathSeparatorChar;
                string name = fi.Name;
                name = Path.GetFileNameWithoutExtension(name);
                string filename = String.Format("{0}({1}){2}", name, i, fi.Extension);
                FileInfo fi2 = new FileInfo(directory + separator + filename);
                while (fi2.Exists)
                {
                    i++;
                    if (i > 99999)
                        return false;
                    filename = String.Format("{0}({1}){2}", name, i, fi.Extension);
                    fi2 = new FileInfo(directory + separator + filename);
                }

                // The existing file is moved rather than copied, so the original name is free once
                // this returns. File.Move throws if another process takes the chosen name between
                // the check and the move.
                File.Move(filenamefull, fi2.FullName);
            }

            return true;
        }

        /// <summary>
        /// Writes an uploaded file to filenamefull. First it authenticates, then it checks that the
        /// path belongs to the caller or to the public area and lies inside the allowed folder. Any
        /// existing file at that path is moved aside to a numbered name, and then the new data is
        /// written under the original name.
        /// </summary>
        public ApiOutRestFileUploadFile UploadFile(string did, string token, string filenamefull, string ext,
            FilePart raw)
        {
            logger.Debug("ApiOutRestFileUploadFile");
            ApiOutRestFileUploadFile apiOut = new ApiOutRestFileUploadFile();
            try
            {
                logger.Debug("ApiOutRestFileUploadFile Validat...");
                UserBusiness userBiz = new UserBusiness();
                Userauth userauth = userBiz.GetUserauth(did, token);
                if (userauth == null)
                {
                    apiOut = new ApiOutRestFileUploadFile();
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                // GetUseridByPath gives "all" for paths outside the home folder, the owner id for
                // paths under it, and null when the home segment is not a valid user id or the
                // cloudpc record is missing. A null result never equals "all" and matches no valid
                // user id, so such uploads are refused.
                string fileUserid = GetUseridByPath(filenamefull);
                if (!string.Equals(fileUserid, "all") && !string.Equals(fileUserid, userauth.userid))
                {
                    logger.Error($"User has no privilege! fileUserid:{fileUserid}, userauth:{userauth.userid}");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                CloudpcDAO cloudpcDao = new CloudpcDAO();
                Cloudpc cloudpc = cloudpcDao.GetCloudpc();
                if (cloudpc == null || string.IsNullOrEmpty(cloudpc.sysfolder))
                {
                    logger.Error("cloudpc or cloudpc.sysfolder is Empty!");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                // The folder check runs on full paths from Path.GetFullPath, so ".." segments
                // cannot climb out of the allowed folder. Public uploads must lie under sysfolder
                // but not under the home folder. Personal uploads must lie under the owner's own
                // home subfolder.
                string DS = Properties.Resources.PathSeparatorChar;
                string homepath = cloudpc.sysfolder + DS + Properties.Resources.HomeFolderName;
                bool isInAllowedFolder = string.Equals(fileUserid, "all")
                    ? IsPathWithin(filenamefull, cloudpc.sysfolder) && !IsPathWithin(filenamefull, homepath)
                    : IsPathWithin(filenamefull, homepath + DS + fileUserid);
                if (!isInAllowedFolder)
                {
                    logger.Error($"Path is outside of the allowed folder! fileUserid:{fileUserid}, userauth:{userauth.userid}");
                    apiOut.rcode = ApiOut.RCODE_UNAUTHORIZED;
                    apiOut.rdesc = ApiOut.RDESC_UNAUTHORIZED;
                    return apiOut;
                }

                // The request data is checked only after authorization, so an unauthorized caller
                // gets unauthorized even when it sends no data.
                if (raw == null)
                {
                    logger.Error("raw is null");
                    apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                    apiOut.rdesc = ApiOut.RDESC_BAD_REQUEST;
                    return apiOut;
                }

                logger.Debug("ApiOutRestFileUploadFile saving...");
                FileInfo fi = new FileInfo(filenamefull);
                // Same numbering as RenameExistedFile, done inline so that passing 99999 can
                // return a "File exists" error. The earlier file keeps its numbered name even if
                // the write below fails.
                if (fi.Exists)
                {
                    int i = 1;
                    string directory = Path.GetDirectoryName(filenamefull);
                    string separator = Properties.Resources.PathSeparatorChar;
                    string name = fi.Name;
                    name = Path.GetFileNameWithoutExtension(name);
                    string filename = String.Format("{0}({1}){2}", name, i, fi.Extension);
                    FileInfo fi2 = new FileInfo(directory + separator + filename);
                    while (fi2.Exists)
                    {
                        i++;
                        if (i > 99999)
                        {
                            apiOut = new ApiOutRestFileUploadFile();
                            apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                            apiOut.rdesc = "File exists";
                            return apiOut;
                        }

                        filename = String.Format("{0}({1}){2}", name, i, fi.Extension);
                        fi2 = new FileInfo(directory + separator + filename);
                    }

                    File.Move(filenamefull, fi2.FullName);
                }

                // Disposing the part's stream after the copy is part of the using block.
                // FileMode.Create truncates any file that appears at the path after the rename.
                using (Stream StreamOfFilePart = raw.Data)
                {
                    try
                    {
                        byte[] bytes = new byte[1024];
                        int writepos = 0;
                        // The data is copied in 1 KB chunks until Read returns 0. writepos only
                        // counts the bytes written and serves as the offset of the first read,
                        // where it is 0.
                        using (FileStream outputStream = new FileStream(filenamefull, FileMode.Create,
                            FileAccess.Write))
                        {
                            int count = StreamOfFilePart.Read(bytes, writepos, bytes.Length);
                            while (count > 0)
                            {
                                outputStream.Write(bytes, 0, count);
                                //Increase write pos.
                                writepos += count;
                                //Next read
                                count = StreamOfFilePart.Read(bytes, 0, bytes.Length);
                            }
                        }

                        apiOut.rcode = ApiOut.RCODE_OK;
                        apiOut.rdesc = ApiOut.RDESC_OK;
                    }
                    catch (ArgumentException ax)
                    {
                        logger.Debug(ax);
                        apiOut.rcode = ApiOut.RCODE_BAD_REQUEST;
                        apiOut.rdesc = ApiOut.RDESC_BAD_REQUEST;
                        return apiOut;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Debug(ex);
                apiOut.rcode = ApiOut.RCODE_UNEXPECTED_ERROR;
                apiOut.rdesc = ApiOut.RDESC_UNEXPECTED_ERROR;
                return apiOut;
            }

            return apiOut;
        }

        /// <summary>
        /// Tells whether path lies strictly inside baseFolder after both are made absolute. A
        /// trailing separator is added to the base, so "C:\data2\x" is not treated as inside
        /// "C:\data", and the base folder itself does not count as inside. The comparison ignores
        /// case.
        /// </summary>
        private static bool IsPathWithin(string path, string baseFolder)
        {
            string fullBase = Path.GetFullPath(baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        public void DownloadFile()
        {
        }

        /// <summary>
        /// Resets the whole store. It empties sysfolder, recreates the home folder and one
        /// subfolder per user other than "all", soft-deletes every share and offline record,
        /// notifies clients, and rebuilds the file index. Failures are only logged: an exception
        /// stops the remaining steps, and the caller gets no signal.
        /// </summary>
        public void DeleteAllFiles()
        {
            try
            {
                CloudpcDAO cloudpcDao = new CloudpcDAO();
                Cloudpc cp = cloudpcDao.GetCloudpc();
                if (cp != null)
                {
                    // An empty sysfolder stops the reset here, since a DirectoryInfo on an empty
                    // path cannot be built.
                    string sysfolder = cp.sysfolder ?? "";
                    if (string.IsNullOrEmpty(sysfolder))
                    {
                        logger.Error("cloudpc.sysfolder is empty!");
                        return;
                    }

                    DirectoryInfo sysfolderInfo = new DirectoryInfo(sysfolder);
                    // Top-level files are deleted first, then each subfolder recursively, so
                    // sysfolder itself stays in place.
                    foreach (FileInfo file in sysfolderInfo.EnumerateFiles())
                    {
                        file.Delete();
                    }

                    foreach (DirectoryInfo directory in sysfolderInfo.EnumerateDirectories())
                    {
                        directory.Delete(true);
                    }

                    // The home folder is recreated before the per-user folders.
                    // Directory.CreateDirectory also creates missing parents and does nothing for
                    // folders that already exist.
                    Directory.CreateDirectory(cp.sysfolder + Properties.Resources.PathSeparatorChar +
                                              Properties.Resources.HomeFolderName);

                    UservoDAO uDao = new UservoDAO();
                    List<Uservo> uvlist = uDao.GetAllUservo(0);
                    foreach (Uservo uv in uvlist)
                    {
                        if (!string.Equals(uv.userid, "all"))
                        {
                            Directory.CreateDirectory(cp.sysfolder + Properties.Resources.PathSeparatorChar +
                                                      Properties.Resources.HomeFolderName +
                                                      Properties.Resources.PathSeparatorChar + uv.userid);
                        }
                    }

                    DateTime udate = DateTime.UtcNow;
                    SharefileDAO sharefileDao = new SharefileDAO();
                    // One timestamp marks every share and offline record as deleted, so they all
                    // carry the same deletion date.
                    sharefileDao.SetAllDeleted(udate);

                    OfflinefileDAO offlinefileDao = new OfflinefileDAO();
                    offlinefileDao.SetAllDeleted(udate);

                    WebsocketBusiness websocketBiz = new WebsocketBusiness();
                    websocketBiz.SharefileUpdatedAll(WebsocketBusiness.SHARE_FILE_ACTION_DELETE);
                    websocketBiz.OfflineFileUpdatedAll(WebsocketBusiness.OFFLINE_FILE_ACTION_DELETE);

                    // The index is rebuilt last, so it is built from the emptied tree with only
                    // the recreated folders.
                    FileIndexHelper.Instance.CreateFileIndex(cp.sysfolder);
                }
                else
                {
                    logger.Error("cloudpc is null");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Thin pass-through to the DAO. This class adds no checks and does not touch the disk.
        /// </summary>
        public long CalculateSizeByUserid(string userid)
        {
            FileDAO fDao = new FileDAO();
            return fDao.CalculateSizeByUserid(userid);
        }

        public long ClearFileIndex()
        {
            FileDAO fDao = new FileDAO();
            return fDao.DeleteAll();
        }

        /// <summary>
        /// Soft-deletes a path in the index. The exact entry and the entries whose names start with
        /// it get a deletion date in both the file and file image tables. Share and offline records
        /// under the path are then marked deleted, and finally the parent entries get a new update
        /// date. The path is converted with ToUnixPath first, so it matches the stored form.
        /// </summary>
        public void PerformDeleteFileVO(string deletefilepath)
        {
            FileDAO fdao = new FileDAO();
            FileimgDAO fidao = new FileimgDAO();
            DateTime nowDate = DateTime.UtcNow;
            deletefilepath = TextUtil.ToUnixPath(deletefilepath);
            fdao.UpdateDdate(deletefilepath, nowDate, nowDate);
            fidao.UpdateDDate(deletefilepath, nowDate);
            fdao.UpdateDdateByFilenamefullStartedWith(deletefilepath, nowDate, nowDate);
            fidao.UpdateDdateByFilenamefullStartedWith(deletefilepath, nowDate, nowDate);
            DeletedFileVOShareAndOfflineSettings(deletefilepath);
            fdao.UpdateParentsUdate(deletefilepath, nowDate);
        }

        /// <summary>
        /// Brings back the index entry for a path, or creates one. An existing record, even a
        /// deleted one, has its deletion date cleared and is returned as it was read, before that
        /// change. A missing record is built from the disk and inserted. The result is null only
        /// when the builder returns null.
        /// </summary>
        public FileVO InsertOrUpdateFileVO(string filenamefull, int isdirectory, string userid)
        {
            FileVO fv = null;
            DateTime udate = DateTime.UtcNow;
            FileDAO fdao = new FileDAO();
            FileVO oldFileVO = fdao.GetFileVO(filenamefull, isdirectory);
            if (oldFileVO != null)
            {
                // update the deleted file to be un-deleted
                fdao.RemoveDdate(filenamefull, isdirectory, udate);
                fv = oldFileVO;
            }
            else if (isdirectory == 1)
            {
                DirectoryInfo di = new DirectoryInfo(filenamefull);
                FileVO foldervo = GenFolderFileVO(di, userid);
                if (foldervo != null)
                {
                    fdao.InsertFile(foldervo);
                    fv = foldervo;
                }
            }
            else
            {
                // A file built here goes through the private GenFileVO, which treats "all" and an
                // empty userid alike as public.
                FileInfo fi = new FileInfo(filenamefull);
                FileVO filevo = GenFileVO(fi, userid);
                if (filevo != null)
                {
                    fdao.InsertFile(filevo);
                    fv = filevo;
                }
            }

            return fv;
        }

        /// <summary>
        /// Marks every share and offline record under filenamefull as deleted and notifies the
        /// affected users. For shares both the sharer and the recipient are notified; for offline
        /// records only fromuserid is. The HashSets keep each user to one notification even when
        /// several records involve them.
        /// </summary>
        public void DeletedFileVOShareAndOfflineSettings(string filenamefull)
        {
            DateTime udate = DateTime.UtcNow;

            #region Handle Existed Sharefile

            SharefileBusiness sharefileBiz = new SharefileBusiness();
            SharefileDAO sharefileDao = new SharefileDAO();
            List<Sharefile> sharefilelist = sharefileDao.GetSharefilesUnder(filenamefull);
            HashSet<string> userids = new HashSet<string>();
            foreach (Sharefile sf in sharefilelist)
            {
                userids.Add(sf.fromuserid);
                userids.Add(sf.touserid);
                sf.ddate = udate;
                sf.udate = udate;
                sharefileBiz.InsertOrUpdateSharefile(sf);
            }

            WebsocketBusiness websocketBiz = new WebsocketBusiness();
            // The notification is sent even when no records were found, with an empty user list.
            websocketBiz.SharefileUpdatedForUsers(userids.ToList(), WebsocketBusiness.SHARE_FILE_ACTION_DELETE);

            #endregion

            #region Handle Existed Offlinefile

            OfflinefileBusiness offlinefileBiz = new OfflinefileBusiness();
            OfflinefileDAO offlinefileDao = new OfflinefileDAO();
            List<Offlinefile> offlinefilelist = offlinefileDao.GetOfflinefilesUnder(filenamefull);
            HashSet<string> offlineuserids = new HashSet<string>();
            foreach (Offlinefile off in offlinefilelist)
            {
                offlineuserids.Add(off.fromuserid);
                off.ddate = udate;
                off.udate = udate;
                offlinefileBiz.InsertOrUpdateOfflinefile(off);
            }

            websocketBiz.OfflineFileUpdatedForUsers(offlineuserids.ToList(), WebsocketBusiness.OFFLINE_FILE_ACTION_DELETE);

            #endregion
        }

        /// <summary>
        /// Moves share and offline records along with a renamed or moved path. Each old record is
        /// soft-deleted. A copy with the rewritten path is inserted only when both paths resolve to
        /// the same non-empty owner, and "all" counts, so public-to-public moves keep their
        /// records. Moves between two users, or between public and personal, drop them.
        /// </summary>
        public void MoveFileVOShareAndOfflineSettings(string filenamefull, string newfilenamefull)
        {
            filenamefull = TextUtil.ToUnixPath(filenamefull);
            newfilenamefull = TextUtil.ToUnixPath(newfilenamefull);
            string? olduserid = GetUseridByPath(filenamefull);
            string? newuserid = GetUseridByPath(newfilenamefull);
            DateTime udate = DateTime.UtcNow;

            #region Handle Existed Sharefile

            SharefileBusiness sharefileBiz = new SharefileBusiness();
            SharefileDAO sharefileDao = new SharefileDAO();
            List<Sharefile> sharefilelist = sharefileDao.GetSharefilesUnder(filenamefull);
            var userids = new HashSet<string>();
            // This flag decides for the whole batch whether new records are created, since it
            // depends only on the two paths and not on any single record.
            var isMovingToSameUserPath = !string.IsNullOrEmpty(olduserid) && string.Equals(olduserid, newuserid);
            logger.Debug($"{olduserid},{newuserid},{isMovingToSameUserPath}");
            foreach (Sharefile sf in sharefilelist)
            {
                try
                {
                    Sharefile newsharefile = new Sharefile();
                    // Example: moving "/s/h/u1/a" to "/s/h/u1/b" rewrites "/s/h/u1/a" to
                    // "/s/h/u1/b" and "/s/h/u1/a/x.txt" to "/s/h/u1/b/x.txt". A record that is
                    // neither the path nor below it followed by "/" is skipped, so "/s/h/u1/ab" is
                    // left alone.
                    if (String.Equals(sf.filenamefull, filenamefull))
                    {
                        newsharefile.filenamefull = newfilenamefull;
                    }
                    else if (sf.filenamefull.StartsWith(filenamefull + "/"))
                    {
                        newsharefile.filenamefull = newfilenamefull + sf.filenamefull.Substring(filenamefull.Length);
                    }
                    else
                    {
                        continue;
                    }

                    newsharefile.fromuserid = sf.fromuserid;
                    newsharefile.touserid = sf.touserid;
                    userids.Add(sf.fromuserid);
                    userids.Add(sf.touserid);
                    newsharefile.isdirectory = sf.isdirectory;
                    // The copy keeps the old record's deletion date, so a share that was already
                    // deleted stays deleted at its new path.
                    newsharefile.ddate = sf.ddate;
                    newsharefile.udate = udate;
                    newsharefile.cdate = udate;

                    // The old record is marked deleted before the copy is inserted, so the old and
                    // new paths are never both active.
                    sf.ddate = udate; // delete old
                    sf.udate = udate;
                    sharefileBiz.InsertOrUpdateSharefile(sf);

                    //cover the path in the filenamefull has the same userid with the touserid at the begining, we need to create new sharefile
                    if (isMovingToSameUserPath)
                    {
                        sharefileBiz.InsertOrUpdateSharefile(newsharefile);
                    }
                }
                catch (Exception ex)
                {
                    logger.Debug(ex);
                }
            }

            WebsocketBusiness websocketBiz = new WebsocketBusiness();
            // Users are told with the delete action even when their records were recreated at the
            // new path.
            websocketBiz.SharefileUpdatedForUsers(userids.ToList(), WebsocketBusiness.SHARE_FILE_ACTION_DELETE);

            #endregion

            #region Handle Existed Offlinefile

            OfflinefileBusiness offlinefileBiz = new OfflinefileBusiness();
            OfflinefileDAO offlinefileDao = new OfflinefileDAO();
            List<Offlinefile> offlinefilelist = offlinefileDao.GetOfflinefilesUnder(filenamefull);
            var offlineuserids = new HashSet<string>();
            logger.Debug($"{olduserid},{newuserid},{isMovingToSameUserPath}");
            //move the existing record
            foreach (Offlinefile off in offlinefilelist)
            {
                try
                {
                    logger.Debug("oldofflinefile: " + off.filenamefull);
                    Offlinefile newofflinefile = new Offlinefile();
                    if (String.Equals(off.filenamefull, filenamefull))
                    {
                        newofflinefile.filenamefull = newfilenamefull;
                        logger.Debug("newofflinefile: " + newofflinefile.filenamefull);
                    }
                    else if (off.filenamefull.StartsWith(filenamefull + "/"))
                    {
                        newofflinefile.filenamefull = newfilenamefull + off.filenamefull.Substring(filenamefull.Length);
                        logger.Debug("newofflinefile: " + newofflinefile.filenamefull);
                    }
                    else
                    {
                        continue;
                    }

                    newofflinefile.fromuserid = off.fromuserid;
                    offlineuserids.Add(off.fromuserid);
                    newofflinefile.isdirectory = off.isdirectory;
                    newofflinefile.ddate = off.ddate;
                    logger.Debug($"newofflinefile ddate: {newofflinefile.ddate}");
                    newofflinefile.udate = udate;
                    newofflinefile.cdate = udate;

                    // As with shares, the old offline record is soft-deleted first, and the moved
                    // copy is only inserted when the owner stays the same.
                    off.ddate = udate; // delete old
                    off.udate = udate;
                    offlinefileBiz.InsertOrUpdateOfflinefile(off);

                    //cover the path in the filenamefull has the same userid with the touserid at the begining, we need to create new offlinefile
                    if (isMovingToSameUserPath)
                    {
                        offlinefileBiz.InsertOrUpdateOfflinefile(newofflinefile);
                    }
                }
                catch (Exception ex)
                {
                    logger.Debug(ex);
                }
            }

            websocketBiz.OfflineFileUpdatedForUsers(offlineuserids.ToList(), WebsocketBusiness.OFFLINE_FILE_ACTION_DELETE);

            #endregion
        }


        /// <summary>
        /// Builds an index entry for a folder during a tree walk. With a parent entry, the folder
        /// takes the parent's path, file type and owner, so ownership flows down from the top of
        /// the walk. Without one, it gets its parent path from the disk and becomes public.
        /// </summary>
        public FileVO? GenFolderFileVO(DirectoryInfo di, FileVO? parentVO = null)
        {
            FileVO? fvo = null;
            try
            {
                fvo = new FileVO();
                fvo.isdirectory = 1;
                // Paths are stored in the form ToUnixPath produces, which the lookups elsewhere in
                // this file also use.
                fvo.filenamefull = TextUtil.ToUnixPath(di.FullName); //unix path
                if (parentVO != null)
                {
                    fvo.parentpath = parentVO.filenamefull;
                }
                else
                {
                    fvo.parentpath = TextUtil.ToUnixPath(Path.GetDirectoryName(di.FullName));
                }

                fvo.filename = di.Name;
                if (parentVO != null)
                {
                    fvo.filetype = parentVO.filetype;
                    fvo.fromuserid = parentVO.fromuserid;
                }
                else
                {
                    fvo.filetype = FILE_TYPE_ALL;
                    fvo.fromuserid = "all"; // folder has no from userid
                }

                fvo.creationtimeutc = di.CreationTimeUtc;
                fvo.lastwritetimeutc = di.LastWriteTimeUtc;
                DateTime dateTimeNow = DateTime.UtcNow;
                fvo.ddate = null;
                fvo.udate = dateTimeNow;
                fvo.cdate = dateTimeNow;
            }
            catch (FileNotFoundException ex)
            {
                logger.Error(ex);
                fvo = null;
            }

            return fvo;
        }

        /// <summary>
        /// Builds a folder entry whose ownership comes from userid: null or empty makes it public
        /// with owner "all", and any other value makes it personal. This overload is picked over
        /// the FileVO one when the second argument is a string.
        /// </summary>
        public FileVO? GenFolderFileVO(DirectoryInfo di, string userid = null)
        {
            FileVO? fvo = null;
            try
            {
                fvo = new FileVO();
                fvo.isdirectory = 1;
                fvo.filenamefull = TextUtil.ToUnixPath(di.FullName); //unix path
                fvo.parentpath = TextUtil.ToUnixPath(Path.GetDirectoryName(di.FullName));
                fvo.filename = di.Name;
                if (string.IsNullOrEmpty(userid))
                {
                    fvo.filetype = FILE_TYPE_ALL;
                    fvo.fromuserid = "all";
                }
                else
                {
                    fvo.filetype = FILE_TYPE_PERSONAL;
                    fvo.fromuserid = userid;
                }

                fvo.creationtimeutc = di.CreationTimeUtc;
                fvo.lastwritetimeutc = di.LastWriteTimeUtc;
                DateTime dateTimeNow = DateTime.UtcNow;
                fvo.ddate = null;
                fvo.udate = dateTimeNow;
                fvo.cdate = dateTimeNow;
            }
            catch (FileNotFoundException ex)
            {
                logger.Error(ex);
                fvo = null;
            }

            return fvo;
        }

        /// <summary>
        /// Builds a file entry with a given update and creation date, so a whole walk can share one
        /// timestamp. Ownership comes from parentVO, as in the folder version, or defaults to
        /// public.
        /// </summary>
        public FileVO? GenFileVO(FileInfo fi, DateTime udate, FileVO parentVO = null)
        {
            FileVO? fvo = null;
            try
            {
                fvo = new FileVO();
                fvo.isdirectory = 0;
                fvo.filenamefull = TextUtil.ToUnixPath(fi.FullName);
                if (parentVO != null)
                {
                    fvo.parentpath = parentVO.filenamefull;
                    fvo.filetype = parentVO.filetype;
                    fvo.fromuserid = parentVO.fromuserid;
                }
                else
                {
                    fvo.parentpath = TextUtil.ToUnixPath(Path.GetDirectoryName(fi.FullName));
                    fvo.filetype = FILE_TYPE_ALL;
                    fvo.fromuserid = "all";
                }

                fvo.filename = fi.Name;
                fvo.fileext = fi.Extension;
                // The leading dot is removed from the extension, so ".txt" becomes "txt". A file
                // with no extension gets an empty string.
                if (fvo.fileext != null) fvo.fileext = fvo.fileext.TrimStart('.');
                // FileInfo.Length throws FileNotFoundException when the file is missing, which
                // turns into the null result below.
                fvo.filesize = fi.Length;
                fvo.creationtimeutc = fi.CreationTimeUtc;
                fvo.lastwritetimeutc = fi.LastWriteTimeUtc;
                fvo.ddate = null;
                fvo.udate = udate;
                fvo.cdate = udate;
            }
            catch (FileNotFoundException ex)
            {
                logger.Error(ex);
                fvo = null;
            }

            return fvo;
        }

        /// <summary>
        /// Builds a file entry from a user id. Null, empty or "all" make it public, and any other
        /// value makes it personal to that user. Both dates are set to the current UTC time.
        /// </summary>
        private FileVO? GenFileVO(FileInfo fi, string userid = null)
        {
            FileVO? fvo = null;
            try
            {
                fvo = new FileVO();
                fvo.isdirectory = 0;
                fvo.filenamefull = TextUtil.ToUnixPath(fi.FullName);
                fvo.parentpath = TextUtil.ToUnixPath(Path.GetDirectoryName(fi.FullName));
                if (!string.IsNullOrEmpty(userid) && !string.Equals(userid, "all"))
                {
                    fvo.filetype = FILE_TYPE_PERSONAL;
                    fvo.fromuserid = userid;
                }
                else
                {
                    fvo.filetype = FILE_TYPE_ALL;
                    fvo.fromuserid = "all";
                }

                fvo.filename = fi.Name;
                fvo.fileext = fi.Extension;
                if (fvo.fileext != null) fvo.fileext = fvo.fileext.TrimStart('.');
                fvo.filesize = fi.Length;
                fvo.creationtimeutc = fi.CreationTimeUtc;
                fvo.lastwritetimeutc = fi.LastWriteTimeUtc;
                DateTime dateTimeNow = DateTime.UtcNow;
                fvo.ddate = null;
                fvo.udate = dateTimeNow;
                fvo.cdate = dateTimeNow;
            }
            catch (FileNotFoundException ex)
            {
                logger.Error(ex);
                fvo = null;
            }

            return fvo;
        }

        /// <summary>
        /// Copies a tree. All subfolders are created first so every target folder exists, and then
        /// each file is copied, overwriting any file of the same name. Target paths swap the
        /// sourcePath prefix for targetPath. Example: source "C:\a", target "D:\b" maps
        /// "C:\a\x\y.txt" to "D:\b\x\y.txt". When the source has files but no subfolders,
        /// targetPath must already exist.
        /// </summary>
        public void CopyFilesRecursively(string sourcePath, string targetPath)
        {
            //Now Create all of the directories
            foreach (string dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
            {
                logger.Debug("newPath:" + dirPath + ", Replace:" + targetPath + dirPath.Substring(sourcePath.Length) + ",");
                Directory.CreateDirectory(targetPath + dirPath.Substring(sourcePath.Length));
            }

            //Copy all the files & Replaces any files with the same name
            foreach (string newPath in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
            {
                logger.Debug("newPath:" + newPath + ", Replace:" + targetPath + newPath.Substring(sourcePath.Length) + ",");
                File.Copy(newPath, targetPath + newPath.Substring(sourcePath.Length), true);
            }
        }

        public void DeleteAll()
        {
            FileDAO fdao = new FileDAO();
            fdao.DeleteAll();
        }

        /// <summary>
        /// Decides read access in priority order: the user's own home subfolder, then a share to
        /// this user, then the public area, meaning sysfolder itself or anything under it outside
        /// the home folder. Other users' home folders are readable only through a share. An empty
        /// path, or a missing cloudpc record or sysfolder, denies access.
        /// </summary>
        public bool CheckFileAccessRight(string userid, string path, int isdirectory)
        {
            bool hasRight = false;
            if (string.IsNullOrEmpty(path))
            {
                logger.Error("path is Empty!");
                return false;
            }

            path = TextUtil.ToUnixPath(Path.GetFullPath(path)); // the path the file system opens, without '..'
            CloudpcDAO cloudpcDao = new CloudpcDAO();
            Cloudpc cloudpc = cloudpcDao.GetCloudpc();
            if (cloudpc == null || string.IsNullOrEmpty(cloudpc.sysfolder))
            {
                logger.Error("cloudpc or cloudpc.sysfolder is Empty!");
                return false;
            }

            string DS = Properties.Resources.PathSeparatorChar;
            string Homepath = cloudpc.sysfolder + DS + Properties.Resources.HomeFolderName;
            string Userpath = Homepath + DS + userid;
            // These are plain string prefix matches. They only work when sysfolder and
            // PathSeparatorChar are in the same form as the normalized path. Adding the separator
            // keeps user "u1" from matching a folder named "u10".
            if (string.Equals(Userpath, path) || path.StartsWith(Userpath + DS))
            {
                logger.Debug("Personal folder! userid:" + userid + ", path:" + path);
                hasRight = true;
            }
            else if (IsSharedFile(userid, path, isdirectory))
            {
                logger.Debug("Shared file! userid:" + userid + ", path:" + path);
                hasRight = true;
            }
            else if (string.Equals(cloudpc.sysfolder, path) ||
                     (path.StartsWith(cloudpc.sysfolder + DS) &&
                      (Homepath == null || (!path.Equals(Homepath) && !path.StartsWith(Homepath + DS)))))
            {
                logger.Debug("Public folder! path:" + path);
                hasRight = true;
            }
            else
            {
                logger.Debug("No Access Right! path:" + path);
            }

            return hasRight;
        }

        /// <summary>
        /// Asks the share table whether touserid has been given this path; what counts as covered
        /// is decided by the DAO.
        /// </summary>
        public bool IsSharedFile(string touserid, string path, int isdirectory)
        {
            SharefileDAO sharefileDao = new SharefileDAO();
            return sharefileDao.HasAccessRight(touserid, path, isdirectory);
        }

        public Sharefile GetSharefileForPath(string touserid, string path, int isdirectory)
        {
            SharefileDAO sharefileDao = new SharefileDAO();
            return sharefileDao.GetSharefileForPath(touserid, path, isdirectory);
        }

        /// <summary>
        /// Same rules as CheckFileAccessRight without the share step. A share grants reading but
        /// never writing: only the user's own home subfolder and the public area are writable.
        /// </summary>
        public bool CheckFileWriteRight(string userid, string path)
        {
            bool hasRight = false;
            if (string.IsNullOrEmpty(path))
            {
                logger.Error("path is Empty!");
                return false;
            }

            path = TextUtil.ToUnixPath(Path.GetFullPath(path)); // the path the file system opens, without '..'
            CloudpcDAO cloudpcDao = new CloudpcDAO();
            Cloudpc cloudpc = cloudpcDao.GetCloudpc();
            if (cloudpc == null || string.IsNullOrEmpty(cloudpc.sysfolder))
            {
                logger.Error("cloudpc or cloudpc.sysfolder is Empty!");
                return false;
            }

            string DS = Properties.Resources.PathSeparatorChar;
            string Homepath = cloudpc.sysfolder + DS + Properties.Resources.HomeFolderName;
            string Userpath = Homepath + DS + userid;
            if (string.Equals(Userpath, path) || path.StartsWith(Userpath + DS))
            {
                logger.Debug("Personal folder! userid:" + userid + ", path:" + path);
                hasRight = true;
            }
            else if (string.Equals(cloudpc.sysfolder, path) ||
                     (path.StartsWith(cloudpc.sysfolder + DS) &&
                      (Homepath == null || (!path.Equals(Homepath) && !path.StartsWith(Homepath + DS)))))
            {
                logger.Debug("Public folder! path:" + path);
                hasRight = true;
            }
            else
            {
                logger.Debug("No Access Right! path:" + path);
            }

            return hasRight;
        }

        /// <summary>
        /// Compares the caller with the fromuserid of the live index entry for the path. A missing
        /// or soft-deleted entry means not the owner. Entries stored with owner "all" match only
        /// the user id "all".
        /// </summary>
        public bool IsFileOwner(string userid, string path)
        {
            bool hasRight = false;
            if (string.IsNullOrEmpty(path))
            {
                logger.Error("path is Empty!");
                return false;
            }

            FileDAO fileDao = new FileDAO();
            FileVO filevo = fileDao.GetFileVO(path);
            if (filevo == null || filevo.ddate.HasValue)
            {
                logger.Error("fileVO is null or deleted!");
                return false;
            }

            if (string.Equals(filevo.fromuserid, userid))
            {
                logger.Debug("Personal folder! userid:" + userid + ", path:" + path);
                hasRight = true;
            }
            else
            {
                logger.Debug("No Access Right! path:" + path);
            }

            return hasRight;
        }

        /// <summary>
        /// Works out who owns a path from its place in the tree. Paths outside the home folder are
        /// public and give "all". A path under it gives its first segment, when
        /// DataValidator.validUserid returns null for that segment, and null otherwise. The home
        /// folder itself, having no trailing separator, does not start with usersPath and also
        /// gives "all".
        /// </summary>
        public string? GetUseridByPath(string path)
        {
            string userid = null;
            path = TextUtil.ToUnixPath(path);
            CloudpcDAO cloudpcDao = new CloudpcDAO();
            Cloudpc cloudpc = cloudpcDao.GetCloudpc();
            if (cloudpc == null || string.IsNullOrEmpty(cloudpc.sysfolder))
            {
                logger.Error("cloudpc or cloudpc.sysfolder is Empty!");
                return null;
            }

            string DS = Properties.Resources.PathSeparatorChar;
            string usersPath = cloudpc.sysfolder + DS + Properties.Resources.HomeFolderName + DS;
            if (path.StartsWith(usersPath))
            {
                // Example: with usersPath "/s/h/" and path "/s/h/u1/docs/a.txt", remainingpath is
                // "u1/docs/a.txt", the first "/" is at index 2, and "u1" is checked. For "/s/h/u1"
                // the whole remainder "u1" is checked.
                string remainingpath = path.Replace(usersPath, "");
                int firstDSPos = remainingpath.IndexOf("/");
                if (firstDSPos == -1)
                {
                    if (DataValidator.validUserid(remainingpath) == null)
                        userid = remainingpath;
                }
                else
                {
                    string maybeUserid = remainingpath.Substring(0, firstDSPos);
                    if (DataValidator.validUserid(maybeUserid) == null)
                        userid = maybeUserid;
                }
            }
            else
            {
                userid = "all";
            }

            return userid;
        }

        /// <summary>
        /// Thin pass-through to the file image DAO, with no rights check here.
        /// </summary>
        public Fileimg GetFileimg(string filenamefull)
        {
            FileimgDAO fiDao = new FileimgDAO();
            return fiDao.GetFileimg(filenamefull);
        }
    }
}
